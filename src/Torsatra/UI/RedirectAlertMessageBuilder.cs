/*
 * Follows the same flow as the one-button builder's Show but instantiates the RedirectPopup
 * prefab. The title, message, button label and callback come from the inherited protected fields
 * set through the base setters.
 */
using System;
using Torsatra.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Torsatra.UI
{
    internal class RedirectAlertMessageBuilder : OneDialogButtonDialogWindowBuilder
    {
        /// <summary>
        /// A missing prefab is logged and null is returned instead of a view.
        /// </summary>
        public override IDisposable Show()
        {
            var prefab = Resources.Load<GameObject>("Prefabs/UI/RedirectPopup");
            if (!prefab)
            {
                Debug.LogError("Redirect Popup prefab is missing");
                return null;
            }

            var window = Object.Instantiate(prefab, GameObject.FindGameObjectWithTag("MainCanvas").transform, false);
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
