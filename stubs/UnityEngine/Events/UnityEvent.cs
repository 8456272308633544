// Stand-in for Unity's UnityAction delegates and UnityEvent classes: runtime listeners only, really invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        // Not serialized: runtime listeners are not copied by Instantiate, as in Unity.
        private readonly List<Delegate> calls = new List<Delegate>();
        private Delegate[] executing;

        protected void AddCall(Delegate call)
        {
            if (call == null)
                throw new ArgumentNullException(nameof(call));
            calls.Add(call);
            executing = null;
        }

        // Removes every registration with the same target and method.
        protected void RemoveCall(Delegate call)
        {
            if (call == null)
                return;
            if (calls.RemoveAll(c => c.Equals(call)) > 0)
                executing = null;
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
            executing = null;
        }

        // Listeners added or removed while invoking take effect from the next Invoke.
        protected Delegate[] PrepareInvoke()
        {
            if (executing == null)
                executing = calls.ToArray();
            return executing;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (Delegate call in PrepareInvoke())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in PrepareInvoke())
                ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in PrepareInvoke())
                ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
