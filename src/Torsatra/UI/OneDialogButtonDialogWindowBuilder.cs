/*
 * Collects a title, a message and a button label plus callback for a one-button popup. It then
 * instantiates the MessagePopup prefab under the object tagged MainCanvas and hands these values
 * to its IMessageView. The setters return the builder so calls can be chained, and the fields are
 * protected so a subclass can override Show with another prefab.
 */
using System;
using JetBrains.Annotations;
using Torsatra.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Torsatra.UI
{
    internal class OneDialogButtonDialogWindowBuilder : IOneDialogButtonDialogMessageBuilder
    {
        /// <summary>
        /// Without a SetButtonData call the button is labelled Ok and does nothing; a null action
        /// passed later replaces this no-op.
        /// </summary>
        protected Action ButtonAction = () => { };
        protected string ButtonsName = "Ok";
        protected string Message;
        protected string Title;

        public IDialogWindowConstructor SetTitle(string text)
        {
            Title = text;
            return this;
        }

        public IDialogWindowConstructor SetMessage(string text)
        {
            Message = text;
            return this;
        }

        public IOneDialogButtonDialogMessageBuilder SetButtonData(string name, [CanBeNull] Action action)
        {
            ButtonsName = name;
            ButtonAction = action;
            return this;
        }

        public virtual IDisposable Show()
        {
            var prefab = Resources.Load<GameObject>("Prefabs/UI/MessagePopup");
            if (!prefab)
            {
                Debug.LogError("Message Popup prefab is missing");
                // Callers get null instead of a view when the prefab cannot be loaded.
                return null;
            }

            var window = Object.Instantiate(prefab, GameObject.FindGameObjectWithTag("MainCanvas").transform, false);
            // Moving the popup to the last sibling draws it above the canvas's other children.
            window.transform.SetAsLastSibling();
            var view = window.GetComponent<IMessageView>();
            view.SetTitle(Title);
            view.SetMessage(Message);
            view.SetOkButton(ButtonsName);
            view.OnOkButtonClickDelegate = ButtonAction;
            view.ShowWindow();
            return view;
        }
    }
}
