// Stand-in for UnityEngine.CustomYieldInstruction (Unity engine): the base of waits that decide for
// themselves (WWW is one). A coroutine that yields it resumes in the first later frame in which
// keepWaiting is false.
using System.Collections;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }
}
