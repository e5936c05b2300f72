/*
 * Key-entry window. Next hands the typed text to OnActivateKeyDelegate, and Cancel hides the
 * window and quits the application. HideObject, which is invoked from outside code, deactivates
 * the object and runs once the close delegate that OnCancelClick left pending.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.License.LicenseWindow
{
    public class InputKeyWnd : MonoBehaviour
    {
        [SerializeField]
        private InputField keyText;

        private Action onEndHideWindowAnimationDelegate;

        public Action OnHideWindowDelegate { private get; set; }
        public Action<string> OnActivateKeyDelegate { private get; set; }

        [UsedImplicitly]
        public void OnNextClick()
        {
            OnActivateKeyDelegate(keyText.text);
        }

        [UsedImplicitly]
        public void OnCancelClick()
        {
            // Moves the close callback into the pending slot and clears the public one, so it can
            // run at most once, from HideObject.
            onEndHideWindowAnimationDelegate = OnHideWindowDelegate;
            HideWindow();
            OnHideWindowDelegate = null;
            // Application.Quit is ignored in the editor, so there the pending delegate is still
            // waiting for HideObject.
            Application.Quit();
        }

        [UsedImplicitly]
        public void ShowObject()
        {
            // Gives the input field keyboard focus.
            keyText.ActivateInputField();
        }

        [UsedImplicitly]
        public void HideObject()
        {
            gameObject.SetActive(false);
            if (onEndHideWindowAnimationDelegate == null)
            {
                return;
            }
            onEndHideWindowAnimationDelegate();
            onEndHideWindowAnimationDelegate = null;
        }

        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        public void HideWindow()
        {
            gameObject.SetActive(false);
        }

        public void OnEscKeyCode()
        {
            OnCancelClick();
        }

        public void OnReturnKeyCode()
        {
            // Return submits even empty text; the server's answer decides what happens next.
            OnNextClick();
        }
    }
}
