/*
 * Runs the license flow at startup. If the stored agreement version differs from the current one,
 * the agreement window comes first; otherwise a stored key is checked online, or the key-entry
 * window opens. A typed key is checked with check-license, then activated, and accepted only for
 * scheme "50". Server answers arrive through the handlers, which save or clear the record through
 * LicenseInfo and show PopupMessageDialog windows whose buttons return to key entry or quit. When
 * the check fails for connection reasons, an offline path accepts the stored record unless the
 * clock went back, the expiry has passed or seven days have elapsed. modalImage blocks the UI
 * until one of these paths lifts it.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.License.LicenseWindow
{
    public class LicenseController : MonoBehaviour
    {
        /// <summary>
        /// Compared with the stored NegotioationStatus, so raising this number makes every user
        /// accept the agreement again.
        /// </summary>
        private const int CURRENT_AGREEMENT_VERSION_NUMBER = 1;

        [SerializeField]
        private AgreementWnd agreementWindow;
        [SerializeField]
        private InputKeyWnd inputKeyWindow;
        [SerializeField]
        private Image modalImage;
        [SerializeField]
        private LicenseManager licenseManager;
        [SerializeField]
        private GameObject checkingLicensePanel;

        private void Start()
        {
            // The UI is blocked from the start and unblocked only by OnSuccessActivation, an OK
            // activation check, OnCloseInputKeyWindow or the offline path.
            modalImage.enabled = true;
            // A missing key reads as 0, so on a first run the agreement is always shown.
            if (PlayerPrefs.GetInt("NegotioationStatus", 0) != CURRENT_AGREEMENT_VERSION_NUMBER)
            {
                agreementWindow.OnLicenseAgreeDelegate = AgreementAccepted;
                // After accepting, the flow goes straight to key entry even if a key is already
                // stored.
                agreementWindow.OnNextDelegate = OpenInputKeyWindow;
                agreementWindow.OnCloseDelegate = CloseApplication;
                agreementWindow.ShowWindow();
                return;
            }

            var licenseKey = LicenseInfo.LicenseKey;
            // A stored key means this device was licensed before, so it is verified online instead
            // of asking for it again.
            if (!string.IsNullOrEmpty(licenseKey))
            {
                checkingLicensePanel.SetActive(true);
                // The panel is hidden again at the top of OnCheckActivationHandler.
                licenseManager.CheckActivationRequest(licenseKey, OnCheckActivationHandler);
                return;
            }

            OpenInputKeyWindow();
        }

        [UsedImplicitly]
        public void DeactivateLicenseButtonClick()
        {
            var info = LicenseMigrationController.SingletonData();
            // With no stored key there is nothing to deactivate, and no dialog is shown.
            if (string.IsNullOrEmpty(info.LicenseKey))
            {
                return;
            }

            var dialogWindow = PopupMessageDialog.ConstructOneButtonDialogWindow();
            // Deactivation starts only from the dialog's Ok button, and the key is read again at
            // that moment.
            dialogWindow.SetButtonData("Ok", StartDeactivate);
            dialogWindow.SetTitle("Deactivate license");
            dialogWindow.SetMessage("Start deactivate license");
            dialogWindow.Show();
        }

        private void StartDeactivate()
        {
            var info = LicenseMigrationController.SingletonData();
            if (!string.IsNullOrEmpty(info.LicenseKey))
            {
                licenseManager.DeactivateRequest(info.LicenseKey, OnDeactivationHandler);
            }
        }

        #region Handlers

        /// <summary>
        /// Handles the activate endpoint's reply to a typed key. Only OK with scheme id "50" saves
        /// the license and unblocks the UI. Every other outcome shows a Try Again / Quit dialog
        /// whose title and message are chosen per case. resp.LicenseKey is the key that was sent,
        /// so that key is what SetLicense stores.
        /// </summary>
        private void OnActivationHandler([NotNull] LicenseResponse resp)
        {
            var title = "Activation Failed";
            string message;
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                    // The literal is on the left, so a null SchemeId simply gives false.
                    if ("50".Equals(resp.SchemeId))
                    {
                        LicenseInfo.SetLicense(resp.LicenseKey, resp);
                        OnSuccessActivation();
                        return;
                    }

                    Debug.Log("Error on activation: Your license doesn't fit to this application. Please enter a valid Torsatra license.");
                    message = "Your license doesn't fit to this application. Please enter a valid Torsatra license.";
                    break;
                case LicenseResponseStatus.UNKNOWN_FORMAT:
                    Debug.Log("Activation response error " + resp.Message);
                    title = "Internal Server Error";
                    message = "Please connect with the application technical support team or try again later.\n" + resp.Message;
                    break;
                case LicenseResponseStatus.NETWORK_ERROR:
                    Debug.Log("WWW license Error " + resp.Message);
                    title = "Connection Error";
                    message = resp.Message + "\nPlease check your internet connection and try again.";
                    break;
                default:
                    Debug.Log("Error on activation " + resp.Message);
                    message = resp.Message;
                    break;
            }

            var dialogWindow = PopupMessageDialog.ConstructTwoButtonDialogWindow();
            // Try Again reopens key entry, and the stored record is left as it was.
            dialogWindow.SetButtonData(0, "Try Again", OpenInputKeyWindow);
            dialogWindow.SetButtonData(1, "Quit", CloseApplication);
            dialogWindow.SetTitle(title);
            dialogWindow.SetMessage(message);
            dialogWindow.Show();
        }

        /// <summary>
        /// Reply to check-license for a typed key. A matching scheme goes straight on to
        /// activation, whose reply reaches OnActivationHandler, and nothing is saved yet.
        /// NETWORK_ERROR has no case of its own, so it falls to default and shows the raw error
        /// under the title "License".
        /// </summary>
        private void OnCheckLicenseHandler([NotNull] LicenseResponse resp)
        {
            var title = "License";
            string message;
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                    if ("50".Equals(resp.SchemeId))
                    {
                        licenseManager.ActivateRequest(resp.LicenseKey, OnActivationHandler);
                        return;
                    }

                    Debug.Log("Error on license check: Your license doesn't fit to this application. Please enter a valid Torsatra license.");
                    message = "Your license doesn't fit to this application. Please enter a valid Torsatra license.";
                    break;
                case LicenseResponseStatus.UNKNOWN_FORMAT:
                    Debug.Log("Activation response error " + resp.Message);
                    title = "Internal Server Error";
                    message = "Please connect with the application technical support team or try again late.\n" + resp.Message;
                    break;
                default:
                    Debug.Log("Error on license check " + resp.Message);
                    message = resp.Message;
                    break;
            }

            var dialogWindow = PopupMessageDialog.ConstructTwoButtonDialogWindow();
            dialogWindow.SetButtonData(0, "Try Again", OpenInputKeyWindow);
            dialogWindow.SetButtonData(1, "Quit", CloseApplication);
            dialogWindow.SetTitle(title);
            dialogWindow.SetMessage(message);
            dialogWindow.Show();
        }

        /// <summary>
        /// Reply to check-activation for the stored key at startup. OK refreshes the stored record
        /// from the reply and unblocks the UI without checking the scheme. The listed license
        /// statuses clear the record and offer key entry. Every other status, NETWORK_ERROR and
        /// UNKNOWN_FORMAT included, goes to the offline check.
        /// </summary>
        private void OnCheckActivationHandler([NotNull] LicenseResponse resp)
        {
            checkingLicensePanel.SetActive(false);
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                    // SetLicense also moves the validation day, which restarts the seven-day
                    // offline window.
                    LicenseInfo.SetLicense(resp.LicenseKey, resp);
                    modalImage.enabled = false;
                    break;
                case LicenseResponseStatus.LICENSE_EMPTY:
                case LicenseResponseStatus.LICENSE_NOT_FOUND:
                case LicenseResponseStatus.LICENSE_DISABLED:
                case LicenseResponseStatus.LICENSE_EXPIRED:
                case LicenseResponseStatus.NO_ACTIVATION_FOUND:
                    Debug.Log("Error on license check " + resp.Message);
                    LicenseInfo.ClearLicenseInfo();
                    var dialogWindow = PopupMessageDialog.ConstructTwoButtonDialogWindow();
                    dialogWindow.SetButtonData(0, "Try Again", OpenInputKeyWindow);
                    dialogWindow.SetButtonData(1, "Quit", CloseApplication);
                    dialogWindow.SetTitle("License");
                    dialogWindow.SetMessage(resp.Message);
                    dialogWindow.Show();
                    break;
                default:
                    Debug.Log("WWW license Error " + resp.Message);
                    OnLicenseCheckFailedByConnection();
                    break;
            }
        }

        /// <summary>
        /// OK and the license-state statuses are handled alike: the local record is cleared and key
        /// entry opens. The two activation-count statuses show the server's message. Anything else
        /// shows a generic retry message and leaves the record untouched.
        /// </summary>
        private void OnDeactivationHandler([NotNull] LicenseResponse resp)
        {
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                case LicenseResponseStatus.LICENSE_EMPTY:
                case LicenseResponseStatus.LICENSE_NOT_FOUND:
                case LicenseResponseStatus.LICENSE_DISABLED:
                case LicenseResponseStatus.LICENSE_EXPIRED:
                case LicenseResponseStatus.NO_ACTIVATION_FOUND:
                    LicenseInfo.ClearLicenseInfo();
                    OpenInputKeyWindow();
                    break;
                case LicenseResponseStatus.NO_SPARE_ACTIVATIONS:
                case LicenseResponseStatus.NO_REACTIVATION_ALLOWED:
                    Debug.Log("Deactivation response error " + resp.Message);
                    PopupMessageDialog.ConstructOneButtonDialogWindow()
                        .SetTitle("Deactivation Failed")
                        .SetMessage(resp.Message)
                        .Show();
                    break;
                default:
                    Debug.Log("Deactivation response error " + resp.Message);
                    PopupMessageDialog.ConstructOneButtonDialogWindow()
                        .SetTitle("Deactivation Failed")
                        .SetMessage("Please repeat the operation later.")
                        .Show();
                    break;
            }
        }

        #endregion Handlers

        #region Close Application

        private static void CloseApplication()
        {
            Application.Quit();
        }

        #endregion

        #region Input Key Window

        private void OpenInputKeyWindow()
        {
            // Both delegates are assigned again on every open because InputKeyWnd clears
            // OnHideWindowDelegate on cancel.
            inputKeyWindow.OnHideWindowDelegate = OnCloseInputKeyWindow;
            inputKeyWindow.OnActivateKeyDelegate = key =>
            {
                // The window hides before the request, and the failure dialogs bring it back
                // through OpenInputKeyWindow.
                inputKeyWindow.HideWindow();
                ActivateKey(key);
            };
            inputKeyWindow.ShowWindow();
            // The UI stays blocked while the key window is open, including after a failed request.
            modalImage.enabled = true;
        }

        private void ActivateKey(string key)
        {
            // Starts with check-license, not activate; activation follows in
            // OnCheckLicenseHandler.
            licenseManager.CheckLicenseRequest(key, OnCheckLicenseHandler);
        }

        #endregion Input Key Window

        #region Offline check system

        private void OnSuccessActivation()
        {
            // HideObject is used instead of HideWindow, so a close delegate left pending by Cancel
            // would also run here.
            inputKeyWindow.HideObject();
            modalImage.enabled = false;
        }

        private void OnCloseInputKeyWindow()
        {
            // Reached from Cancel: with no active license the app quits; the modal is lifted
            // either way.
            if (!LicenseInfo.IsLicenseValidAndActive())
            {
                CloseApplication();
            }
            modalImage.enabled = false;
        }

        #endregion Offline check system

        private static void AgreementAccepted()
        {
            // Saved and flushed at once, so the accepted version is on disk before key entry
            // begins.
            PlayerPrefs.SetInt("NegotioationStatus", CURRENT_AGREEMENT_VERSION_NUMBER);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Offline fallback for when check-activation gave no usable answer. The order matters. The
        /// clock check comes first because every later step trusts the clock. The stored expiry
        /// comes next. Then UpdateOfflineLicense records this run, and the seven-day rule decides
        /// between allowing use and asking for an online check.
        /// </summary>
        private void OnLicenseCheckFailedByConnection()
        {
            // The clock reads at or before the stored LastCheck, so the only choice offered is
            // exit.
            if (LicenseInfo.TimeWasRewind)
            {
                PopupMessageDialog.ConstructOneButtonDialogWindow()
                    .SetButtonData("Exit", CloseApplication)
                    .SetTitle("Warning")
                    .SetMessage("Detected hacking attempt.\nThe application will be closed.")
                    .Show();
                return;
            }

            var info = LicenseMigrationController.SingletonData();
            {
                try
                {
                    // The expiry must have a four-digit year, two-digit month and day, and 24-hour
                    // time with seconds. Anything else, including the empty value left by
                    // ClearLicenseInfo or a null, throws and lands in the catch.
                    var dateFormatString = new [] { "yyyy-MM-dd HH:mm:ss" };
                    // AssumeUniversal reads the text as UTC, and without AdjustToUniversal the
                    // result is converted to local time, which keeps the comparison with
                    // DateTime.Now below consistent.
                    var dateTime = DateTime.ParseExact(info.ExpiresDate, dateFormatString, new CultureInfo("en-US"),
                        DateTimeStyles.AssumeUniversal);

                    if (DateTime.Now > dateTime)
                    {
                        // On expiry the record is cleared, so the next start goes to key entry.
                        LicenseInfo.ClearLicenseInfo();
                        PopupMessageDialog.ConstructTwoButtonDialogWindow()
                            .SetButtonData(0, "Enter", OpenInputKeyWindow)
                            .SetButtonData(1, "Quit", CloseApplication)
                            .SetTitle("Your License Has Expired")
                            .SetMessage("To continue using the application, please enter a valid license.")
                            .Show();
                        return;
                    }
                }
                catch (Exception e)
                {

                    // An unparsable expiry doesn't clear the record here; the dialog only offers
                    // key entry or quit.
                    Debug.LogException(e);
                    Debug.LogFormat("Expire date: {0}", info.ExpiresDate);
                    PopupMessageDialog.ConstructTwoButtonDialogWindow()
                        .SetButtonData(0, "Enter", OpenInputKeyWindow)
                        .SetButtonData(1, "Quit", CloseApplication)
                        .SetTitle("License")
                        .SetMessage("An information about the license was corrupted, please enter a new valid license.")
                        .Show();
                    return;
                }
            }

            // Reached only after both checks pass. It sets the license flag and moves LastCheck to
            // now, which is the value TimeWasRewind compares against on the next run.
            LicenseInfo.UpdateOfflineLicense();
            // DaysPassed counts from the validation day set by the last online SetLicense, not
            // from LastCheck, so offline runs don't extend the window.
            if (LicenseInfo.IsSevenDaysPassed)
            {
                // Proceed calls Start again, which repeats the online check; modalImage stays
                // enabled in the meantime.
                PopupMessageDialog.ConstructTwoButtonDialogWindow()
                    .SetButtonData(0, "Proceed", Start)
                    .SetButtonData(1, "Quit", CloseApplication)
                    .SetTitle("License Checking")
                    .SetMessage("The application needs to check your license. Please make sure your computer is connected to Internet.")
                    .Show();
            }
            else
            {
                modalImage.enabled = false;
            }
        }
        
    }
}
