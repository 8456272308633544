// Stand-in for Unity's coroutine types: Coroutine and the yield instructions the game yields.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal enum CoroutineWait { Frame, Seconds, EndOfFrame, FixedUpdate, Coroutine }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private CoroutineWait wait;
        private float until;
        private int yieldFrame;
        private Coroutine awaited;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Stop() => done = true;

        internal void Wait(object instruction)
        {
            yieldFrame = Time.frameCount;
            awaited = null;
            switch (instruction)
            {
                case WaitForSeconds w:
                    wait = CoroutineWait.Seconds;
                    until = Time.time + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    wait = CoroutineWait.EndOfFrame;
                    break;
                case WaitForFixedUpdate _:
                    wait = CoroutineWait.FixedUpdate;
                    break;
                case Coroutine c:
                    wait = CoroutineWait.Coroutine;
                    awaited = c;
                    break;
                default:
                    wait = CoroutineWait.Frame;
                    break;
            }
        }

        internal bool ReadyIn(CoroutineWait phase)
        {
            switch (wait)
            {
                case CoroutineWait.EndOfFrame:
                    return phase == CoroutineWait.EndOfFrame;
                case CoroutineWait.FixedUpdate:
                    return phase == CoroutineWait.FixedUpdate;
                case CoroutineWait.Seconds:
                    return phase == CoroutineWait.Frame && Time.frameCount > yieldFrame && Time.time >= until;
                case CoroutineWait.Coroutine:
                    return phase == CoroutineWait.Frame && awaited.done;
                default:
                    return phase == CoroutineWait.Frame && Time.frameCount > yieldFrame;
            }
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                // Unity measures this wait against Time.realtimeSinceStartup, the wall clock, but
                // here it uses Time.unscaledTime, which only Engine.Tick advances, so the wait
                // follows simulated frames.
                if (until < 0f)
                    until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime < until)
                    return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }
}
