/*
 * Binds one option button: it shows the name and replaces any earlier click handlers with the
 * given callback, so a reused option never fires an old action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    internal class CellContextOption : MonoBehaviour, ICellContextOption 
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text nameLabel;

        public void Set(string optionName, Action callback)
        {
            nameLabel.text = optionName;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => callback());
        }
    }
}
