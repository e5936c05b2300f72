/*
 * Single-button message popup implementing IMessageView. The setters fill the title, message and
 * button label, ShowWindow activates the popup, and the OK click runs the stored callback once and
 * then destroys the GameObject. Hiding destroys the object rather than deactivating it, so a
 * closed window cannot be shown again.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Torsatra.UI
{
    public class OneButtonMessageWindow : MonoBehaviour, IMessageView
    {
        [FormerlySerializedAs("TitleText")]
        [SerializeField]
        protected Text titleText;

        [FormerlySerializedAs("MessageText")]
        [SerializeField]
        protected Text messageText;

        [FormerlySerializedAs("OkButtonText")]
        [SerializeField]
        protected Text okButtonText;

        [UsedImplicitly]
        public void OnOkButtonClick()
        {
            // The callback runs before destruction is requested. Destroy takes effect later in the
            // frame, so clearing the delegate afterwards still happens.
            OnOkButtonClickDelegate?.Invoke();
            HideWindow();
            OnOkButtonClickDelegate = null;
        }

        /// <summary>
        /// Settable from outside but readable only inside the window.
        /// </summary>
        public Action OnOkButtonClickDelegate { private get; set; }

        public void Dispose()
        {
            Destroy(gameObject);
        }

        public void SetMessage(string text)
        {
            messageText.text = text;
        }

        public void SetOkButton(string text)
        {
            okButtonText.text = text;
        }

        public void SetTitle(string text)
        {
            titleText.text = text;
        }

        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        protected void HideWindow()
        {
            Dispose();
        }
    }
}
