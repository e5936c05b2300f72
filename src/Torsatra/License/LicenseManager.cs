/*
 * Posts the license key and this device's identifier as a form to one of four server endpoints and
 * turns the reply into a LicenseResponse. Each public request method starts the same coroutine on
 * this MonoBehaviour, so the request runs asynchronously and stops if the object is disabled or
 * destroyed. The callback gets a response in every outcome: fields parsed from the body on
 * success, UNKNOWN_FORMAT when parsing throws, and NETWORK_ERROR when the transfer reports an
 * error.
 */
using System.Collections;
using MiniJSON;
using Torsatra.JsonApi;
using UnityEngine;
using UnityEngine.Events;

namespace Torsatra.License
{
    public class LicenseManager : MonoBehaviour
    {
        public static string GetUniqueId()
        {
            // Unity's per-device identifier; LicenseInfo.SetLicense treats an empty value as
            // having no device and clears the record.
            return SystemInfo.deviceUniqueIdentifier;
        }

        public void ActivateRequest(string key, UnityAction<LicenseResponse> callback)
        {
            StartCoroutine(DoRequest("https://account.example/in/softsale/api/activate", key, callback));
        }

        public void CheckActivationRequest(string key, UnityAction<LicenseResponse> callback)
        {
            StartCoroutine(DoRequest("https://account.example/in/softsale/api/check-activation", key, callback));
        }

        public void DeactivateRequest(string key, UnityAction<LicenseResponse> callback)
        {
            StartCoroutine(DoRequest("https://account.example/in/softsale/api/deactivate", key, callback));
        }

        public void CheckLicenseRequest(string key, UnityAction<LicenseResponse> callback)
        {
            StartCoroutine(DoRequest("https://account.example/in/softsale/api/check-license", key, callback));
        }

        private IEnumerator DoRequest(string url, string licenseKey, UnityAction<LicenseResponse> callback)
        {
            var form = new WWWForm();
            form.AddField("key", licenseKey);
            form.AddField("request[hardware-id]", GetUniqueId());
            var www = new WWW(url, form);
            // Resumes here once the WWW transfer has finished.
            yield return www;
            // Code starts at the enum's default value until ParseAttributes fills it from the
            // body.
            LicenseResponse resp = new LicenseResponse(licenseKey);
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    // A top-level JSON value that isn't an object makes this cast throw; that and
                    // any parse failure become UNKNOWN_FORMAT with the exception message.
                    var jObject = (System.Collections.Generic.IDictionary<string, object>) Json.Deserialize(www.text);
                    JsonApi.JsonApi.ParseAttributes(jObject, resp, typeof(LicenseResponse));
                }
                catch (System.Exception e)
                {
                    resp = new LicenseResponse(licenseKey, LicenseResponseStatus.UNKNOWN_FORMAT, e.Message);
                }
            }
            else
            {
                resp = new LicenseResponse(licenseKey, LicenseResponseStatus.NETWORK_ERROR, www.error);
            }

            // A null callback is allowed; the request still runs and its result is discarded.
            if (callback != null)
            {
                callback(resp);
            }
        }
    }
}
