/*
 * Collects a title, a message and two buttons' labels and callbacks. It then instantiates the
 * DialogPopup prefab under the MainCanvas-tagged object and copies these values onto its
 * IDialogView. The buttons default to Yes and No with no-op actions; index 0 is the first button
 * and 1 the second.
 */
using System;
using JetBrains.Annotations;
using Torsatra.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Torsatra.UI
{
    internal class TwoButtonDialogWindowBuilder : ITwoButtonDialogWindowBuilder
    {
        private const int FIRST_BUTTON_INDEX = 0;
        private const int SECOND_BUTTON_INDEX = 1;

        /// <summary>
        /// Each builder has its own array, so setting a button on one builder does not affect other
        /// builders.
        /// </summary>
        private readonly ButtonData[] buttons = new[]
        {
            new ButtonData { Name = "Yes", Action = () => { } },
            new ButtonData { Name = "No", Action = () => { } }
        };

        private string title;
        private string message;

        public IDialogWindowConstructor SetTitle(string text)
        {
            title = text;
            return this;
        }

        public IDialogWindowConstructor SetMessage(string text)
        {
            message = text;
            return this;
        }

        public ITwoButtonDialogWindowBuilder SetButtonData(int index, string name, [CanBeNull] Action action)
        {
            // The index must be 0 or 1, otherwise the array access throws
            // IndexOutOfRangeException. The whole entry is replaced, so a null action overwrites
            // the no-op default.
            buttons[index] = new ButtonData { Name = name, Action = action };
            return this;
        }

        public IDisposable Show()
        {
            var prefab = Resources.Load<GameObject>("Prefabs/UI/DialogPopup");
            if (!prefab)
            {
                Debug.LogError("Dialog Popup prefab is missing");
                // Returns null instead of a view when the prefab cannot be loaded.
                return null;
            }

            var window = Object.Instantiate(prefab, GameObject.FindGameObjectWithTag("MainCanvas").transform, false);
            window.transform.SetAsLastSibling();
            var view = window.GetComponent<IDialogView>();
            view.SetTitle(title);
            view.SetMessage(message);
            view.SetFirstButton(buttons[FIRST_BUTTON_INDEX].Name);
            view.OnFirstButtonClickDelegate = buttons[FIRST_BUTTON_INDEX].Action;
            view.SetSecondButton(buttons[SECOND_BUTTON_INDEX].Name);
            view.OnSecondButtonClickDelegate = buttons[SECOND_BUTTON_INDEX].Action;
            view.ShowWindow();
            return view;
        }

        /// <summary>
        /// Pairs a button label with its click callback, stored by value in the array.
        /// </summary>
        private struct ButtonData
        {
            public string Name;
            public Action Action;
        }
    }
}
