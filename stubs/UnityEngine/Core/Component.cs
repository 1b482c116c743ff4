// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): components on a GameObject, enabled state, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

		internal override string GetName() { return m_gameObject == null ? "" : m_gameObject.name; }
		internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_live;      // OnEnable called and no OnDisable since
		internal bool m_started;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		internal override void OnEnabledChanged() { Engine.Refresh(this); }

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartByName(methodName, false, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartByName(methodName, true, value);
		}

		Coroutine StartByName(string methodName, bool hasArg, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, hasArg ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (hasArg && value is IConvertible)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				if ((pt.IsPrimitive || pt.IsEnum) && !pt.IsInstanceOfType(value))
				{
					try { value = pt.IsEnum ? Enum.ToObject(pt, value) : Convert.ChangeType(value, pt); }
					catch (Exception) { }
				}
			}
			object r;
			try { r = m.Invoke(this, hasArg ? new object[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			catch (ArgumentException e) { Debug.LogException(e); return null; }
			IEnumerator it = r as IEnumerator;
			return it == null ? null : StartRoutine(it, methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			m_coroutines.Add(c);
			Engine.StartRoutine(c);
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
				if (c.m_methodName == methodName) c.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
				if (c.m_root == routine) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_coroutines.ToArray()) c.Stop();
		}

		/// <summary>
		/// When no method has this name, the entry is dropped without a message once it is due,
		/// because Engine.Call finds no method and returns. Unity instead logs an error that the
		/// method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}
	}
}
