// Stand-in for the Unity engine: Component, Behaviour, Transform, RectTransform, RectTransformUtility and Canvas.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject
        {
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner.transform;

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public new string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            owner.BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.BroadcastMessage(methodName, parameter, options);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    EngineLoop.EnabledChanged(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 lossyScale => parentValue == null ? m_LocalScale : Multiply(parentValue.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => parentValue == null ? m_LocalPosition : parentValue.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value, true);
        }

        public Transform root => parentValue == null ? this : parentValue.root;

        public int childCount => children.Count;

        /// <summary>
        /// Rotation is ignored here: only the parent's position and scale apply. Unity's
        /// TransformPoint also applies rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Multiply(lossyScale, point);
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var scale = lossyScale;
            var offset = point - position;
            return new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var wasActive = gameObject.activeInHierarchy;
            var world = position;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            EngineLoop.ActiveChanged(gameObject, wasActive);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsLastSibling()
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Add(this);
            }
        }

        /// <summary>
        /// Finds a descendant by a path of child names such as "Panel/Ok".
        /// </summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var part in path.Split('/').Where(p => p.Length > 0))
            {
                found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalScale = other.m_LocalScale;
            parentValue = other.parentValue;
            children.AddRange(other.children);
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(other)] = this;
            }
            foreach (var child in children)
            {
                child.parentValue = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                if (m_SizeDelta == value)
                {
                    return;
                }
                m_SizeDelta = value;
                gameObject.SendMessage("OnRectTransformDimensionsChange", SendMessageOptions.DontRequireReceiver);
            }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        /// <summary>
        /// The size is always sizeDelta and only the pivot sets the offset. In Unity, sizeDelta
        /// equals the size only when the anchors meet, since the anchors and parent size also
        /// count.
        /// </summary>
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Always returns true in this stub; Unity returns false when the screen ray does not hit
        /// the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = rect.InverseTransformPoint(new Vector3(world.x, world.y, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            return rect.rect.Contains(local);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
