// Stand-in for the Unity engine: GameObject, its components, activation, tags and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool keepOnLoad;
        private bool activeSelfValue = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            isAsset = EngineLoop.BuildingAsset;
            AttachTransform(new Transform());
            EngineLoop.Register(this);
        }

        public string tag { get; set; }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => !isAsset && !isDestroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            activeSelfValue = value;
            EngineLoop.ActiveChanged(this, wasActive);
        }

        private void AttachTransform(Transform newTransform)
        {
            var old = transform;
            newTransform.gameObject = this;
            transform = newTransform;
            if (old != null)
            {
                newTransform.CopyFrom(old);
                components[components.IndexOf(old)] = newTransform;
                old.isDestroyed = true;
            }
            else
            {
                components.Add(newTransform);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            return AddRaw(type);
        }

        internal Component AddRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform newTransform)
            {
                AttachTransform(newTransform);
                return newTransform;
            }
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineLoop.Register(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));
        }

        public T GetComponentInChildren<T>()
        {
            // A child's own component is returned even when that child is inactive; Unity's
            // default search passes over inactive GameObjects.
            var found = GetComponent<T>();
            if (found != null || !activeInHierarchy && !isAsset)
            {
                return found;
            }
            foreach (Transform child in transform)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        /// <summary>
        /// A tag that is not defined in the project gives an empty array here, and null from
        /// FindGameObjectWithTag, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.SceneObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private bool Broadcast(string methodName, object parameter)
        {
            var received = Deliver(methodName, parameter);
            foreach (Transform child in transform)
            {
                received |= child.gameObject.Broadcast(methodName, parameter);
            }
            return received;
        }

        private bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            var received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                var method = EngineLoop.FindMethod(behaviour.GetType(), methodName, value);
                if (method != null)
                {
                    received = true;
                    EngineLoop.Call(behaviour, method, value);
                }
            }
            return received;
        }
    }
}
