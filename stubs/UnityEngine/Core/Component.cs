// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine not available here): lifecycle state, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_ConstructingOwner;
        internal GameObject m_GameObject;

        // `new SomeComponent()` outside AddComponent gives a detached component, as in Unity.
        public Component()
        {
            m_GameObject = s_ConstructingOwner;
            s_ConstructingOwner = null;
        }

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject is not null ? m_GameObject.m_Transform : this as Transform; } }

        public override string name
        {
            get { return m_GameObject is not null ? m_GameObject.name : base.name; }
            set { if (m_GameObject is not null) m_GameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject is not null ? m_GameObject.GetComponent<T>() : default(T); }

        public Component GetComponent(Type type) { return m_GameObject?.GetComponent(type); }

        public T[] GetComponents<T>() { return m_GameObject is not null ? m_GameObject.GetComponents<T>() : new T[0]; }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject is not null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject is not null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];
        }

        public T GetComponentInParent<T>() { return m_GameObject is not null ? m_GameObject.GetComponentInParent<T>() : default(T); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy; } }
    }

    // The legacy animation component; the game only names it in an alias (MaskMgr.cs:3).
    public class Animation : Behaviour { }

    public class MonoBehaviour : Behaviour
    {
        internal Messages m_Messages;
        internal bool m_Awoken, m_Started, m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            // Only the no-argument string form exists here, where Unity also offers
            // StartCoroutine(string, object) to pass one argument to the method.
            IEnumerator routine = Messages.CallByName(this, methodName) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in m_Coroutines.ToArray())
                if (routine != null && co.m_Root == routine) EngineLoop.StopCoroutine(co);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, this)) EngineLoop.StopCoroutine(routine);
        }

        // As in Unity, the string form stops only coroutines started with the string form.
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in m_Coroutines.ToArray())
                if (co.m_Method == methodName) EngineLoop.StopCoroutine(co);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray()) EngineLoop.StopCoroutine(co);
        }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }

        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }
}
