// Stand-in for the Unity engine (UnityEngine.Events): the zero-argument UnityEvent that
// Button.onClick is built on, and the one-argument UnityEvent<T0> of the value controls'
// onValueChanged. Listeners are kept in order and called by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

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

    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray())
                call(arg0);
        }
    }
}
