// Stand-in for the Unity engine: Object, the base of everything the engine owns, with its null rules,
// Instantiate, Destroy and the scene-wide finds.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceId;
        private readonly int instanceId = ++lastInstanceId;
        internal bool isDestroyed;

        public string name { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.isDestroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Marks the root of the target's hierarchy to be kept; Unity accepts only root objects
            // here and warns for a child.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineLoop.SceneObjects.Where(g => g.activeInHierarchy))
            {
                if (go is T found)
                {
                    return found;
                }
                var component = go.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }
    }
}
