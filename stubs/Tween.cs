// Stand-in for the DG.Tweening tween library: tweens run on game time, updated every frame by a
// hidden behaviour in the scene. Values move linearly (eases are kept, not drawn); punches and
// shakes end where they began. Only the shortcuts that the game calls exist.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens live in DOTween.active, and the runner's Update advances each by the frame's
    /// deltaTime. A Tweener reads its start value when its delay ends and then sets a linearly
    /// blended value each frame. A Sequence takes its children out of the active list and advances
    /// them group by group itself.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InBack, OutBack, InOutBack }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal bool started, killed, from, relative;
        internal int loops = 1, loopsDone;
        internal Ease ease = DOTween.defaultEaseType;
        internal TweenCallback onStart, onComplete;
        internal object target;   // the object a shortcut tweens

        /// <summary>Moves the tween on by dt seconds; true once it has ended.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return true;
            elapsed += dt;
            if (elapsed < delay) return false;
            if (!started)
            {
                started = true;
                Begin();
                if (onStart != null) Engine.Call(() => onStart());
            }
            if (!Play(elapsed - delay)) return false;
            loopsDone++;
            if (loops < 0 || loopsDone < loops) { elapsed = delay; Restart(); return false; }
            killed = true;
            if (onComplete != null) Engine.Call(() => onComplete());
            return true;
        }

        internal abstract void Begin();
        /// <summary>Sets the value for this much time past the delay; true when at the end.</summary>
        internal abstract bool Play(float time);
        internal virtual void Restart() { }

        internal void Complete()
        {
            if (killed) return;
            if (!started) { started = true; Begin(); }
            Play(float.MaxValue);
            killed = true;
            if (onComplete != null) Engine.Call(() => onComplete());
        }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Tweener, Action<float>> setup;
        Action<float> apply;

        internal Tweener(float duration, Func<Tweener, Action<float>> setup)
        {
            this.duration = duration;
            this.setup = setup;
        }

        internal override void Begin() => apply = setup(this);

        internal override bool Play(float time)
        {
            float t = duration <= 0 ? 1 : Math.Min(1, time / duration);
            apply(t);
            return t >= 1;
        }
    }

    public class Sequence : Tween
    {
        readonly List<List<Tween>> groups = new List<List<Tween>>();
        int current;
        float last;

        public Sequence Append(Tween t) { Adopt(t); groups.Add(new List<Tween> { t }); return this; }
        public Sequence Join(Tween t)
        {
            Adopt(t);
            if (groups.Count == 0) groups.Add(new List<Tween>());
            groups[groups.Count - 1].Add(t);
            return this;
        }

        static void Adopt(Tween t) { if (t != null) DOTween.active.Remove(t); }

        internal override void Begin() { current = 0; last = 0; }

        internal override bool Play(float time)
        {
            float dt = time - last;
            last = time;
            while (current < groups.Count)
            {
                bool done = true;
                foreach (Tween t in groups[current].Where(t => t != null)) done &= t.killed || t.Advance(dt);
                if (!done) return false;
                current++;
                // Time left over when a group ends is not carried into the next group, so each
                // step starts a frame late; DOTween places sequence children by absolute time and
                // loses none.
                dt = 0;
            }
            return true;
        }

        internal override void Restart()
        {
            foreach (Tween t in groups.SelectMany(g => g).Where(t => t != null))
            {
                t.killed = false;
                t.elapsed = 0;
                t.loopsDone = 0;
            }
            current = 0;
            last = 0;
        }

        internal void KillChildren() { foreach (Tween t in groups.SelectMany(g => g).Where(t => t != null)) t.killed = true; }
    }

    /// <summary>The hidden behaviour that updates the tweens each frame.</summary>
    class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (Tween t in DOTween.active.ToList())
                if (t.Advance(Time.deltaTime)) DOTween.active.Remove(t);
        }
    }

    public static class DOTween
    {
        internal static List<Tween> active = new List<Tween>();
        static TweenRunner runner;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;

        /// <summary>
        /// Both are empty here; DOTween uses them to set up tween recycling, safe mode, logging and
        /// pool sizes.
        /// </summary>
        public static void Init(bool? recycleAllByDefault, bool? useSafeMode, object logBehaviour) { }
        public static void SetTweensCapacity(int tweeners, int sequences) { }

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null) runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            active.Add(t);
            return t;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static void KillAll()
        {
            foreach (Tween t in active) { t.killed = true; (t as Sequence)?.KillChildren(); }
            active.Clear();
        }

        internal static Tweener To<T>(Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) =>
            Add(new Tweener(duration, tw =>
            {
                T a = get(), b = tw.relative ? add(a, end) : end;
                if (tw.from) (a, b) = (b, a);
                return t => set(t >= 1 ? b : lerp(a, b, t));
            }));

        internal static Tweener To(Func<float> get, Action<float> set, float end, float duration) =>
            To(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener To(Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            To(get, set, end, duration, Vector3.Lerp, (a, b) => a + b);

        internal static Tweener To(Func<Color> get, Action<Color> set, Color end, float duration) =>
            To(get, set, end, duration, Color.Lerp, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        /// <summary>A punch or shake: offsets that die away, ending where it began.</summary>
        internal static Tweener Wobble(Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset, float duration) =>
            Add(new Tweener(duration, tw =>
            {
                Vector3 start = get();
                return t => set(t >= 1 ? start : start + offset(t) * (1 - t));
            }));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        /// <summary>
        /// Overshoot and period are dropped here; in DOTween they shape Back eases.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot, float period) where T : Tween => t.SetEase(ease);
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static Tweener From(this Tweener t, bool isRelative) { if (t != null) { t.from = true; t.relative = isRelative; } return t; }
        public static T Play<T>(this T t) where T : Tween => t;
        public static void Kill(this Tween t)
        {
            if (t == null) return;
            t.killed = true;
            (t as Sequence)?.KillChildren();
            DOTween.active.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Punch(Vector3 punch, float t, int vibrato) => punch * (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato));
        static Vector3 Shake(float strength) => new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength), 0);
        static Tweener On(this Tweener t, object target) { t.target = target; return t; }

        public static Tweener DOScale(this Transform tr, Vector3 end, float duration) => DOTween.To(() => tr.localScale, v => tr.localScale = v, end, duration).On(tr);
        public static Tweener DOScale(this Transform tr, float end, float duration) => tr.DOScale(new Vector3(end, end, end), duration);
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration) => DOTween.To(() => tr.position, v => tr.position = v, end, duration).On(tr);
        /// <summary>
        /// snapping is ignored here; in DOTween true rounds the value to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform tr, float end, float duration, bool snapping = false) =>
            DOTween.To(() => tr.position.x, v => tr.position = new Vector3(v, tr.position.y, tr.position.z), end, duration).On(tr);
        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float duration) => DOTween.To(() => tr.localPosition, v => tr.localPosition = v, end, duration).On(tr);
        public static Tweener DOLocalMoveZ(this Transform tr, float end, float duration) =>
            DOTween.To(() => tr.localPosition.z, v => tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, v), end, duration).On(tr);
        public static Tweener DORotate(this Transform tr, Vector3 end, float duration) =>
            DOTween.To(() => tr.rotation.eulerAngles, v => tr.rotation = Quaternion.Euler(v), end, duration).On(tr);
        /// <summary>
        /// elasticity is ignored here, and vibrato only sets how many sine half-waves the punch
        /// makes; in DOTween elasticity sets how far the motion swings back past the start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.Wobble(() => tr.localScale, v => tr.localScale = v, t => Punch(punch, t, vibrato), duration).On(tr);
        /// <summary>
        /// vibrato, randomness and fadeOut are ignored here: each frame draws a new random x,y
        /// offset that always fades out, while DOTween fades only when fadeOut is true.
        /// </summary>
        public static Tweener DOShakeScale(this Transform tr, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
            DOTween.Wobble(() => tr.localScale, v => tr.localScale = v, t => Shake(strength), duration).On(tr);
        public static Tweener DOShakePosition(this Camera cam, float duration, float strength, int vibrato, float randomness = 90, bool fadeOut = true) =>
            DOTween.Wobble(() => cam.transform.localPosition, v => cam.transform.localPosition = v, t => Shake(strength), duration).On(cam);

        public static Tweener DOAnchorPos(this RectTransform rt, Vector2 end, float duration) =>
            DOTween.To(() => (Vector3)rt.anchoredPosition, v => rt.anchoredPosition = v, end, duration).On(rt);
        public static Tweener DOAnchorPosX(this RectTransform rt, float end, float duration) =>
            DOTween.To(() => rt.anchoredPosition.x, v => rt.anchoredPosition = new Vector2(v, rt.anchoredPosition.y), end, duration).On(rt);
        public static Tweener DOAnchorPosY(this RectTransform rt, float end, float duration) =>
            DOTween.To(() => rt.anchoredPosition.y, v => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, v), end, duration).On(rt);

        /// <summary>Kills the running tweens that this component's shortcuts made, completing them first when asked.</summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            foreach (Tween t in DOTween.active.Where(t => t.target == target).ToList())
            {
                if (complete) t.Complete();
                t.Kill();
            }
        }

        public static Tweener DOColor(this SpriteRenderer sr, Color end, float duration) => DOTween.To(() => sr.color, c => sr.color = c, end, duration).On(sr);
        /// <summary>
        /// DOTween blends this with other blendable colour tweens on the same renderer; here it
        /// sets the colour outright like DOColor, so two running together overwrite each other.
        /// </summary>
        public static Tweener DOBlendableColor(this SpriteRenderer sr, Color end, float duration) => sr.DOColor(end, duration);
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            DOTween.To(() => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, duration).On(g);
        public static Tweener DOTime(this TrailRenderer tr, float end, float duration) => DOTween.To(() => tr.time, v => tr.time = v, end, duration).On(tr);
        public static Tweener DOSetFloat(this AudioMixer mixer, string name, float end, float duration) =>
            DOTween.To(() => mixer.GetFloat(name, out float v) ? v : 0, v => mixer.SetFloat(name, v), end, duration).On(mixer);
    }
}
