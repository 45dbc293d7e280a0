// Stand-in for Unity's UI, event system and UnityEvent: state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public class UnityEvent {
        readonly List<Action> calls = new List<Action>();
        public void AddListener(Action call) { calls.Add(call); }
        public void Invoke() { foreach (var c in calls.ToList()) c(); }
    }

    public class UnityEvent<T> {
        readonly List<Action<T>> calls = new List<Action<T>>();
        public void AddListener(Action<T> call) { calls.Add(call); }
        public void Invoke(T value) { foreach (var c in calls.ToList()) c(value); }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public float alpha { get; private set; } = 1;
        /// <summary>
        /// Sets alpha at once and ignores duration and ignoreTimeScale, while Unity fades the
        /// graphic over the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { this.alpha = alpha; }
    }

    public class Image : Behaviour { public Sprite sprite; }
    public class Outline : Behaviour { }
    public class Button : Behaviour { public UnityEvent onClick { get; } = new UnityEvent(); }

    public class InputField : Behaviour {
        string value = "";
        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        public string text {
            get => value;
            set {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData { public Vector2 position; public GameObject pointerEnter; public Camera pressEventCamera; }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
