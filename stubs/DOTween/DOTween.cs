// Stand-in for DOTween: the shortcut extensions the scripts call create tweens that the player
// loop advances each frame from the start to the end value, with ease, loops and delay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only three eases exist here, while DOTween's Ease enum has many more in a different order,
    /// so the numeric values don't match.
    /// </summary>
    public enum Ease { Linear, OutBounce, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }

    public class Tween
    {
        internal object target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 end, from, to, axes;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        /// <summary>
        /// A tween that never calls SetEase runs linearly in this stub, unlike DOTween, whose
        /// default ease is OutQuad.
        /// </summary>
        internal Ease ease;
        internal bool started, paused, killed;

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            if (paused) return;
            if (delay > 0) { delay -= dt; return; }
            if (!started)
            {
                started = true;
                from = getter();
                to = Vector3.Scale(end, axes) + from - Vector3.Scale(from, axes);
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            Apply(from + (to - from) * Eased(t));
            if (t < 1) return;
            loopsDone++;
            if (loops >= 0 && loopsDone >= loops) { killed = true; return; }
            elapsed = 0;
            if (loopType == LoopType.Yoyo) (from, to) = (to, from);
            else if (loopType == LoopType.Incremental) (from, to) = (to, to + (to - from));
        }

        void Apply(Vector3 value)
        {
            var current = getter();
            setter(Vector3.Scale(value, axes) + current - Vector3.Scale(current, axes));
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    return t < 0.5f ? 2 * t * t * ((s + 1) * 2 * t - s)
                        : 1 + 2 * (t - 1) * (t - 1) * ((s + 1) * 2 * (t - 1) + s);
                default: return t;
            }
        }
    }

    internal static class Tweens
    {
        static readonly List<Tween> running = new List<Tween>();

        internal static Tween Add(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, Vector3 axes)
        {
            var tween = new Tween { target = target, getter = getter, setter = setter, end = end, duration = duration, axes = axes };
            running.Add(tween);
            return tween;
        }

        internal static void Step(float dt)
        {
            foreach (var tween in running.ToList()) if (!tween.killed) tween.Step(dt);
            running.RemoveAll(t => t.killed);
        }

        internal static void Kill(object target)
        {
            foreach (var tween in running.Where(t => t.target == target)) tween.killed = true;
        }

        internal static void KillAll() => running.Clear();
    }

    public static class ShortcutExtensions
    {
        static readonly Vector3 X = new Vector3(1, 0, 0), Y = new Vector3(0, 1, 0);

        public static Tween DOScale(this Transform t, Vector3 end, float duration) => Tweens.Add(t, () => t.localScale, v => t.localScale = v, end, duration, Vector3.one);
        public static Tween DOScaleX(this Transform t, float end, float duration) => Tweens.Add(t, () => t.localScale, v => t.localScale = v, end * X, duration, X);
        public static Tween DOMove(this Transform t, Vector3 end, float duration) => Tweens.Add(t, () => t.position, v => t.position = v, end, duration, Vector3.one);
        public static Tween DOMoveY(this Transform t, float end, float duration) => Tweens.Add(t, () => t.position, v => t.position = v, end * Y, duration, Y);
        public static Tween DOLocalMove(this Transform t, Vector3 end, float duration) => Tweens.Add(t, () => t.localPosition, v => t.localPosition = v, end, duration, Vector3.one);
        public static Tween DOLocalMoveX(this Transform t, float end, float duration) => Tweens.Add(t, () => t.localPosition, v => t.localPosition = v, end * X, duration, X);
        public static Tween DOLocalMoveY(this Transform t, float end, float duration) => Tweens.Add(t, () => t.localPosition, v => t.localPosition = v, end * Y, duration, Y);
        public static Tween DORotate(this Transform t, Vector3 end, float duration) => Tweens.Add(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration, Vector3.one);
        public static Tween DOLocalRotate(this Transform t, Vector3 end, float duration) => Tweens.Add(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration, Vector3.one);

        /// <summary>Tweens the alpha of the image's colour.</summary>
        public static Tween DOFade(this Image image, float end, float duration) =>
            Tweens.Add(image, () => new Vector3(image.color.a, 0, 0), v => image.color = new Color(image.color.r, image.color.g, image.color.b, v.x), end * X, duration, X);

        /// <summary>Stops the tweens whose target is this component.</summary>
        public static void DOKill(this Component target) => Tweens.Kill(target);
    }

    /// <summary>One tween authored on the object (the scene sets it): a local move or rotation.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// Only local move and local rotation exist here, unlike DOTween's DOTweenAnimation, which
        /// also offers types such as scale, fade and colour.
        /// </summary>
        public enum AnimationType { LocalMove, LocalRotate }
        public AnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay;
        Tween tween;

        void Start()
        {
            if (autoPlay) DOPlay();
        }

        /// <summary>Starts the tween, or resumes it when paused.</summary>
        public void DOPlay()
        {
            if (tween == null || tween.killed)
                tween = (animationType == AnimationType.LocalMove ? transform.DOLocalMove(endValueV3, duration) : transform.DOLocalRotate(endValueV3, duration)).SetLoops(loops, loopType);
            tween.paused = false;
        }

        public void DOPause()
        {
            if (tween != null) tween.paused = true;
        }
    }
}
