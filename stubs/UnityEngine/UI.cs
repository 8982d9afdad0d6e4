// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: UI components are data holders that keep what is set on them
// (nothing is drawn); Button.onClick can be invoked by the host as a tap would.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        private float _value;
        /// <summary>
        /// Setting minValue, maxValue or wholeNumbers here leaves the stored value untouched,
        /// unlike Unity, which clamps and, for whole numbers, rounds the current value again when
        /// these change.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }
    public class EventSystem : MonoBehaviour
    {
    }
}
