// Stand-in for the Unity engine (UnityEngine.GameObject): named objects with a transform, a component list, active state and tag/layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal string m_tag = "Untagged";
		internal SceneManagement.Scene m_scene;   // meaningful for root objects only
		Transform m_transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false)
		{
			SceneManagement.SceneManager.AddRoot(this);
		}

		// an object not yet placed in a scene (Instantiate, placeholders place it themselves)
		internal GameObject(string name, bool unplaced)
		{
			this.name = name;
			RectTransform t = new RectTransform();
			t.m_gameObject = this;
			m_transform = t;
			m_components.Add(t);
		}

		public Transform transform { get { return m_transform; } }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed) return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_destroyed || m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			if (before != activeInHierarchy) Engine.Activate(this);
		}

		public T GetComponent<T>()
		{
			// as Unity: the game's own types answer null when missing; engine types get a blank
			Type t = typeof(T);
			return (T)(object)(t.Assembly == typeof(GameObject).Assembly ? GetOrAdd(t) : Find(t));
		}

		internal Component Find(Type t)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}

		// a missing component is made blank, as if the scene held it (none for abstract types and interfaces)
		internal Component GetOrAdd(Type t)
		{
			if (m_destroyed) return null;
			Component c = Find(t);
			if (c != null) return c;
			if (t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t) || t.ContainsGenericParameters) return null;
			return AddComponent(t, true);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type t)
		{
			return AddComponent(t, SceneManagement.SceneManager.Building);
		}

		// asScene: the component stands for one a scene or prefab holds; one that scripts add while
		// the game runs has no inspector values, so its [HideInInspector] fields get no placeholder
		internal Component AddComponent(Type t, bool asScene)
		{
			if (m_destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(t)) return m_transform;
			Component c = (Component)Activator.CreateInstance(t, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Placeholders.Fill(c, !asScene);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) Engine.Refresh(mb);
			return c;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(m_transform, list, includeInactive);
			return list.ToArray();
		}

		internal static void Collect<T>(Transform t, List<T> list, bool includeInactive = false)
		{
			if (!includeInactive && !t.m_gameObject.activeInHierarchy) return;
			foreach (Component c in t.m_gameObject.m_components)
				if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			foreach (Transform ch in t.m_children.ToArray()) Collect(ch, list, includeInactive);
		}

		public T GetComponentInChildren<T>()
		{
			return FirstInChildren<T>(m_transform);
		}

		internal static T FirstInChildren<T>(Transform t)
		{
			if (!t.m_gameObject.activeInHierarchy) return default(T);
			foreach (Component c in t.m_gameObject.m_components)
				if (!c.m_destroyed && c is T) return (T)(object)c;
			foreach (Transform ch in t.m_children.ToArray())
			{
				T r = FirstInChildren<T>(ch);
				if (r != null) return r;
			}
			return default(T);
		}

		// Unity's GameObject.Find: an active object of that name (or root-relative path "a/b") in any loaded scene
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			foreach (GameObject root in SceneManagement.SceneManager.AllRoots())
			{
				if (!root.activeInHierarchy) continue;
				if (name.IndexOf('/') >= 0)
				{
					string[] parts = name.TrimStart('/').Split('/');
					if (root.name != parts[0]) continue;
					Transform t = root.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t.FindExisting(parts[i]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					continue;
				}
				GameObject found = FindActive(root.transform, name);
				if (found != null) return found;
			}
			return null;
		}

		static GameObject FindActive(Transform t, string name)
		{
			if (!t.m_gameObject.m_activeSelf) return null;
			if (t.m_gameObject.name == name) return t.m_gameObject;
			foreach (Transform ch in t.m_children)
			{
				if (ch.m_destroyed) continue;
				GameObject g = FindActive(ch, name);
				if (g != null) return g;
			}
			return null;
		}
	}
}
