// Stand-in for DOTween (DG.Tweening): sequences of local Y moves and intervals, played frame by frame in scaled game time.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration;
        internal TweenCallback onComplete;
        bool started;
        bool done;

        protected virtual void Begin()
        {
        }

        protected virtual void Apply(float elapsed)
        {
        }

        /// <summary>Brings the tween to that time since its start; it completes once, at its end.</summary>
        internal void Goto(float elapsed)
        {
            if (done || elapsed < 0)
                return;
            if (!started)
            {
                started = true;
                Begin();
            }
            Apply(elapsed);
            if (elapsed >= duration)
            {
                done = true;
                onComplete?.Invoke();
            }
        }
    }

    /// <summary>Plays its parts in order, from the next frame after its creation.</summary>
    public class Sequence : Tween
    {
        List<(Tween tween, float start)> parts = new List<(Tween, float)>();

        public Sequence Append(Tween tween)
        {
            parts.Add((tween, duration));
            duration += tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        protected override void Apply(float elapsed)
        {
            foreach ((Tween tween, float start) in parts)
                tween.Goto(elapsed - start);
        }
    }

    class LocalMoveYTween : Tween
    {
        internal Transform target;
        internal float to;
        float from;

        protected override void Begin()
        {
            from = target.localPosition.y;
        }

        protected override void Apply(float elapsed)
        {
            Vector3 position = target.localPosition;
            // This stub moves linearly, whereas real DOTween eases tweens with OutQuad unless
            // another ease is set.
            position.y = elapsed >= duration ? to : Mathf.Lerp(from, to, elapsed / duration);
            target.localPosition = position;
        }
    }

    class DOTweenRunner : MonoBehaviour
    {
    }

    public static class DOTween
    {
        static DOTweenRunner runner;

        /// <summary>
        /// Unlike real DOTween, these sequences cannot be killed, paused or eased, and only local Y
        /// moves and intervals can be appended.
        /// </summary>
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            if (!runner)
                runner = new GameObject("[DOTween]").AddComponent<DOTweenRunner>();
            runner.StartCoroutine(Play(sequence));
            return sequence;
        }

        static IEnumerator Play(Tween tween)
        {
            yield return null;
            for (float elapsed = Time.deltaTime; ; elapsed += Time.deltaTime)
            {
                tween.Goto(elapsed);
                if (elapsed >= tween.duration)
                    yield break;
                yield return null;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new LocalMoveYTween { target = target, to = endValue, duration = duration };
        }
    }
}
