// Stand-in for the Unity engine: the UI components (UnityEngine.UI). Nothing is drawn: they hold their values,
// and Button and Toggle answer a pointer click as Unity's do.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public Material material
        {
            // Without a set material this makes and keeps a new Material, where Unity returns the
            // shared default UI material.
            get => m_Material ? m_Material : m_Material = new Material();
            set => m_Material = value;
        }

        public bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        protected bool Clickable => isActiveAndEnabled && m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>
        /// Reacts to any pointer button, since eventData is ignored here and in Toggle; Unity's
        /// Button and Toggle respond only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable)
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn = true;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable)
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float value
        {
            get => m_Value;
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped)
                {
                    return;
                }
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public bool isFocused { get; private set; }

        /// <summary>
        /// Focus is set at once and never cleared here; Unity's field becomes focused on its next
        /// update and loses focus when deselected.
        /// </summary>
        public void ActivateInputField()
        {
            isFocused = true;
        }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        [SerializeField] private float m_AspectRatio = 1;

        public float aspectRatio
        {
            get => m_AspectRatio;
            set => m_AspectRatio = value;
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        [SerializeField] private RectOffset m_Padding = new RectOffset();
        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Spacing;
        [SerializeField] private Constraint m_Constraint;
        [SerializeField] private int m_ConstraintCount = 2;

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public Constraint constraint
        {
            get => m_Constraint;
            set => m_Constraint = value;
        }

        public int constraintCount
        {
            get => m_ConstraintCount;
            set => m_ConstraintCount = value;
        }
    }
}
