/*
 * Runs three licence server calls as coroutines (activate, check and deactivate), each started by
 * the caller with StartCoroutine. Every call first fetches a fixed public page as a connectivity
 * probe. It then posts the key and device hardware id as a form and reads a JSON LicenceResponce.
 * A reply counts as success only when code and message are "ok" in any letter case and scheme_id
 * equals the expected literal. The outcome is reported through okAction, or through errAction with
 * a message.
 */
using System.Collections;
using UnityEngine;

public class LicenceManager : MonoBehaviour
{
  public IEnumerator ActivateRequest(string licenseKey, Action okAction, MessageAction errAction)
  {
    WWW checkInternet = new WWW("http://google.com");
    yield return checkInternet;
    // Any probe error ends the request here with a fixed message and no server call.
    if (checkInternet.error != null)
    {
      errAction("No Internet connection");
    }
    else
    {
      WWWForm form = new WWWForm();
      form.AddField("key", licenseKey);
      form.AddField("request[hardware-id]", LicenceInfo.GetHardwareID());
      WWW www = new WWW("https://account.licensing.example/in/softsale/api/activate", form);
      yield return www;
      if (string.IsNullOrEmpty(www.error))
      {
        try
        {
          LicenceResponce responce = JsonUtility.FromJson<LicenceResponce>(www.text);
          // On success the key and response details are stored and the licence is marked active
          // before okAction runs.
          if (responce.code.ToLower().Equals("ok") && responce.message.ToLower().Equals("ok") && responce.scheme_id.Equals("23"))
          {
            LicenceInfo.SetLicence(licenseKey, responce);
            okAction();
          }
          else
          {
            Debug.Log("Error on activation " + responce.message);
            errAction(responce.message);
          }
        }
        catch (System.NullReferenceException ex)
        {
          // A reply missing code, message or scheme_id throws here; it is only logged and neither
          // callback runs.
          Debug.Log("Activation response error " + ex.Message);
        }
      }
      else
      {
        Debug.Log("WWW license Error " + www.error);
        errAction(www.error);
      }
    }
  }

  public IEnumerator CheckRequest(string licenseKey, Action okAction, MessageAction errAction)
  {
    WWW checkInternet = new WWW("http://google.com");
    yield return checkInternet;
    if (checkInternet.error != null)
    {
      errAction("No Internet connection");
    }
    else
    {
      WWWForm form = new WWWForm();
      form.AddField("key", licenseKey);
      form.AddField("request[hardware-id]", LicenceInfo.GetHardwareID());
      WWW www = new WWW("https://account.licensing.example/in/softsale/api/check-license", form);
      yield return www;
      if (string.IsNullOrEmpty(www.error))
      {
        try
        {
          LicenceResponce responce = JsonUtility.FromJson<LicenceResponce>(www.text);

          // A passing check rewrites the stored licence and refreshes its last check time; a
          // rejected one also wipes the local licence before errAction.
          if (responce.code.ToLower().Equals("ok") && responce.message.ToLower().Equals("ok") && responce.scheme_id.Equals("23"))
          {
            LicenceInfo.SetLicence(licenseKey, responce);
            okAction();
          }
          else
          {
            Debug.LogError("Error on license check " + responce.message);
            LicenceInfo.ClearLicenceInfo();
            errAction(responce.message);
          }
        }
        catch (System.NullReferenceException ex)
        {
          Debug.LogError("Activation response error " + ex.Message);
        }
      }
      else
      {
        Debug.LogError("WWW license Error " + www.error);
        errAction(www.error);
      }
    }
  }

  public IEnumerator DeactivateRequest(string licenseKey, Action okAction, MessageAction errAction)
  {
    WWW checkInternet = new WWW("http://google.com");
    yield return checkInternet;
    if (checkInternet.error != null)
    {
      errAction("No Internet connection");
    }
    else
    {
      WWWForm form = new WWWForm();
      form.AddField("key", licenseKey);
      form.AddField("request[hardware-id]", LicenceInfo.GetHardwareID());
      WWW www = new WWW("https://account.licensing.example/in/softsale/api/deactivate", form);
      yield return www;
      if (string.IsNullOrEmpty(www.error))
      {
        // The raw reply text is logged at error level for every reply.
        Debug.LogError("Response - " + www.text);
        try
        {
          LicenceResponce responce = JsonUtility.FromJson<LicenceResponce>(www.text);
          if (responce.code.ToLower().Equals("ok") && responce.message.ToLower().Equals("ok") && responce.scheme_id.Equals("23"))
          {
            // Deactivation success clears the local licence; failure leaves it untouched.
            LicenceInfo.ClearLicenceInfo();
            okAction();
          }
          else
          {
            Debug.LogError("Error on deactivation license " + responce.message);
            errAction(responce.message);
          }
        }
        catch (System.NullReferenceException ex)
        {
          Debug.LogError("Deactivation response error " + ex.Message);
        }
      }
      else
      {
        Debug.LogError("WWW deactivation Error " + www.error);
        errAction(www.error);
      }
    }
  }

  /// <summary>
  /// Callback types for the three requests: Action for success, MessageAction carrying the error
  /// text.
  /// </summary>
  public delegate void Action();
  public delegate void MessageAction(string message);
}
