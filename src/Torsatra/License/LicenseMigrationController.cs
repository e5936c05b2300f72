/*
 * Holds one process-wide LicenseData, loaded lazily from PlayerPrefs and written back field by
 * field. SingletonData returns the same instance until SaveLicenseData replaces it. Callers that
 * edit the returned object change the cache at once, but the stored values change only after
 * SaveLicenseData. The long values are kept as strings because PlayerPrefs has no long type.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Torsatra.License
{
    public static class LicenseMigrationController
    {
        private static LicenseData licenseData;

        [NotNull]
        public static LicenseData SingletonData()
        {
            if (licenseData == null)
            {
                // Missing keys fall back to empty strings and 0; a stored LastCheck or NextCheck
                // that isn't numeric makes Convert.ToInt64 throw here.
                licenseData = new LicenseData()
                {
                    ActivationCode = PlayerPrefs.GetString("Torsatra_ActivationCode", string.Empty),
                    HardwareId = PlayerPrefs.GetString("Torsatra_HardwareId", string.Empty),
                    LastCheck = Convert.ToInt64(PlayerPrefs.GetString("Torsatra_LastCheck", "0")),
                    License = PlayerPrefs.GetInt("Torsatra_License", 0),
                    LicenseKey = PlayerPrefs.GetString("Torsatra_LicenseKey", string.Empty),
                    NextCheck = Convert.ToInt64(PlayerPrefs.GetString("Torsatra_NextCheck", "0")),
                    SchemeId = PlayerPrefs.GetString("Torsatra_SchemeId", string.Empty),
                    ExpiresDate = PlayerPrefs.GetString("Torsatra_Expires", string.Empty),
                };
            }

            return licenseData;
        }

        public static void SaveLicenseData([NotNull] LicenseData data)
        {
            // The cache is assigned before the null check, so a null argument empties the cache
            // and the next SingletonData reloads from PlayerPrefs without anything being written.
            licenseData = data;
            if (licenseData == null)
            {
                return;
            }

            PlayerPrefs.SetString("Torsatra_ActivationCode", licenseData.ActivationCode);
            PlayerPrefs.SetString("Torsatra_HardwareId", licenseData.HardwareId);
            PlayerPrefs.SetString("Torsatra_LastCheck", licenseData.LastCheck.ToString());
            PlayerPrefs.SetInt("Torsatra_License", licenseData.License);
            PlayerPrefs.SetString("Torsatra_LicenseKey", licenseData.LicenseKey);
            PlayerPrefs.SetString("Torsatra_NextCheck", licenseData.NextCheck.ToString());
            PlayerPrefs.SetString("Torsatra_SchemeId", licenseData.SchemeId);
            PlayerPrefs.SetString("Torsatra_Expires", licenseData.ExpiresDate);
            // Flushes to disk now instead of waiting for the application to exit.
            PlayerPrefs.Save();
        }
    }
}
