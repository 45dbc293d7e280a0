// Stand-in for DOTween: tweens a transform's scale or rotation from where it is when the tween starts to its
// end value, advanced by the engine stand-in's frames; a sequence plays its tweens at their positions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    /// <summary>
    /// Only two of DOTween's ease types exist here.
    /// </summary>
    public enum Ease { InQuad, OutQuad }

    public class Tween {
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal virtual bool Alive => true;
        internal virtual void Goto(float time) { }
    }

    public class Tweener : Tween {
        readonly Transform target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3 to;
        Vector3 from;
        bool started;

        internal Tweener(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration) {
            this.target = target;
            this.get = get;
            this.set = set;
            this.to = to;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        internal override bool Alive => target != null;

        internal override void Goto(float time) {
            if (!started) {
                from = get();
                started = true;
            }
            float p = Math.Min(time / duration, 1);
            set(from + (to - from) * (ease == Ease.InQuad ? p * p : p * (2 - p)));
        }
    }

    public class Sequence : Tween {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        public Sequence Insert(float atPosition, Tween t) {
            DOTween.tweens.Remove(t);
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }
        public Sequence Append(Tween t) { return Insert(duration, t); }

        internal override bool Alive => items.TrueForAll(i => i.tween.Alive);
        internal override void Goto(float time) {
            foreach (var (at, tween) in items) {
                if (time >= at) tween.Goto(time - at);
            }
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() {
            var s = new Sequence();
            tweens.Add(s);
            return s;
        }

        internal static void Step(float deltaTime) {
            foreach (var t in tweens.ToArray()) {
                t.elapsed += deltaTime;
                if (t.Alive) t.Goto(t.elapsed);
                if (!t.Alive || t.elapsed >= t.duration) tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) {
            // Unlike DOTween's default fast rotate mode, which takes the shortest way round, this
            // moves each Euler angle in a straight line from its [0, 360) value, so going from 350
            // to 10 sweeps back through 180.
            return new Tweener(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease;
            return t;
        }
    }
}
