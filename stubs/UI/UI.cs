// Stand-in for Unity's UI: events (UnityEvent), pointer handlers, the UGUI widgets (Button,
// Slider, Text, Image, InputField, ScrollRect, layout groups, CanvasScaler, Graphic) and TextMeshPro
// texts. Widgets hold their state; the host presses and types through their public members.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        // A copy whose listeners on components of a cloned hierarchy point at the clones.
        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = listeners.Select(l =>
            {
                object target;
                return l.Target != null && map.TryGetValue(l.Target, out target) ? Delegate.CreateDelegate(l.GetType(), target, l.Method) : l;
            }).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        /// <summary>
        /// Only listeners added in code run here; Unity's UnityEvent.Invoke also calls listeners
        /// set up persistently in the Inspector.
        /// </summary>
        public void Invoke() { foreach (UnityAction l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public class PointerEventData { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// Both dirty marks do nothing here, so OnPopulateMesh is never invoked; in Unity they
        /// schedule a canvas rebuild that calls it.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        Image targetImage;
        public Image image { get { return targetImage ?? GetComponent<Image>(); } set { targetImage = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == current) return;
                current = clamped;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
    }

    /// <summary>
    /// Layout groups and ContentSizeFitter arrange nothing here; in Unity they size and place their
    /// children.
    /// </summary>
    public class LayoutGroup : MonoBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }

    public class ContentSizeFitter : MonoBehaviour { }

    public class CanvasScaler : MonoBehaviour
    {
        /// <summary>
        /// Unity's CanvasScaler defaults to 800 by 600, while this stub starts at 750 by 1334.
        /// </summary>
        public Vector2 referenceResolution = new Vector2(750, 1334);
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
        public float fontSize = 36;
        public float fontSizeMax = 72;
        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
