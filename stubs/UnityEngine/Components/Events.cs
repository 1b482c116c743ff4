// Stand-in for the Unity engine (UnityEngine.Events): the zero-argument UnityEvent that
// Button.onClick is built on. Listeners are kept in order and called by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        public void Invoke()
        {
            // A listener may add or remove listeners; this call runs the ones present now.
            foreach (UnityAction call in m_Calls.ToArray())
                call();
        }
    }
}
