// Stand-in for UnityEngine.UI: the components' values and events, without rendering or layout.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string m_Text = string.Empty;

        /// <summary>Like the engine's, a null text is kept as empty.</summary>
        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click reaches onClick only while the button is active, enabled and interactable.</summary>
        internal void OnPointerClick()
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        /// <summary>
        /// Changing minValue or maxValue here leaves value as it is; in Unity either setter clamps
        /// value again, which can call onValueChanged.
        /// </summary>
        public float minValue;
        public float maxValue = 1;
        [SerializeField]
        float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Clamped to minValue..maxValue; a change calls onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == m_Value)
                    return;
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class InputField : Selectable
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition;

        /// <summary>
        /// This stub stores and returns the value as set; Unity's derives it from the content's and
        /// the viewport's bounds.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition.y = value; }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public class CanvasGroup : Behaviour
    {
    }
}
