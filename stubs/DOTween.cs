// Stand-in for DOTween (DG.Tweening), a small working replacement: the tweens src/ starts animate
// frame by frame through the engine stand-in. It shares the namespace with src/DG/Tweening.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutBounce }

    public enum LoopType { Yoyo, Incremental }

    public class Tween
    {
        static readonly List<Tween> Running = new List<Tween>();
        readonly Component target;
        readonly Func<Vector3> read;
        readonly Action<Vector3> write;
        readonly float duration;
        Vector3 from, to;
        bool begun;
        float elapsed;
        int loops = 1, loop;
        LoopType loopType;
        Ease ease = Ease.OutQuad;

        /// <summary>Moves a value from what read gives at the first update to the end value.</summary>
        internal Tween(Component target, Func<Vector3> read, Vector3 endValue, float duration, Action<Vector3> write)
        {
            this.target = target;
            this.read = read;
            to = endValue;
            this.duration = duration;
            this.write = write;
            Running.Add(this);
        }

        /// <summary>-1 loops for ever.</summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        internal static int Kill(Component target) => Running.RemoveAll(t => t.target == target);

        internal static void UpdateAll()
        {
            foreach (var tween in Running.ToArray())
            {
                if (tween.target.gameObject.destroyed || !tween.Step()) Running.Remove(tween);
            }
        }

        bool Step()
        {
            if (!begun) from = read();
            begun = true;
            elapsed += Time.deltaTime;
            while (elapsed >= duration && (loops < 0 || loop < loops - 1))
            {
                elapsed -= duration;
                loop++;
                if (loopType == LoopType.Incremental)
                {
                    var step = to - from;
                    from = to;
                    to += step;
                }
            }
            float p = Math.Min(elapsed / duration, 1);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            write(from + (to - from) * Eased(p));
            return elapsed < duration;
        }

        float Eased(float p)
        {
            if (ease == Ease.Linear) return p;
            if (ease == Ease.OutQuad) return p * (2 - p);
            const float n = 7.5625f, d = 2.75f;
            if (p < 1 / d) return n * p * p;
            if (p < 2 / d) return n * (p -= 1.5f / d) * p + 0.75f;
            if (p < 2.5f / d) return n * (p -= 2.25f / d) * p + 0.9375f;
            return n * (p -= 2.625f / d) * p + 0.984375f;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            new Tween(t, () => t.localEulerAngles, endValue, duration, v => t.localEulerAngles = v);

        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tween(t, () => t.localScale, endValue, duration, v => t.localScale = v);

        public static Tween DOScaleX(this Transform t, float endValue, float duration) =>
            Single(t, () => t.localScale.x, endValue, duration, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z));

        public static Tween DOMoveY(this Transform t, float endValue, float duration) =>
            Single(t, () => t.position.y, endValue, duration, y => t.position = new Vector3(t.position.x, y, t.position.z));

        public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            new Tween(t, () => t.localPosition, endValue, duration, v => t.localPosition = v);

        public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Single(t, () => t.localPosition.x, endValue, duration, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z));

        public static Tween DOFade(this Image image, float endValue, float duration) =>
            Single(image, () => image.color.a, endValue, duration, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a));

        /// <summary>A tween of one value, carried in x.</summary>
        static Tween Single(Component target, Func<float> read, float endValue, float duration, Action<float> write) =>
            new Tween(target, () => new Vector3(read(), 0, 0), new Vector3(endValue, 0, 0), duration, v => write(v.x));

        /// <summary>Stops every tween on this target; gives how many.</summary>
        public static int DOKill(this Component target) => Tween.Kill(target);
    }

    /// <summary>A tween set on an object in the scene: DOPlay moves it locally to endValue over duration.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endValue;
        public float duration = 1;

        /// <summary>
        /// Here nothing moves until DOPlay is called, and each call starts a new local move to
        /// endValue. The real DOTweenAnimation builds the tween its inspector settings describe
        /// when it starts, plays it by itself unless autoplay is off, and DOPlay resumes that same
        /// tween.
        /// </summary>
        public void DOPlay() => transform.DOLocalMove(endValue, duration);
    }
}
