// Stand-in for the Unity engine: UnityAction and UnityEvent, with persistent (prefab-wired) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>
        /// Removes the listeners added from code; the ones wired in the prefab stay, as in Unity.
        /// </summary>
        public abstract void RemoveAllListeners();

        protected void InvokePersistent(object argument, bool hasArgument)
        {
            foreach (var call in persistentCalls.Where(c => c.target).ToList())
            {
                var methods = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == call.methodName).ToList();
                var method = methods.FirstOrDefault(m => hasArgument && m.GetParameters().Length == 1) ?? methods.First(m => m.GetParameters().Length == 0);
                method.Invoke(call.target, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private UnityAction calls;

        public void AddListener(UnityAction call)
        {
            calls += call;
        }

        public void RemoveListener(UnityAction call)
        {
            // Delegate removal drops only the last matching add when the same listener was added
            // more than once; Unity removes every matching listener.
            calls -= call;
        }

        public override void RemoveAllListeners()
        {
            calls = null;
        }

        public void Invoke()
        {
            InvokePersistent(null, false);
            calls?.Invoke();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            // Like the parameterless RemoveListener, this takes away one matching add per call.
            calls -= call;
        }

        public override void RemoveAllListeners()
        {
            calls = null;
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            calls?.Invoke(arg0);
        }
    }
}
