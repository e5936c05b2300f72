/*
 * Reads and changes the stored license record through LicenseMigrationController, which keeps one
 * cached LicenseData and writes it to PlayerPrefs when SaveLicenseData is called. SetLicense fills
 * the record from a server response and also stamps a separate validation day in PlayerPrefs.
 * UpdateOfflineLicense refreshes the last-check time when the server can't be reached.
 * ClearLicenseInfo and PassLicense reset the record. The time-based properties compare the current
 * UTC clock with the stored LastCheck and validation day.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Torsatra.Utils;

namespace Torsatra.License
{
    public static class LicenseInfo
    {
        /// <summary>
        /// Ticks are 100 ns units, so this many make one second; dividing by it and then
        /// multiplying by it cuts a tick count down to whole seconds.
        /// </summary>
        private const int TICKS_IN_SECOND = 10000000;

        public static bool IsSevenDaysPassed
        {
            // DaysPassed is truncated, so 6.9 days since validation gives 6 and this stays false
            // until a full seventh day has passed.
            get { return DaysPassed >= 7; }
        }

        public static bool TimeWasRewind
        {
            // True when the clock reads no later than the stored LastCheck. LastCheck is saved
            // truncated to whole seconds, so a clock running forward normally reads later than it
            // almost at once.
            get { return DateTime.UtcNow.Ticks <= LicenseMigrationController.SingletonData().LastCheck; }
        }

        public static string LicenseKey
        {
            get
            {
                var licenseData = LicenseMigrationController.SingletonData();
                return licenseData.LicenseKey;
            }
        }

        private static DateTime DayOfValidation
        {
            // Kept under its own PlayerPrefs key as a Unix timestamp string, outside the
            // LicenseData record; a missing key reads as "0", and non-numeric text makes
            // Convert.ToInt64 throw.
            get { return TimeUtils.UnixTimeStampToDateTime(Convert.ToInt64(PlayerPrefs.GetString("FVSL_DayOfValidation", "0"))); }
        }

        private static long DaysPassed
        {
            // The cast to long drops partial days, and a validation day in the future gives zero
            // or a negative count.
            get { return (long) DateTime.UtcNow.Subtract(DayOfValidation).TotalDays; }
        }

        /// <summary>
        /// Sets the flag to unlicensed and empties the key but leaves the hardware id, check times
        /// and expiry as they were.
        /// </summary>
        public static void PassLicense()
        {
            var info = LicenseMigrationController.SingletonData();
            // License is kept as an int flag: Convert.ToInt32(false) is 0 and
            // Convert.ToInt32(true) is 1.
            info.License = Convert.ToInt32(false);
            info.LicenseKey = string.Empty;
            LicenseMigrationController.SaveLicenseData(info);
        }

        public static void UpdateOfflineLicense()
        {
            var info = LicenseMigrationController.SingletonData();
            info.License = Convert.ToInt32(true);
            var newCheckTicks = DateTime.UtcNow.Ticks / TICKS_IN_SECOND * TICKS_IN_SECOND;
            // Seconds from the previous check to now, negated. With LastCheck at 100 s and now at
            // 160 s this is -60, so NextCheck grows by 60. If the clock went back, the value is
            // positive and NextCheck shrinks.
            var checkNumber = (info.LastCheck - newCheckTicks) / TICKS_IN_SECOND;
            info.NextCheck -= checkNumber;
            info.LastCheck = newCheckTicks;
            LicenseMigrationController.SaveLicenseData(info);
        }

        public static bool IsLicenseValidAndActive()
        {
            var info = LicenseMigrationController.SingletonData();
            // Only the flag is checked; the key, expiry and hardware id play no part.
            return  info.License == Convert.ToInt32(true);
        }

        public static void SetLicense(string licenseKey, LicenseResponse response)
        {
            var info = LicenseMigrationController.SingletonData();
            var deviceId = LicenseManager.GetUniqueId();
            // With no device identifier nothing from the response is kept, and the whole record is
            // reset.
            if (string.IsNullOrEmpty(deviceId))
            {
                ClearLicenseInfo();
            }
            else
            {
                info.License = Convert.ToInt32(true);
                info.LicenseKey = licenseKey;
                info.HardwareId = deviceId;
                // A null activation code is turned into an empty string before it is saved.
                info.ActivationCode = string.IsNullOrEmpty(response.ActivationCode) ? string.Empty : response.ActivationCode;
                info.SchemeId = response.SchemeId;
                info.NextCheck = response.NextCheck;
                var checkDate = DateTime.UtcNow.Ticks / TICKS_IN_SECOND * TICKS_IN_SECOND;
                info.LastCheck = checkDate;
                info.ExpiresDate = response.LicenseExpires;
                LicenseMigrationController.SaveLicenseData(info);
                // Only this path moves the validation day, so IsSevenDaysPassed counts from the
                // last license the server confirmed, not from offline runs.
                SaveNewDayOfValidation();
            }
        }

        public static void ClearLicenseInfo()
        {
            Debug.Log("Clear license info!");
            // Replaces both the cache and every stored key with the values of a default
            // LicenseData.
            LicenseMigrationController.SaveLicenseData(new LicenseData());
        }

        private static void SaveNewDayOfValidation()
        {
            PlayerPrefs.SetString("FVSL_DayOfValidation", TimeUtils.DateTimeToUnixTimestamp(DateTime.UtcNow).ToString());
        }
    }
}
