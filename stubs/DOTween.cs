// Stand-in for DOTween (DG.Tweening), the tween library the game uses; it is not served here.
// A small working replacement written from the game's calls and the library's public docs: real
// tweens over scaled time (unscaled after SetUpdate(true)), run by a hidden component's Update.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<T>(T pNewValue);
    public enum Ease { Linear, InSine, InOutSine, OutQuad }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal Object target;
        internal bool hasTarget, unscaled, started, alive = true, complete;
        internal float delay, delayDone, duration, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onStepComplete;

        internal bool TargetGone { get { return hasTarget && target == null; } }

        public bool IsPlaying()
        {
            return alive && !complete;
        }

        public void Kill(bool complete = false)
        {
            if (!alive)
            {
                return;
            }
            if (complete && !this.complete)
            {
                Startup();
                Goto(duration);
                Finish();
            }
            alive = false;
            DOTween.tweens.Remove(this);
        }

        internal void Startup()
        {
            if (!started)
            {
                started = true;
                OnStartup();
            }
        }

        internal virtual void OnStartup() { }

        // Sets the state at a time inside one cycle (0..duration).
        internal abstract void Goto(float time);

        internal void Finish()
        {
            complete = true;
            if (onComplete != null) { onComplete(); }
        }

        // Moves the tween on by dt seconds; false once it is over.
        internal bool Advance(float dt)
        {
            if (delayDone < delay)
            {
                delayDone += dt;
                if (delayDone < delay) { return true; }
                dt = delayDone - delay;
            }
            Startup();
            elapsed += dt;
            while (alive)
            {
                bool back = loopType == LoopType.Yoyo && loopsDone % 2 == 1;
                if (elapsed < duration)
                {
                    Goto(back ? duration - elapsed : elapsed);
                    return true;
                }
                Goto(back ? 0f : duration);
                loopsDone++;
                if (onStepComplete != null) { onStepComplete(); }
                if (!alive) { return false; }
                if (loops >= 0 && loopsDone >= loops)
                {
                    Finish();
                    return false;
                }
                if (duration <= 0f) { return true; }
                elapsed -= duration;
            }
            return false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();
    }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly System.Func<T> getter;
        readonly DOSetter<T> setter;
        readonly System.Func<T, T, float, T> lerp;
        T start, end;

        internal TweenerCore(Object target, System.Func<T> getter, DOSetter<T> setter, T end, float duration,
            System.Func<T, T, float, T> lerp)
        {
            this.target = target;
            hasTarget = target != null;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void OnStartup()
        {
            start = getter();
        }

        internal override void SetFrom()
        {
            start = end;
            end = getter();
            started = true;
            setter(start);
        }

        internal override void Goto(float time)
        {
            if (TargetGone) { return; }
            float p = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            setter(lerp(start, end, DOTween.Evaluate(ease, p)));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add(new Item { at = atPosition, tween = t });
            // Unlike DOTween, the sequence length counts only the inserted tween's delay and one
            // cycle: its loops are ignored here, and Goto plays it once, while DOTween plays a
            // nested tween's finite loops. The real Insert also has no effect once the sequence
            // has started, and this stub has no such check.
            duration = Mathf.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { at = atPosition, callback = callback });
            duration = Mathf.Max(duration, atPosition);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (Item item in items.ToArray())
            {
                if (!alive) { return; }
                if (item.done || time < item.at) { continue; }
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                    continue;
                }
                Tween t = item.tween;
                if (!t.alive || t.TargetGone) { item.done = true; continue; }
                float local = time - item.at - t.delay;
                if (local < 0f) { continue; }
                t.Startup();
                t.Goto(Mathf.Min(local, t.duration));
                if (local >= t.duration)
                {
                    item.done = true;
                    t.Finish();
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenRunner runner;

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                // First use, or the engine was reset: old tweens went with the old runner.
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenRunner>();
                Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
            return t;
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(null, () => startValue, setter, endValue, duration, LerpFloat));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all) { t.Kill(complete); }
            tweens.Clear();
            return all.Length;
        }

        internal static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.alive) { continue; }
                if (t.TargetGone || !t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    t.alive = false;
                    tweens.Remove(t);
                }
            }
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1f - (float)System.Math.Cos(p * System.Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)System.Math.Cos(p * System.Math.PI) - 1f);
                default: return -p * (p - 2f);
            }
        }

        internal static float LerpFloat(float a, float b, float p) { return a + (b - a) * p; }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t.SetFrom(); return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Fade(Object target, System.Func<Color> get, System.Action<Color> set, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(target, () => get().a,
                a => { Color c = get(); c.a = a; set(c); }, endValue, duration, DOTween.LerpFloat));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(target, () => target.alpha, a => target.alpha = a,
                endValue, duration, DOTween.LerpFloat));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration,
                (a, b, p) => new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p)));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                endValue, duration, (a, b, p) => a + (b - a) * p));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new TweenerCore<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                endValue, duration, (a, b, p) => Snap(a + (b - a) * p, snapping)));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new TweenerCore<float>(target, () => target.localPosition.y,
                y => { Vector3 v = target.localPosition; v.y = y; target.localPosition = v; }, endValue, duration,
                (a, b, p) => snapping ? Mathf.Round(a + (b - a) * p) : a + (b - a) * p));
        }

        // Kills the running tweens of that target; returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            Tween[] mine = DOTween.tweens.FindAll(t => t.hasTarget && t.target == target).ToArray();
            foreach (Tween t in mine) { t.Kill(complete); }
            return mine.Length;
        }

        static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
        }
    }
}
