// Stand-in for DOTween (DG.Tweening): sequences of intervals and callbacks, played on the engine
// stand-in's game time. A sequence starts when it is made, after its delay; each callback fires
// once its place in the sequence is reached, in order.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        private static readonly List<Sequence> playing = new List<Sequence>();

        public static Sequence Sequence()
        {
            // EngineLoop.Reset drops its subscribers, so hook on again (once) with each new sequence.
            EngineLoop.AfterUpdate -= Update;
            EngineLoop.AfterUpdate += Update;
            var sequence = new Sequence(Time.time);
            playing.Add(sequence);
            return sequence;
        }

        private static void Update()
        {
            playing.RemoveAll(s => s.Play(Time.time));
        }
    }

    public class Sequence
    {
        private readonly float startTime;
        private readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        private float duration;
        private float delay;
        private int next;

        internal Sequence(float startTime) => this.startTime = startTime;

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add((duration, callback));
            return this;
        }

        public Sequence SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>Fires the callbacks now due; true once the sequence is over.</summary>
        internal bool Play(float time)
        {
            // Game time going back means the scene was reset; its sequences went with it.
            if (time < startTime) return true;
            float elapsed = time - startTime - delay;
            while (next < callbacks.Count && callbacks[next].at <= elapsed + 1e-4f) callbacks[next++].callback();
            return elapsed >= duration;
        }
    }
}
