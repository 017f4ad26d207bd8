// Stand-in for Unity's engine API: UI components and events; they keep their values, and Engine.Click and Engine.Type work them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => listeners.ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class Image : Graphic { }

    public sealed class GraphicRaycaster : Component { }

    public sealed class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
    }

    public sealed class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public sealed class InputField : Selectable
    {
        string value = "";
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }

        public string text
        {
            get => value;
            set
            {
                this.value = value;
                if (textComponent != null) textComponent.text = value;
            }
        }
    }

    public sealed class Slider : Selectable
    {
        float current;
        /// <summary>
        /// Changing minValue or maxValue here leaves value as it was and never moves fillRect or
        /// handleRect, while Unity's Slider clamps the value again and updates both.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == current) return;
                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}
