// Stand-in for the Unity engine: Resources.Load of prefabs (one JSON file per prefab under Resources/ beside the
// program) and SceneManager (LoadScene destroys the scene's objects and raises sceneLoaded, where the host builds it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Resources
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            if (!loaded.TryGetValue(path, out var asset))
            {
                loaded[path] = asset = Build(JsonDocument.Parse(File.ReadAllText(file)).RootElement);
            }
            return asset as T ?? asset.GetComponent<T>();
        }

        private static GameObject Build(JsonElement description)
        {
            EngineLoop.BuildingAsset = true;
            try
            {
                var root = Create(description, null);
                Wire(description, root, root);
                return root;
            }
            finally
            {
                EngineLoop.BuildingAsset = false;
            }
        }

        private static GameObject Create(JsonElement description, Transform parent)
        {
            var go = new GameObject(description.GetProperty("name").GetString());
            go.transform.SetParent(parent, false);
            if (description.TryGetProperty("tag", out var tag))
            {
                go.tag = tag.GetString();
            }
            foreach (var component in Each(description, "components"))
            {
                go.AddComponent(FindType(component.GetProperty("type").GetString()));
            }
            foreach (var child in Each(description, "children"))
            {
                Create(child, go.transform);
            }
            go.SetActive(!description.TryGetProperty("active", out var active) || active.GetBoolean());
            return go;
        }

        private static void Wire(JsonElement description, GameObject go, GameObject root)
        {
            foreach (var entry in Each(description, "components"))
            {
                var component = go.GetComponent(FindType(entry.GetProperty("type").GetString()));
                if (entry.TryGetProperty("fields", out var fields))
                {
                    foreach (var field in fields.EnumerateObject())
                    {
                        SetMember(component, field.Name, field.Value, root);
                    }
                }
                // Persistent calls are bound only for onClick and onValueChanged, each to the
                // first component on the target object that has a public method of that name; a
                // Unity prefab stores the exact target component and can wire any UnityEvent
                // field.
                foreach (var eventName in new[] { "onClick", "onValueChanged" })
                {
                    if (entry.TryGetProperty(eventName, out var call))
                    {
                        var target = root.transform.Find(call.GetProperty("target").GetString()).gameObject;
                        var method = call.GetProperty("method").GetString();
                        var receiver = target.components.First(c => c.GetType().GetMethod(method) != null);
                        ((UnityEventBase)component.GetType().GetProperty(eventName).GetValue(component)).AddPersistentListener(receiver, method);
                    }
                }
            }
            var children = Each(description, "children").ToList();
            for (var i = 0; i < children.Count; i++)
            {
                Wire(children[i], go.transform.GetChild(i).gameObject, root);
            }
        }

        private static void SetMember(Component component, string name, JsonElement value, GameObject root)
        {
            FieldInfo field = null;
            for (var type = component.GetType(); field == null && type != null; type = type.BaseType)
            {
                field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
            }
            var property = field == null ? component.GetType().GetProperty(name) : null;
            var memberType = field?.FieldType ?? property.PropertyType;
            object converted;
            // Object references resolve only to objects inside this prefab, found by path under
            // its root with Transform.Find; a Unity prefab can also reference outside assets.
            if (typeof(Object).IsAssignableFrom(memberType))
            {
                var found = root.transform.Find(value.GetString());
                converted = memberType == typeof(GameObject) ? found.gameObject : (object)found.gameObject.GetComponent(memberType);
            }
            else
            {
                converted = JsonSerializer.Deserialize(value.GetRawText(), memberType, new JsonSerializerOptions { IncludeFields = true });
            }
            if (field != null)
            {
                field.SetValue(component, converted);
            }
            else
            {
                property.SetValue(component, converted);
            }
        }

        private static IEnumerable<JsonElement> Each(JsonElement description, string name)
        {
            return description.TryGetProperty(name, out var list) ? list.EnumerateArray() : Enumerable.Empty<JsonElement>();
        }

        private static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                   ?? throw new TypeLoadException("Prefab component type not found: " + name);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// The load completes at the end of the current frame, as in Unity, where it completes in the next one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.RequestScene(sceneName);
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
