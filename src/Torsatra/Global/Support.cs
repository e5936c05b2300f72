/*
 * Opens the support URL set in the inspector through Application.OpenURL, and does nothing when it
 * is null or empty.
 */
using UnityEngine;

namespace Torsatra.Global
{
    public class Support : MonoBehaviour
    {
        [SerializeField] private string supportUrl;

        public void OpenSupportLink()
        {
            if (string.IsNullOrEmpty(supportUrl))
            {
                return;
            }

            Application.OpenURL(supportUrl);
        }
    }
}
