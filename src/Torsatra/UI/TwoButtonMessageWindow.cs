/*
 * Two-button popup implementing IDialogView. The setters fill the title, message and button
 * labels, and ShowWindow activates the popup. Either button runs its own callback and destroys the
 * window. Only the clicked button's delegate is cleared, but the GameObject is gone after that
 * frame either way.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.UI
{
    public class TwoButtonMessageWindow : MonoBehaviour, IDialogView
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Text firstButtonText;
        [SerializeField] private Text secondButtonText;

        [UsedImplicitly]
        public void OnFirstButtonClick()
        {
            // The callback runs first, then destruction is requested. Destroy is deferred, so the
            // delegate is still cleared afterwards.
            OnFirstButtonClickDelegate?.Invoke();
            HideWindow();
            OnFirstButtonClickDelegate = null;
        }

        [UsedImplicitly]
        public void OnSecondButtonClick()
        {
            OnSecondButtonClickDelegate?.Invoke();
            HideWindow();
            OnSecondButtonClickDelegate = null;
        }

        /// <summary>
        /// Write-only from outside; the builders assign these before ShowWindow.
        /// </summary>
        public Action OnFirstButtonClickDelegate { private get; set; }

        public Action OnSecondButtonClickDelegate { private get; set; }

        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hiding destroys the object, so each window can be used only once.
        /// </summary>
        private void HideWindow()
        {
            Dispose();
        }

        public void SetTitle(string text)
        {
            titleText.text = text;
        }

        public void SetMessage(string text)
        {
            messageText.text = text;
        }

        public void SetFirstButton(string text)
        {
            firstButtonText.text = text;
        }

        public void SetSecondButton(string text)
        {
            secondButtonText.text = text;
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }
    }
}
