/*
 * Checks the gallery scene's license flow against a local license server and against a closed
 * port. Online points the UNITY_WWW_HOST environment variable at one of the two addresses, so the
 * same requests either reach the server, which refuses these keys with a not-found message, or
 * fail to connect. The constructor resets the static cached license data of two classes through
 * reflection, so no test reads data cached by an earlier one. Gallery seeds PlayerPrefs before it
 * builds the scene, and the tests then click through the agreement window, the key window and the
 * dialogs, all found by name under the canvas, waiting in real time whenever a network answer is
 * due.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Example;
using MiniJSON;
using Torsatra.License;
using Torsatra.License.LicenseWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LicenseTests : EngineTest
{
    /// <summary>
    /// The message the dialogs show word for word when the server refuses a key.
    /// </summary>
    private const string NOT_FOUND = "No license was found with this key.";
    /// <summary>
    /// Static field initializers run in text order: Server starts the license server once per run,
    /// then Closed takes a port that was free at that moment and has no listener, so connections to
    /// it are refused.
    /// </summary>
    private static readonly string Server = "127.0.0.1:" + Listen();
    private static readonly string Closed = "127.0.0.1:" + FreePort();

    public LicenseTests()
    {
        Online(true);
        typeof(LicenseMigrationController).GetField("licenseData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(LicenceInfo).GetField("licenceData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Binding to port 0 lets the operating system pick an unused port; stopping the listener frees
    /// that number again.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static int Listen()
    {
        var port = FreePort();
        LicenseServer.Start(port);
        return port;
    }

    private static void Online(bool online)
    {
        // The base constructor does not reset this variable, so this class's constructor switches
        // back to the server before every test.
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST", online ? Server : Closed);
    }

    /// <summary>
    /// With agreed false the base constructor's DeleteAll leaves the agreement status at 0 and the
    /// agreement window shows; an empty savedKey means no key is stored. One frame lets the scene
    /// start.
    /// </summary>
    private static LicenseController Gallery(bool agreed, string savedKey = "")
    {
        if (agreed)
        {
            PlayerPrefs.SetInt("NegotioationStatus", 1);
        }
        PlayerPrefs.SetString("Torsatra_LicenseKey", savedKey);
        var controller = Scenes.BuildGallery();
        Frames(1);
        return controller;
    }

    private static Transform Window(string name) => Popups.Canvas.Find(name);

    /// <summary>
    /// Types the key, presses Activate, and waits until a DialogPopup is the newest child; the key
    /// window must be hidden while that dialog shows.
    /// </summary>
    private static Transform EnterKey(string key)
    {
        Window("KeyWindow/Key").GetComponent<InputField>().text = key;
        Popups.Click(Window("KeyWindow"), "Activate");
        WaitFor(() => Popups.Last.name == "DialogPopup(Clone)");
        Assert.False(Window("KeyWindow").gameObject.activeSelf);
        return Popups.Last;
    }

    /// <summary>
    /// Returns the title, the message, the first button's label, and the second button's label, or
    /// null when there is none; one-button dialogs use OkButton for the first.
    /// </summary>
    private static (string, string, string, string) Texts(Transform dialog)
    {
        var first = dialog.Find("FirstButton") ?? dialog.Find("OkButton");
        var second = dialog.Find("SecondButton/Label");
        return (Popups.Read(dialog, "Title"), Popups.Read(dialog, "Message"), Popups.Read(first, "Label"), second?.GetComponent<Text>().text);
    }

    [Fact]
    public void FirstRunAgreesThenTheRefusedKeyShowsTheServerMessage()
    {
        Gallery(false);
        var agreement = Window("AgreementWindow");
        // Pressing Next before the Agree toggle is on leaves the agreement window open.
        Popups.Click(agreement, "Next");
        Assert.True(agreement.gameObject.activeSelf);

        agreement.Find("Agree").GetComponent<Toggle>().OnPointerClick(null);
        Popups.Click(agreement, "Next");
        Assert.Equal(1, PlayerPrefs.GetInt("NegotioationStatus"));
        Assert.False(agreement.gameObject.activeSelf);

        var dialog = EnterKey("unknown key");
        Assert.Equal(("License", NOT_FOUND, "Try Again", "Quit"), Texts(dialog));
        // Try Again closes the dialog, reopens the key window, and does not quit.
        Popups.Click(dialog, "FirstButton");
        Frames(1);
        Assert.True(dialog == null);
        Assert.True(Window("KeyWindow").gameObject.activeSelf);
        Assert.False(Application.HasQuit);
    }

    /// <summary>
    /// Online, an empty key gets a local message; offline, the dialog's message contains the
    /// socket's "Connection refused" text among other words.
    /// </summary>
    [Theory]
    [InlineData(true, "", "The license key is empty.")]
    [InlineData(false, "unknown key", "Connection refused")]
    public void KeyCheckFailureShowsTheLicenseDialogAndQuitQuits(bool online, string key, string message)
    {
        Online(online);
        Gallery(true);

        var dialog = EnterKey(key);
        Assert.Equal("License", Popups.Read(dialog, "Title"));
        Assert.Contains(message, Popups.Read(dialog, "Message"));
        Popups.Click(dialog, "SecondButton");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void CancelQuitsFromEitherWindowAndASecondStartSkipsTheAgreement()
    {
        Gallery(false);
        Popups.Click(Window("AgreementWindow"), "Cancel");
        Assert.True(Application.HasQuit);
        // Cancelling the agreement quits without storing any agreement.
        Assert.Equal(0, PlayerPrefs.GetInt("NegotioationStatus"));

        // The reset clears the scene but not PlayerPrefs, which only the test constructor empties.
        EngineLoop.Reset();
        Gallery(true);
        Assert.False(Window("AgreementWindow").gameObject.activeSelf);
        Popups.Click(Window("KeyWindow"), "Cancel");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void SavedKeyIsCheckedAndARefusalClearsIt()
    {
        Gallery(true, "saved key");
        // The checking panel shows while the saved key is checked; a refusal hides it and removes
        // the stored key.
        Assert.True(Window("CheckingPanel").gameObject.activeSelf);

        WaitFor(() => Popups.Last.name == "DialogPopup(Clone)");
        Assert.False(Window("CheckingPanel").gameObject.activeSelf);
        Assert.Equal(("License", NOT_FOUND, "Try Again", "Quit"), Texts(Popups.Last));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("Torsatra_LicenseKey"));
    }

    /// <summary>
    /// Offline rows: a last check stored a day ahead reads as a clock rewind and shows Warning; a
    /// past expiry shows the expired dialog and removes the key; an expiry that cannot be parsed
    /// shows License; a future expiry with no rewind shows License Checking. The validation day is
    /// set seven days back, so the seven-day condition holds in every row.
    /// </summary>
    [Theory]
    [InlineData(true, "2999-01-01 00:00:00", "Warning", "Exit", true)]
    [InlineData(false, "2000-01-01 00:00:00", "Your License Has Expired", "Enter", false)]
    [InlineData(false, "corrupted", "License", "Enter", true)]
    [InlineData(false, "2999-01-01 00:00:00", "License Checking", "Proceed", true)]
    public void OfflineCheckTakesTheBranchOfTheSavedData(bool rewind, string expires, string title, string button, bool keyKept)
    {
        Online(false);
        // Ticks of a day ahead are later than now; 0 is earlier than any current time and so never
        // reads as a rewind.
        PlayerPrefs.SetString("Torsatra_LastCheck", (rewind ? DateTime.UtcNow.AddDays(1).Ticks : 0).ToString());
        PlayerPrefs.SetString("Torsatra_Expires", expires);
        PlayerPrefs.SetString("FVSL_DayOfValidation", DateTimeOffset.UtcNow.AddDays(-7).ToUnixTimeSeconds().ToString());
        Gallery(true, "saved key");

        WaitFor(() => !Window("CheckingPanel").gameObject.activeSelf);
        var (shownTitle, _, first, _) = Texts(Popups.Last);
        Assert.Equal((title, button), (shownTitle, first));
        Assert.Equal(keyKept, PlayerPrefs.GetString("Torsatra_LicenseKey") == "saved key");
        // The modal image is enabled behind the dialog that ends the check.
        Assert.True(Window("Modal").GetComponent<Image>().enabled);
    }

    [Fact]
    public void SevenDaysAndTimeRewindFollowTheSavedTimes()
    {
        // 6.9 days back gives false and 7 days back gives true, so the limit is seven whole days
        // counted from the stored Unix seconds.
        PlayerPrefs.SetString("FVSL_DayOfValidation", DateTimeOffset.UtcNow.AddDays(-6.9).ToUnixTimeSeconds().ToString());
        Assert.False(LicenseInfo.IsSevenDaysPassed);
        PlayerPrefs.SetString("FVSL_DayOfValidation", DateTimeOffset.UtcNow.AddDays(-7).ToUnixTimeSeconds().ToString());
        Assert.True(LicenseInfo.IsSevenDaysPassed);

        // TimeWasRewind compares the stored LastCheck with now: a minute earlier is not a rewind,
        // a minute later is.
        LicenseMigrationController.SaveLicenseData(new LicenseData { LastCheck = DateTime.UtcNow.AddMinutes(-1).Ticks });
        Assert.False(LicenseInfo.TimeWasRewind);
        LicenseMigrationController.SaveLicenseData(new LicenseData { LastCheck = DateTime.UtcNow.AddMinutes(1).Ticks });
        Assert.True(LicenseInfo.TimeWasRewind);
    }

    [Fact]
    public void DeactivationRefusedClearsTheLicenseAndReopensTheKeyWindow()
    {
        // With no stored license, deactivating shows a popup whose object is named License.
        var controller = Gallery(false);
        controller.DeactivateLicenseButtonClick();
        Frames(1);
        Assert.Equal("License", Popups.Last.name);

        LicenseMigrationController.SaveLicenseData(new LicenseData { LicenseKey = "saved key" });
        // With a stored key, a confirmation opens first; after Ok the server refuses the key, the
        // stored key is cleared and the key window opens again.
        controller.DeactivateLicenseButtonClick();
        var popup = Popups.Last;
        Assert.Equal(("Deactivate license", "Start deactivate license", "Ok", null), Texts(popup));
        Popups.Click(popup, "OkButton");

        WaitFor(() => Window("KeyWindow").gameObject.activeSelf);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("Torsatra_LicenseKey"));
    }

    /// <summary>
    /// Each legacy request ends in the error callback and never in ok: online with the server's
    /// not-found text, offline with the no-connection text.
    /// </summary>
    [Theory]
    [InlineData("activate", true, NOT_FOUND)]
    [InlineData("check", true, NOT_FOUND)]
    [InlineData("deactivate", true, NOT_FOUND)]
    [InlineData("activate", false, "No Internet connection")]
    [InlineData("check", false, "No Internet connection")]
    [InlineData("deactivate", false, "No Internet connection")]
    public void LegacyRequestsEndInErrActionWithTheReason(string request, bool online, string expected)
    {
        Online(online);
        var manager = new GameObject("Legacy").AddComponent<LicenceManager>();
        string message = null;
        var okRan = false;
        LicenceManager.Action ok = () => okRan = true;
        LicenceManager.MessageAction err = m => message = m;
        // The request runs as a coroutine on a fresh object, and WaitFor steps frames until the
        // error callback sets message.
        manager.StartCoroutine(request switch
        {
            "activate" => manager.ActivateRequest("unknown key", ok, err),
            "check" => manager.CheckRequest("unknown key", ok, err),
            _ => manager.DeactivateRequest("unknown key", ok, err)
        });

        WaitFor(() => message != null);
        Assert.Equal(expected, message);
        Assert.False(okRan);
    }

    [Fact]
    public void LegacyLicenceInfoKeepsAndClearsItsDataInPlayerPrefs()
    {
        LicenceInfo.SetLicence("stored key", new LicenceResponce { activation_code = "A", scheme_id = "S", next_check = "N" });
        // Clearing the cached static makes the getters below read the values back from
        // PlayerPrefs.
        typeof(LicenceInfo).GetField("licenceData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal(("stored key", LicenseState.ACTIVATE), (LicenceInfo.GetLicenceKey(), LicenceInfo.GetLicenceState()));
        Assert.Equal(("A", "S", "N"), (PlayerPrefs.GetString("ActivationCode"), PlayerPrefs.GetString("SchemeId"), PlayerPrefs.GetString("NextCheck")));

        // Clearing leaves an empty key and state 0.
        LicenceInfo.ClearLicenceInfo();
        Assert.Equal((string.Empty, 0), (PlayerPrefs.GetString("LicenceKey"), PlayerPrefs.GetInt("LicenceState")));
    }

    [Fact]
    public void JsonApiMapsCodeNamesSecondKeysAndNumbers()
    {
        var response = Parse("{\"code\":\"License_Not_Found\",\"message\":\"m\",\"expires\":\"2030-01-01\",\"next_check\":86400}");
        Assert.Equal((LicenseResponseStatus.LICENSE_NOT_FOUND, "m", "2030-01-01", 86400),
            (response.Code, response.Message, response.LicenseExpires, response.NextCheck));

        Assert.Equal(LicenseResponseStatus.UNKNOWN_FORMAT, Parse("{\"message\":\"no code\"}").Code);
        Assert.Throws<FormatException>(() => Parse("{\"code\":\"granted\"}"));
    }

    /// <summary>
    /// MiniJSON turns the text into a dictionary, and JsonApi fills a LicenseResponse built for the
    /// key "key" from its attributes.
    /// </summary>
    private static LicenseResponse Parse(string json)
    {
        var response = new LicenseResponse("key");
        Torsatra.JsonApi.JsonApi.ParseAttributes((IDictionary<string, object>)Json.Deserialize(json), response, typeof(LicenseResponse));
        return response;
    }
}
