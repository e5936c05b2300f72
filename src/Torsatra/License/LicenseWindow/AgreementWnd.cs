/*
 * Agreement dialog. The Next button becomes usable only once the toggle is on. Next or Cancel
 * hides the window and then calls the delegates the owner assigned. The delegates are called
 * without null checks, so all three must be set before the window can be used; LicenseController
 * sets them in Start.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.License.LicenseWindow
{
    public class AgreementWnd : MonoBehaviour
    {
        [SerializeField]
        private Toggle agreeToggle;
        [SerializeField]
        private Button nextBtn;

        public Action OnLicenseAgreeDelegate { private get; set; }
        public Action OnNextDelegate { private get; set; }
        public Action OnCloseDelegate { private get; set; }

        [UsedImplicitly]
        public void OnToggle()
        {
            // Hooked to the toggle's change event, so the button follows the toggle state.
            nextBtn.interactable = agreeToggle.isOn;
        }

        [UsedImplicitly]
        public void OnNextClick()
        {
            // The agreement is recorded first, then the window hides, and only then does the next
            // step open.
            OnLicenseAgreeDelegate();
            HideWindow();
            OnNextDelegate();
        }

        [UsedImplicitly]
        public void OnCancelClick()
        {
            HideWindow();
            OnCloseDelegate();
        }

        [UsedImplicitly]
        public void HideObject()
        {
            HideWindow();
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
            // The Return key checks the toggle directly instead of the button's state, which gives
            // the same rule as OnToggle.
            if (agreeToggle.isOn)
            {
                OnNextClick();
            }
        }
    }
}
