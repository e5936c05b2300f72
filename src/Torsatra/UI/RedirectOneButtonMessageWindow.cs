/*
 * Adds a close handler that destroys the window without running the OK callback.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.UI
{
    public class RedirectOneButtonMessageWindow : OneButtonMessageWindow
    {
        [UsedImplicitly]
        public void OnCloseButtonClick()
        {
            HideWindow();
        }
    }
}
