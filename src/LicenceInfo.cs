/*
 * Keeps one static licence record cached in memory and mirrors it to PlayerPrefs under one key per
 * field. The first accessor call creates the record and fills it from any saved keys. Setters
 * change the cache and write all fields back. Validation time is kept separately under its own key
 * and never enters the record.
 */
using System;
using UnityEngine;

public class LicenceInfo : MonoBehaviour {

  private static LicenceData licenceData;

  /// <summary>
  /// Returns nothing; it only makes sure the cache exists, loading saved values on the first call.
  /// </summary>
  public static void GetLicenceData()
  {
    if (licenceData == null)
    {
      // The record is assigned before LoadLicence runs, so LoadLicence's own GetLicenceData call
      // sees a non-null cache and does not loop.
      licenceData = new LicenceData();
      LoadLicence();
    }
  }

  public static LicenseState GetLicenceState()
  {
    GetLicenceData();
    if (licenceData != null)
    {
      // Casts the stored int straight back; a value outside the enum still casts without error.
      LicenseState state = (LicenseState)licenceData.licenceState; 
      return state;
    }
    else
    {
      return LicenseState.NO_LICENCE;
    }
  }

  public static void SetLicenceState(int newState)
  {
    GetLicenceData();
    if (licenceData == null)
    {
      licenceData = new LicenceData();
    }
    licenceData.licenceState = newState;
    SaveLicence();
  }

  public static string GetHardwareID()
  {
    return SystemInfo.deviceUniqueIdentifier;
  }

  public static DateTime GetLastCheckTime()
  {
    GetLicenceData();
    if (licenceData != null && !string.IsNullOrEmpty(licenceData.lastCheck))
    {
      // Parses text written by SetLicence from DateTime.UtcNow.ToString(); with no stored value it
      // returns the current UTC time.
      DateTime lastCheckTime = DateTime.Parse(licenceData.lastCheck);
      return lastCheckTime;
    }
    else
    {
      return DateTime.UtcNow;
    }
  }

  public static string GetLicenceKey()
  {
    string licenceKey = string.Empty;
    GetLicenceData();
    if (licenceData != null && licenceData.licenceKey != null)
    {
      string key = licenceData.licenceKey;
      licenceKey = key;
    }
    return licenceKey;
  }

  public static DateTime GetLastValidationTime()
  {
    DateTime lastValidationTime = DateTime.UtcNow;
    // Uses its own PlayerPrefs key, separate from the licence record; when the key is absent it
    // reports the current time.
    if (PlayerPrefs.HasKey("DayOfValidation"))
    {
      lastValidationTime = DateTime.Parse(PlayerPrefs.GetString("DayOfValidation"));
    }
    return lastValidationTime;
  }

  public static void SetLastValidationTime()
  {
    PlayerPrefs.SetString("DayOfValidation", DateTime.UtcNow.ToString());
  }

  public static void SetLicence(string licenceKey, LicenceResponce licenceResponce)
  {
    GetLicenceData();
    if (licenceData == null)
    {
      licenceData = new LicenceData();
    }
    licenceData.licenceKey = licenceKey;
    licenceData.hardwareId = GetHardwareID();
    // An empty activation code in the response keeps the one already stored.
    if (!string.IsNullOrEmpty(licenceResponce.activation_code))
    {
      licenceData.activationCode = licenceResponce.activation_code;
    }
    licenceData.schemeId = licenceResponce.scheme_id;
    licenceData.nextCheck = licenceResponce.next_check;
    licenceData.lastCheck = DateTime.UtcNow.ToString();
    licenceData.licenceState = (int)LicenseState.ACTIVATE;
    // The record is saved only when a hardware id is available; otherwise the whole licence is
    // reset to defaults and saved.
    if (!string.IsNullOrEmpty(licenceData.hardwareId))
    {
      SaveLicence();
    }
    else
    {
      ClearLicenceInfo();
    }
  }

  public static void ClearLicenceInfo()
  {
    // Replaces the cache with defaults and persists them, overwriting every stored licence field.
    licenceData = new LicenceData();
    SaveLicence();
  }

  // Save and Load License data
  #region Save and Load License data

  private static void LoadLicence()
  {
    GetLicenceData();
    // Each field is overwritten only if its key exists; missing keys leave the constructor
    // defaults.
    if (PlayerPrefs.HasKey("LicenceKey"))
    {
      licenceData.licenceKey = PlayerPrefs.GetString("LicenceKey");
    }
    if(PlayerPrefs.HasKey("LicenceState"))
    {
      licenceData.licenceState = PlayerPrefs.GetInt("LicenceState");
    }
    if (PlayerPrefs.HasKey("ActivationCode"))
    {
      licenceData.activationCode = PlayerPrefs.GetString("ActivationCode");
    }
    if (PlayerPrefs.HasKey("SchemeId"))
    {
      licenceData.schemeId = PlayerPrefs.GetString("SchemeId");
    }
    if (PlayerPrefs.HasKey("NextCheck"))
    {
      licenceData.nextCheck = PlayerPrefs.GetString("NextCheck");
    }
    if (PlayerPrefs.HasKey("LastCheck"))
    {
      licenceData.lastCheck = PlayerPrefs.GetString("LastCheck");
    }
  }

  private static void SaveLicence()
  {
    GetLicenceData();

    PlayerPrefs.SetString("LicenceKey", licenceData.licenceKey);
    PlayerPrefs.SetInt("LicenceState", licenceData.licenceState);
    PlayerPrefs.SetString("ActivationCode", licenceData.activationCode);
    // The hardware id is written from the device value, not from the record.
    PlayerPrefs.SetString("HardwareId",GetHardwareID());
    PlayerPrefs.SetString("SchemeId", licenceData.schemeId);
    PlayerPrefs.SetString("NextCheck", licenceData.nextCheck);
    PlayerPrefs.SetString("LastCheck", licenceData.lastCheck);
  }
  #endregion
}
