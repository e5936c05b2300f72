using Torsatra.License;
using Torsatra.License.LicenseWindow;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.SceneBuilder;

namespace Example
{
    /// <summary>
    /// The start scene and the gallery scene's licence gate, built as their scene files would hold them:
    /// each under an inactive root that is activated last, so every field is set before Awake.
    /// </summary>
    public static class Scenes
    {
        public static Initialize BuildStart()
        {
            var root = Create("Start", null, false);
            var upgradeManager = root.AddComponent<UpgradeManager>();
            var initialize = Add<Initialize>(root, "upgrademanager", upgradeManager);
            root.AddComponent<Initializer>();
            root.SetActive(true);
            return initialize;
        }

        public static LicenseController BuildGallery()
        {
            var eventSystem = Create("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            var canvas = Create("MainCanvas", null, false);
            canvas.tag = "MainCanvas";
            canvas.AddComponent<Canvas>();
            var modal = Create("Modal", canvas.transform).AddComponent<Image>();
            modal.enabled = false;

            var agreement = Create("AgreementWindow", canvas.transform, false).AddComponent<AgreementWnd>();
            Text("Title", agreement.transform, "License Agreement");
            Text("Message", agreement.transform, "Read the license agreement and accept it to continue.");
            var agree = Toggle("Agree", agreement.transform, false, isOn => agreement.OnToggle());
            var next = Button("Next", agreement.transform, "Next", agreement.OnNextClick);
            next.interactable = false;
            Button("Cancel", agreement.transform, "Cancel", agreement.OnCancelClick);
            Set(agreement, "agreeToggle", agree);
            Set(agreement, "nextBtn", next);

            var keyWindow = Create("KeyWindow", canvas.transform, false).AddComponent<InputKeyWnd>();
            Text("Title", keyWindow.transform, "Enter your license key");
            var key = Create("Key", keyWindow.transform).AddComponent<InputField>();
            Button("Activate", keyWindow.transform, "Activate", keyWindow.OnNextClick);
            Button("Cancel", keyWindow.transform, "Cancel", keyWindow.OnCancelClick);
            Set(keyWindow, "keyText", key);

            var checking = Create("CheckingPanel", canvas.transform, false);
            Text("Message", checking.transform, "Checking your license...");

            var license = Create("License", canvas.transform);
            var controller = Add<LicenseController>(license,
                "agreementWindow", agreement,
                "inputKeyWindow", keyWindow,
                "modalImage", modal,
                "licenseManager", license.AddComponent<LicenseManager>(),
                "checkingLicensePanel", checking);
            canvas.SetActive(true);
            return controller;
        }
    }
}
