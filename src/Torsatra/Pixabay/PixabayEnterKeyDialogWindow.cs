using System;
using JetBrains.Annotations;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    public class PixabayEnterKeyDialogWindow : TwoButtonMessageWindow, IEnterKeyDialogView
    {
        [SerializeField] private InputField apiKeyInputField;

        public Action<string> OnDefineButtonClickDelegate { private get; set; }

        public void SetApiKey(string apiKey)
        {
            apiKeyInputField.text = apiKey;
        }

        [UsedImplicitly]
        public void OnDefineButtonClick()
        {
            OnDefineButtonClickDelegate?.Invoke(apiKeyInputField.text);
            Dispose();
            OnDefineButtonClickDelegate = null;
        }
    }
}
