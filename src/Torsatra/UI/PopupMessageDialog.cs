/*
 * Static entry point that returns a new builder for each popup kind: one-button message, redirect
 * alert, two-button dialog, or the Pixabay API key dialog. The Pixabay builder, nested here, takes
 * all its data in the constructor and ignores the title, message and button setters. Its Show
 * fills in the key and wires the callbacks on the prefab's view.
 */
using System;
using JetBrains.Annotations;
using Torsatra.Pixabay;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Torsatra.UI
{
    public static class PopupMessageDialog
    {
        public static IOneDialogButtonDialogMessageBuilder ConstructOneButtonDialogWindow()
        {
            return new OneDialogButtonDialogWindowBuilder();
        }

        /// <summary>
        /// onOk receives the string the key view passes from its define button, and onCancel is
        /// bound to the view's second button.
        /// </summary>
        public static ITwoButtonDialogWindowBuilder ConstructPixabayEnterKeyDialog(string apiKey, Action<string> onOk, Action onCancel)
        {
            return new PixabayEnterKeyDialogBuilder(apiKey, onOk, onCancel);
        }
        
        public static IOneDialogButtonDialogMessageBuilder ConstructRedirectMessageAlert()
        {
            return new RedirectAlertMessageBuilder();
        }

        public static ITwoButtonDialogWindowBuilder ConstructTwoButtonDialogWindow()
        {
            return new TwoButtonDialogWindowBuilder();
        }
        
        private class PixabayEnterKeyDialogBuilder : ITwoButtonDialogWindowBuilder
        {
            private const string PREFAB_MISSING = "Dialog Popup prefab is missing";
            private const string SCRIPT_MISSING = "Dialog Popup Window script is missing";

            private const string CANVAS_HOLDER_TAG = "MainCanvas";

            private const string PATH_TO_PREFAB = "Prefabs/UI/PixabayEnterKeyDialog";
            
            private readonly string defaultApiKey;
            private readonly Action onCancel;
            private readonly Action<string> onOk;

            public PixabayEnterKeyDialogBuilder(string apiKey, Action<string> onOk, Action onCancel)
            {
                defaultApiKey = apiKey;
                this.onOk = onOk;
                this.onCancel = onCancel;
            }

            /// <summary>
            /// Returns the builder without storing anything, so these values never reach the
            /// dialog.
            /// </summary>
            public IDialogWindowConstructor SetTitle(string text)
            {
                return this;
            }

            public IDialogWindowConstructor SetMessage(string text)
            {
                return this;
            }

            public ITwoButtonDialogWindowBuilder SetButtonData(int index, string name, Action action)
            {
                return this;
            }

            public IDisposable Show()
            {
                // A missing prefab is logged and null is returned, so callers must handle a null
                // result.
                var prefab = Resources.Load<GameObject>(PATH_TO_PREFAB);
                if (!prefab)
                {
                    Debug.LogError(PREFAB_MISSING);
                    return null;
                }

                var window = Object.Instantiate(prefab, GameObject.FindGameObjectWithTag(CANVAS_HOLDER_TAG).transform, false);
                window.transform.SetAsLastSibling();
                // The view must also implement IEnterKeyDialogView; otherwise the as cast yields
                // null and the next call throws.
                var view = window.GetComponent<IDialogView>();
                var pixabayDialogView = view as IEnterKeyDialogView;
                pixabayDialogView.SetApiKey(defaultApiKey);
                pixabayDialogView.OnDefineButtonClickDelegate = onOk;
                // Cancel goes through the generic second-button slot of IDialogView.
                view.OnSecondButtonClickDelegate = onCancel;
                view.ShowWindow();
                return view;
            }
        }
    }
}
