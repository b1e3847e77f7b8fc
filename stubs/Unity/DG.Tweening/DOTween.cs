// Stand-in for DOTween: tweens and sequences advanced each frame by Time.time, with eases, delays, loops, callbacks and kills.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    namespace Core
    {
        public delegate T DOGetter<out T>();
        public delegate void DOSetter<in T>(T pNewValue);
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool snapping;
        internal bool active = true;
        internal bool started;
        internal bool completed;
        internal Sequence owner;
        internal float elapsed;
        float lastTime = Time.time;
        int loopsDone;

        public TweenCallback onComplete, onKill, onUpdate;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        /// <summary>Applies the state at a position within one loop (0..duration), already eased.</summary>
        internal abstract void ApplyAt(float position);
        /// <summary>Reads the start values; called once when the tween starts.</summary>
        internal virtual void Begin() { }
        internal virtual void NextIncrementalLoop() { }
        internal virtual void ResetCallbacks() { }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal float Eased(float position)
        {
            if (duration <= 0f) return duration;
            return duration * Easing.Evaluate(ease, Mathf.Clamp01(position / duration));
        }

        /// <summary>Advances a free (not nested) tween by the time passed since its last update.</summary>
        internal void Update()
        {
            float now = Time.time;
            float dt = now - lastTime;
            lastTime = now;
            if (!active) return;
            if (target is UnityEngine.Object o && o == null) { Kill(false); return; }
            elapsed += dt;
            if (elapsed < delay) return;
            GotoElapsed(elapsed - delay);
        }

        /// <summary>Sets the tween to a time since its start (loops included), running the callbacks crossed.</summary>
        internal void GotoElapsed(float t)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            if (completed) return;
            if (loops >= 0 && t >= FullDuration)
            {
                while (loopsDone < loops - 1) StepLoop();
                bool back = loopType == LoopType.Yoyo && loops % 2 == 0;
                ApplyAt(back ? 0f : duration);
                if (!active) return;
                Call(onUpdate);
                completed = true;
                Call(onComplete);
                if (owner == null) Kill(false);
                return;
            }
            int loop = duration > 0f ? (int)(t / duration) : 0;
            while (loopsDone < loop) StepLoop();
            float position = t - loop * duration;
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            ApplyAt(backwards ? duration - position : position);
            Call(onUpdate);
        }

        void StepLoop()
        {
            loopsDone++;
            if (loopType == LoopType.Incremental) NextIncrementalLoop();
            else if (loopType == LoopType.Restart) ResetCallbacks();
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = false;
            DOTween.tweens.Remove(this);
            Call(onKill);
        }

        /// <summary>Sends the tween to its end (not an endless one), running OnComplete.</summary>
        internal void Complete()
        {
            if (!active || completed || loops < 0) return;
            GotoElapsed(FullDuration);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tween of one value from the value read at its start to an end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Core.DOGetter<T> getter;
        readonly Core.DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T> snap;
        T startValue, endValue;
        readonly T givenEnd;

        internal ValueTweener(Core.DOGetter<T> getter, Core.DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T> snap)
        {
            this.getter = getter; this.setter = setter; givenEnd = endValue; this.duration = duration; this.lerp = lerp; this.snap = snap;
        }

        internal override void Begin()
        {
            startValue = getter();
            endValue = givenEnd;
        }

        internal override void NextIncrementalLoop()
        {
            T oldEnd = endValue;
            endValue = lerp(startValue, endValue, 2f);
            startValue = oldEnd;
        }

        internal override void ApplyAt(float position)
        {
            float t = duration <= 0f ? 1f : Eased(position) / duration;
            T value = position >= duration ? endValue : position <= 0f ? startValue : lerp(startValue, endValue, t);
            if (snapping && snap != null) value = snap(value);
            try { setter(value); } catch (Exception e) { Debug.LogException(e); Kill(false); }
        }
    }

    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        readonly HashSet<int> fired = new HashSet<int>();
        float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                DOTween.tweens.Remove(tween);
                tween.owner = this;
                float end = at + tween.delay + (tween.loops < 0 ? tween.duration : tween.FullDuration);
                duration = Math.Max(duration, end);
            }
            else duration = Math.Max(duration, at);
            items.Add(new Item { at = at, tween = tween, callback = callback });
            return this;
        }

        internal Sequence Join(Tween tween) { return Add(lastStart, tween, null); }

        internal override void ResetCallbacks()
        {
            fired.Clear();
            foreach (Item i in items) if (i.tween != null) { i.tween.completed = false; i.tween.ResetCallbacks(); }
        }

        /// <summary>Each nested tween is set to its own time in the sequence; callbacks run once the sequence passes them, in order.</summary>
        internal override void ApplyAt(float position)
        {
            float p = Eased(position);
            for (int n = 0; n < items.Count; n++)
            {
                Item i = items[n];
                if (i.tween != null)
                {
                    float local = p - i.at - i.tween.delay;
                    if (i.tween.completed && local < i.tween.FullDuration) i.tween.completed = false;
                    if (local >= 0f || i.tween.started) i.tween.GotoElapsed(Math.Max(0f, Math.Min(local, i.tween.loops < 0 ? local : i.tween.FullDuration)));
                }
                else if (p >= i.at && fired.Add(n)) Call(i.callback);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static T Play<T>(T tween) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnFrame += () => { foreach (Tween t in tweens.ToArray()) if (t.active && t.owner == null) t.Update(); };
            }
            tweens.Add(tween);
            return tween;
        }

        public static Sequence Sequence() { return Play(new Sequence()); }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration) { return Tweens.Float(null, getter, setter, endValue, duration); }

        static bool Matches(Tween t, object target) { return Equals(t.target, target); }

        public static int Kill(object targetOrId, bool complete = false)
        {
            Tween[] found = tweens.Where(t => t.active && Matches(t, targetOrId)).ToArray();
            foreach (Tween t in found) t.Kill(complete);
            return found.Length;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return tweens.Any(t => t.active && !t.completed && Matches(t, targetOrId));
        }
    }

    internal static class Tweens
    {
        internal static Tweener Float(object target, Core.DOGetter<float> g, Core.DOSetter<float> s, float end, float duration)
        {
            return Make(target, new ValueTweener<float>(g, s, end, duration, (a, b, t) => a + (b - a) * t, v => (float)Math.Round(v)));
        }
        internal static Tweener Vector2(object target, Core.DOGetter<UnityEngine.Vector2> g, Core.DOSetter<UnityEngine.Vector2> s, UnityEngine.Vector2 end, float duration)
        {
            return Make(target, new ValueTweener<UnityEngine.Vector2>(g, s, end, duration, (a, b, t) => a + (b - a) * t, v => new UnityEngine.Vector2(Mathf.Round(v.x), Mathf.Round(v.y))));
        }
        internal static Tweener Vector3(object target, Core.DOGetter<UnityEngine.Vector3> g, Core.DOSetter<UnityEngine.Vector3> s, UnityEngine.Vector3 end, float duration)
        {
            return Make(target, new ValueTweener<UnityEngine.Vector3>(g, s, end, duration, (a, b, t) => a + (b - a) * t, v => new UnityEngine.Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z))));
        }
        internal static Tweener Color(object target, Core.DOGetter<UnityEngine.Color> g, Core.DOSetter<UnityEngine.Color> s, UnityEngine.Color end, float duration)
        {
            return Make(target, new ValueTweener<UnityEngine.Color>(g, s, end, duration,
                (a, b, t) => new UnityEngine.Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), null));
        }
        static Tweener Make(object target, Tweener t) { t.target = target; return DOTween.Play(t); }
    }
    /// <summary>DOTween's ease curves: the eased share (0..1) of a tween's time.</summary>
    internal static class Easing
    {
        const float Overshoot = 1.70158f;

        static float Family(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(1 - t * t);
                case 7: return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075f) * (2 * Math.PI) / 0.3f));
                case 8: return t * t * ((Overshoot + 1) * t - Overshoot);
                default: return 1f - BounceOut(1f - t);
            }
        }

        static float BounceOut(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            // This stub treats Flash as linear. DOTween's own Flash ease instead makes the value
            // flash back and forth between start and end during the tween.
            if (ease == Ease.Linear || ease >= Ease.Flash) return t;
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            int index = (int)ease - (int)Ease.InSine;
            int family = index / 3, kind = index % 3;
            if (kind == 0) return Family(family, t);
            if (kind == 1) return 1f - Family(family, 1f - t);
            return t < 0.5f ? Family(family, 2 * t) / 2 : 1f - Family(family, 2 - 2 * t) / 2;
        }
    }
}
