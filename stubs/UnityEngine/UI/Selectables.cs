// Stand-in for Unity's UnityEngine.UI.Selectable, Button and Slider (see README): clicks and values come from the host's part or a test.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public Animator animator => GetComponent<Animator>();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [NonSerialized] private ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick
        {
            get => m_OnClick ??= new ButtonClickedEvent();
            set => m_OnClick = value;
        }

        /// <summary>Stand-in only: a user's press, ignored unless the button is active, enabled and interactable.</summary>
        public void Press()
        {
            if (IsActive() && interactable)
            {
                onClick.Invoke();
            }
        }

        /// <summary>
        /// Any pointer button presses the button in this stub; Unity's Button ignores clicks that
        /// are not the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        /// <summary>
        /// Unlike Unity's Slider, this stub has no minValue or maxValue properties, so the range
        /// stays at its serialized values, 0 to 1 by default.
        /// </summary>
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [NonSerialized] private SliderEvent m_OnValueChanged;

        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged ??= new SliderEvent();
            set => m_OnValueChanged = value;
        }

        private void Set(float input, bool notify)
        {
            var clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                clamped = Mathf.Round(clamped);
            }
            if (clamped == m_Value)
            {
                return;
            }
            m_Value = clamped;
            if (notify)
            {
                onValueChanged.Invoke(clamped);
            }
        }
    }
}
