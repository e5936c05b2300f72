using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The start: builds each scene when it loads, runs frames in real time and turns typed lines into UI input:
    /// "click NAME" (a button or toggle, by object name or label), "type NAME TEXT" (an input field).
    /// The screen is printed whenever it has changed and the program waits for input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Start")
                {
                    Scenes.BuildStart();
                }
                else if (scene.name == Constants.PROJECT_GALERY)
                {
                    Scenes.BuildGallery();
                }
            };
            SceneManager.LoadScene("Start");

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            var lastFrame = 0.0;
            var printed = string.Empty;
            var idleFrames = 0;
            while (!Application.HasQuit)
            {
                var frameTime = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, lastFrame + frameTime - clock.Elapsed.TotalSeconds)));
                var now = clock.Elapsed.TotalSeconds;
                EngineLoop.Step((float)(now - lastFrame));
                lastFrame = now;
                idleFrames = EngineLoop.Idle ? idleFrames + 1 : 0;
                if (idleFrames < 2)
                {
                    continue;
                }
                var screen = Render();
                if (screen != printed)
                {
                    Console.Write(screen);
                    printed = screen;
                }
                if (lines.TryTake(out var input))
                {
                    Console.WriteLine("> " + input);
                    Apply(input.Trim());
                    idleFrames = 0;
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
            }
            Console.WriteLine(Application.HasQuit ? "Application quit." : "End of input.");
        }

        private static void Apply(string input)
        {
            var words = input.Split(' ', 3);
            var name = words[0] == "type" ? words.ElementAtOrDefault(1) : input.Substring(words[0].Length).Trim();
            var target = string.IsNullOrEmpty(name) ? null : Find(name);
            if (words[0] == "click" && target?.GetComponent<IPointerClickHandler>() is IPointerClickHandler clickable)
            {
                clickable.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            }
            else if (words[0] == "type" && target?.GetComponent<InputField>() is InputField field)
            {
                field.text = words.Length > 2 ? words[2] : string.Empty;
            }
            else
            {
                Console.WriteLine("Nothing to do. Type \"click NAME\" for a button or toggle, \"type NAME TEXT\" for a field.");
            }
        }

        /// <summary>
        /// The last shown object with that name, or the last button whose label reads so: popups are the last children.
        /// </summary>
        private static GameObject Find(string name)
        {
            var shown = GameObject.FindGameObjectsWithTag("MainCanvas").SelectMany(c => Descendants(c.transform)).ToList();
            return shown.LastOrDefault(t => t.gameObject.name == name)?.gameObject
                   ?? shown.LastOrDefault(t => t.GetComponent<Button>() != null && t.GetComponentInChildren<Text>()?.text == name)?.gameObject;
        }

        private static System.Collections.Generic.IEnumerable<Transform> Descendants(Transform parent)
        {
            foreach (Transform child in parent)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static string Render()
        {
            var screen = new StringBuilder();
            foreach (var canvas in GameObject.FindGameObjectsWithTag("MainCanvas"))
            {
                foreach (Transform window in canvas.transform)
                {
                    if (!window.gameObject.activeSelf)
                    {
                        continue;
                    }
                    var body = new StringBuilder();
                    foreach (var item in Descendants(window).Prepend(window))
                    {
                        Describe(item, body);
                    }
                    if (body.Length > 0)
                    {
                        screen.Append('[').Append(window.gameObject.name).AppendLine("]").Append(body);
                    }
                }
            }
            return screen.Length == 0 ? "(nothing on screen)\n" : screen.ToString();
        }

        private static void Describe(Transform item, StringBuilder body)
        {
            var go = item.gameObject;
            if (go.GetComponent<Button>() is Button button)
            {
                body.AppendLine("  (button) " + go.name + ": " + button.GetComponentInChildren<Text>()?.text + (button.interactable ? string.Empty : " [disabled]"));
            }
            else if (go.GetComponent<Toggle>() is Toggle toggle)
            {
                body.AppendLine("  (toggle) " + go.name + ": " + (toggle.isOn ? "on" : "off"));
            }
            else if (go.GetComponent<InputField>() is InputField field)
            {
                body.AppendLine("  (field) " + go.name + ": \"" + field.text + "\"");
            }
            else if (go.GetComponent<Text>() is Text text && item.parent.GetComponent<Button>() == null)
            {
                body.AppendLine("  " + text.text);
            }
            else if (go.GetComponent<Image>() is Image image && image.enabled && item.childCount == 0)
            {
                body.AppendLine("  (modal backdrop: the program behind it is locked)");
            }
        }
    }
}
