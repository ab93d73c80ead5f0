// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Navigation, Button, Toggle, Slider, Scrollbar, ScrollRect, Dropdown, InputField): not Unity's code; only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    // Navigation follows the explicit links only; other modes find no neighbour.
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public bool interactable { get; set; } = true;
        Image m_Image;

        // Unity's inspector points it at the Image beside the Selectable; the stand-in does the same on first use.
        public Image image { get => m_Image != null ? m_Image : (m_Image = GetComponent<Image>()); set => m_Image = value; }

        public virtual bool IsInteractable() => interactable;

        Selectable Explicit(Selectable target) => navigation.mode == Navigation.Mode.Explicit ? target : null;
        public virtual Selectable FindSelectableOnUp() => Explicit(navigation.selectOnUp);
        public virtual Selectable FindSelectableOnDown() => Explicit(navigation.selectOnDown);
        public virtual Selectable FindSelectableOnLeft() => Explicit(navigation.selectOnLeft);
        public virtual Selectable FindSelectableOnRight() => Explicit(navigation.selectOnRight);

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null && !es.alreadySelecting)
            {
                es.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Down => FindSelectableOnDown(),
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Right => FindSelectableOnRight(),
                _ => null
            };
            if (next != null && next.IsActive())
            {
                eventData.selectedObject = next.gameObject;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            var es = EventSystem.current;
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && navigation.mode != Navigation.Mode.None && es != null)
            {
                es.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// Empty here, while Unity's Selectable uses these pointer and selection callbacks to track
        /// pressed, highlighted and selected states and run its colour or sprite transition.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press()
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return;
            }
            // Only the flag changes, while Unity's Toggle also shows or hides its checkmark
            // graphic and keeps toggle groups exclusive.
            m_IsOn = value;
            if (notify)
            {
                onValueChanged.Invoke(value);
            }
        }

        void Flip()
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Flip();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData) => Flip();
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_Min, m_Max = 1f, m_Value;
        bool m_Whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value, true); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_Whole; set { m_Whole = value; Set(m_Value, true); } }
        public virtual float value { get => m_Value; set => Set(value, true); }

        public float normalizedValue
        {
            get => Mathf.Approximately(m_Min, m_Max) ? 0f : Mathf.InverseLerp(m_Min, m_Max, m_Value);
            set => this.value = Mathf.Lerp(m_Min, m_Max, value);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Math.Min(m_Min, m_Max), Math.Max(m_Min, m_Max));
            if (m_Whole)
            {
                v = Mathf.Round(v);
            }
            if (m_Value == v)
            {
                return;
            }
            // Only the number is stored, while Unity's Slider also moves its fill and handle rects
            // to the new value.
            m_Value = v;
            if (sendCallback)
            {
                onValueChanged.Invoke(v);
            }
        }

        // Left/right steps the value (one unit, or a tenth of the range); up/down navigates.
        public override void OnMove(AxisEventData eventData)
        {
            // Unity steps only along the slider's own direction and only when no selectable lies
            // that way; this stub steps on every left or right move, even when an explicit left or
            // right link is set.
            if (!IsActive() || !IsInteractable() || (eventData.moveDir != MoveDirection.Left && eventData.moveDir != MoveDirection.Right))
            {
                base.OnMove(eventData);
                return;
            }
            float step = m_Whole ? 1f : (m_Max - m_Min) * 0.1f;
            value = m_Value + (eventData.moveDir == MoveDirection.Right ? step : -step);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float m_Value, m_Size = 0.2f;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value != v)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    // Normalized positions are kept as state; when the content is larger than the view, the content is moved to match
    // (content anchored at the view's top left: 1 = top, 0 = bottom; 0 = left, 1 = right).
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 m_Normalized = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        /// <summary>
        /// Stored only: nothing here moves content by velocity, so inertia and elastic spring-back
        /// never happen, unlike Unity's ScrollRect, which applies them each frame.
        /// </summary>
        public Vector2 velocity { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get => m_Normalized;
            set => SetNormalized(value);
        }

        public float horizontalNormalizedPosition { get => m_Normalized.x; set => SetNormalized(new Vector2(value, m_Normalized.y)); }
        public float verticalNormalizedPosition { get => m_Normalized.y; set => SetNormalized(new Vector2(m_Normalized.x, value)); }

        public void StopMovement() => velocity = new Vector2(0f, 0f);

        void SetNormalized(Vector2 v)
        {
            if (movementType == MovementType.Clamped)
            {
                v = new Vector2(Mathf.Clamp01(v.x), Mathf.Clamp01(v.y));
            }
            if (v.x == m_Normalized.x && v.y == m_Normalized.y)
            {
                return;
            }
            m_Normalized = v;
            var view = viewport != null ? viewport : GetComponent<RectTransform>();
            if (content != null && view != null)
            {
                float hiddenW = content.rect.width - view.rect.width, hiddenH = content.rect.height - view.rect.height;
                var p = content.anchoredPosition;
                content.anchoredPosition = new Vector2(hiddenW > 0 ? -v.x * hiddenW : p.x, hiddenH > 0 ? (1f - v.y) * hiddenH : p.y);
            }
            // This link runs one way only: changing a scrollbar never scrolls this rect, whereas
            // Unity's ScrollRect listens to its scrollbars' value events.
            if (horizontalScrollbar != null)
            {
                horizontalScrollbar.value = v.x;
            }
            if (verticalScrollbar != null)
            {
                verticalScrollbar.value = v.y;
            }
            onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData() { }
            public OptionData(string text) => this.text = text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        int m_Value;

        public Text captionText { get; set; }
        /// <summary>
        /// Stored only: this stub never opens an item list, whereas Unity's Dropdown builds one
        /// from its template when clicked.
        /// </summary>
        public Text itemText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool notify)
        {
            int v = options.Count == 0 ? 0 : Math.Clamp(input, 0, options.Count - 1);
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            RefreshShownValue();
            if (notify)
            {
                onValueChanged.Invoke(v);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value < options.Count ? options[m_Value].text : "";
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var t in texts)
            {
                options.Add(new OptionData(t));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";

        /// <summary>
        /// Stored only: there is no typing, character limit or validation and no change event,
        /// unlike Unity's InputField, which raises its value-changed event when text is set.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
