// Stand-in for UnityEngine.MonoBehaviour and its coroutines: StartCoroutine runs the body at once
// up to its first yield; null waits a frame, WaitForSeconds waits scaled time.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
                if (coroutine.owner == this) coroutine.stopped = true;
            Engine.coroutines.RemoveAll(c => c.stopped);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        int resumeFrame;
        double resumeTime;

        internal bool Ready => Engine.frame >= resumeFrame && Engine.time >= resumeTime;

        internal void Step()
        {
            if (!routine.MoveNext()) stopped = true;
            if (stopped) { Engine.coroutines.Remove(this); return; }
            resumeFrame = Engine.frame + 1;
            // A yielded coroutine waits one frame here; Unity waits until it ends.
            resumeTime = routine.Current is WaitForSeconds wait ? Engine.time + wait.seconds : 0;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
