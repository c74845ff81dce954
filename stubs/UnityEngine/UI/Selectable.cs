// Stand-in for the Unity engine: UnityEngine.UI.Selectable, Button, Slider and ColorBlock.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The colours a selectable shows in each state.</summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color disabledColor { get; set; }

        public float colorMultiplier { get; set; }

        public float fadeDuration { get; set; }
    }

    /// <summary>Base of the interactive UI controls.</summary>
    public class Selectable : UIBehaviour
    {
        /// <summary>How a selectable shows its state.</summary>
        public enum Transition
        {
            ColorTint = 1
        }

        private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public ColorBlock colors { get; set; }

        public Graphic targetGraphic { get; set; }

        public Transition transition { get; set; } = Transition.ColorTint;

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }
    }

    /// <summary>A button that raises onClick when pressed.</summary>
    public class Button : Selectable
    {
        /// <summary>The event a button raises.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A press on an inactive or non-interactable button does nothing.
        internal bool Press()
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return false;
            }
            m_OnClick.Invoke();
            return true;
        }
    }

    /// <summary>A value between a minimum and a maximum; a change raises onValueChanged.</summary>
    public class Slider : Selectable
    {
        /// <summary>The event a slider raises with its new value.</summary>
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue = 0f;
        private float m_MaxValue = 1f;
        private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value);
                }
            }
        }

        public virtual float value { get { return m_Value; } set { Set(value); } }

        private void Set(float input)
        {
            float newValue = Math.Max(m_MinValue, Math.Min(m_MaxValue, input));
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
