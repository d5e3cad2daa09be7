// Stand-in for Unity's player loop, its clock and its coroutines: not Unity, a plain replacement
// that plays frames for the host so the game's and the plug-in's behaviours run as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        // The game's setting: one frame covers at most 0.1s of game time.
        public static float maximumDeltaTime { get; set; } = 0.1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        // Game time since the start, kept in double so waits don't drift.
        internal static double now;
    }

    public static class PlayerLoop
    {
        private static double _unsteppedTime;

        // One frame that took realSeconds: the game time it covers runs as whole physics steps,
        // then Update, then the coroutines waiting on the frame.
        public static void Frame(float realSeconds)
        {
            ++Time.frameCount;
            Time.unscaledDeltaTime = realSeconds;
            float gameSeconds = Math.Min(realSeconds * Time.timeScale, Time.maximumDeltaTime);
            Time.now += gameSeconds;
            _unsteppedTime += gameSeconds;
            // The slack keeps a step that float rounding left a hair short from slipping a frame.
            while (Time.fixedDeltaTime > 0f && _unsteppedTime >= Time.fixedDeltaTime - 1e-6)
            {
                _unsteppedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                // Waits begun while these resume end after the next step.
                Coroutine.ResumeAll(Coroutine.Waiting(c => c.wait is WaitForFixedUpdate));
            }

            Time.deltaTime = gameSeconds;
            var frameDue = Coroutine.Waiting(c => c.wait == null);
            Send("Update");
            Coroutine.ResumeAll(frameDue.Concat(Coroutine.Waiting(
                c => c.wait is WaitForSeconds seconds && Time.now >= seconds.until - 1e-6)).ToList());
        }

        // Every behaviour that is enabled on an active object, Start first where it hasn't run.
        private static void Send(string message)
        {
            var behaviours = new List<Behaviour>();
            foreach (var root in GameObject.roots.ToArray())
                Collect(root, behaviours);
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.live)
                    continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    if (behaviour.Call("Start") is IEnumerator routine)
                        ((MonoBehaviour)behaviour).StartCoroutine(routine);
                }
                behaviour.Call(message);
            }
        }

        private static void Collect(GameObject gameObject, List<Behaviour> behaviours)
        {
            if (!gameObject.activeInHierarchy)
                return;
            behaviours.AddRange(gameObject.components.OfType<Behaviour>());
            foreach (var child in gameObject.transform.children)
                Collect(child.gameObject, behaviours);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal double until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // A running coroutine: a yielded IEnumerator runs nested, and its parent goes on when it ends.
    public sealed class Coroutine
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
        internal object wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routines.Push(routine);
        }

        internal static List<Coroutine> Waiting(Func<Coroutine, bool> waitsOn) => Running.Where(waitsOn).ToList();

        internal static void ResumeAll(List<Coroutine> due)
        {
            foreach (var coroutine in due)
            {
                Running.Remove(coroutine);
                // Stopped with its object, as in Unity.
                if (coroutine._owner != null && coroutine._owner.gameObject.activeInHierarchy)
                    coroutine.Resume();
            }
        }

        internal void Resume()
        {
            while (_routines.Count > 0)
            {
                IEnumerator routine = _routines.Peek();
                if (!routine.MoveNext())
                {
                    _routines.Pop();
                    continue;
                }
                if (routine.Current is IEnumerator nested)
                {
                    _routines.Push(nested);
                    continue;
                }
                wait = routine.Current;
                if (wait is WaitForSeconds seconds)
                    seconds.until = Time.now + seconds.seconds;
                Running.Add(this);
                return;
            }
        }
    }
}
