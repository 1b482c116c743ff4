// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are not read from files; the host registers a builder per scene name
// (SceneManager.RegisterBuilder, not Unity API) and loading a scene runs it. Every root object made while a builder runs belongs to that scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal int m_handle;

		internal Scene(int handle) { m_handle = handle; }

		internal SceneManager.SceneData Data { get { return SceneManager.Get(m_handle); } }

		public bool IsValid() { return Data != null; }

		internal string name { get { SceneManager.SceneData d = Data; return d == null ? null : d.name; } }

		public GameObject[] GetRootGameObjects()
		{
			SceneManager.SceneData d = Data;
			if (d == null) throw new ArgumentException("The scene is invalid.");
			return d.roots.FindAll(g => Object.Alive(g)).ToArray();
		}
	}

	public static class SceneManager
	{
		internal sealed class SceneData
		{
			public int handle;
			public string name;
			public readonly List<GameObject> roots = new List<GameObject>();
		}

		const string DefaultSceneName = "Untitled";
		const int DontDestroyHandle = -1;

		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly List<SceneData> s_loaded = new List<SceneData>();
		static SceneData s_dontDestroy = new SceneData { handle = DontDestroyHandle, name = "DontDestroyOnLoad" };
		static SceneData s_active;
		static SceneData s_building;
		internal static bool Building { get { return s_building != null; } }
		static int s_nextHandle = 1;

		/// <summary>Not Unity API: registers the code that builds the scene of that name (its root objects) when it is loaded.</summary>
		public static void RegisterBuilder(string name, Action builder)
		{
			s_builders[name] = builder;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in s_loaded)
				if (d.name == name) return new Scene(d.handle);
			return new Scene(0);
		}

		/// <summary>
		/// The builder runs before this call returns, unlike Unity, where a scene loaded this way
		/// is only in place from the next frame; a name with no builder loads as an empty scene
		/// with a warning, where Unity logs an error and loads nothing.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData d in s_loaded.ToArray()) Unload(d);
				s_active = null;
			}
			SceneData scene = new SceneData { handle = s_nextHandle++, name = sceneName };
			s_loaded.Add(scene);
			if (s_active == null) s_active = scene;
			Action builder;
			if (!s_builders.TryGetValue(sceneName, out builder))
			{
				Debug.LogWarning("Scene '" + sceneName + "' has no builder: it is loaded empty.");
				return;
			}
			SceneData outer = s_building;
			s_building = scene;
			bool outermost = outer == null;
			if (outermost) Engine.DeferMessages();
			try { builder(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_building = outer; }
			if (outermost) Engine.SendDeferred();
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.AtNextFrame(() =>
			{
				try { LoadScene(sceneName, LoadSceneMode.Single); }
				finally { op.m_done = true; }
			});
			return op;
		}

		/// <summary>
		/// The scene is removed and the operation is done before this returns, unlike Unity, where
		/// unloading finishes on a later frame.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			foreach (SceneData d in s_loaded.ToArray())
				if (d.name == sceneName) { Unload(d); break; }
			if (s_active != null && !s_loaded.Contains(s_active)) s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
			op.m_done = true;
			return op;
		}

		static void Unload(SceneData d)
		{
			s_loaded.Remove(d);
			foreach (GameObject g in d.roots.ToArray()) Engine.DestroyNow(g);
			d.roots.Clear();
		}

		// ---- bookkeeping for the stand-in ----

		internal static SceneData Get(int handle)
		{
			if (handle == DontDestroyHandle) return s_dontDestroy;
			foreach (SceneData d in s_loaded)
				if (d.handle == handle) return d;
			return null;
		}

		static SceneData Current()
		{
			if (s_building != null) return s_building;
			if (s_active == null)
			{
				s_active = new SceneData { handle = s_nextHandle++, name = DefaultSceneName };
				s_loaded.Add(s_active);
			}
			return s_active;
		}

		internal static void AddRoot(GameObject go)
		{
			SceneData d = Current();
			go.m_scene = new Scene(d.handle);
			d.roots.Add(go);
		}

		internal static void AddRoot(GameObject go, Scene scene)
		{
			SceneData d = Get(scene.m_handle) ?? Current();
			go.m_scene = new Scene(d.handle);
			if (!d.roots.Contains(go)) d.roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			SceneData d = Get(go.m_scene.m_handle);
			if (d != null) d.roots.Remove(go);
		}

		internal static bool IsRoot(GameObject go)
		{
			SceneData d = Get(go.m_scene.m_handle);
			return d != null && d.roots.Contains(go);
		}

		internal static int RootIndex(GameObject go)
		{
			SceneData d = Get(go.m_scene.m_handle);
			return d == null ? 0 : Math.Max(0, d.roots.IndexOf(go));
		}

		internal static void SetRootIndex(GameObject go, int index)
		{
			SceneData d = Get(go.m_scene.m_handle);
			if (d == null) return;
			d.roots.Remove(go);
			d.roots.Insert(Math.Max(0, Math.Min(index, d.roots.Count)), go);
		}

		internal static void MoveToDontDestroy(GameObject root)
		{
			if (root.m_scene.m_handle == DontDestroyHandle) return;
			RemoveRoot(root);
			root.m_scene = new Scene(DontDestroyHandle);
			s_dontDestroy.roots.Add(root);
		}

		// roots of the loaded scenes, then those kept by DontDestroyOnLoad (GameObject.Find looks in both)
		internal static List<GameObject> AllRoots()
		{
			var list = new List<GameObject>();
			foreach (SceneData d in s_loaded) list.AddRange(d.roots);
			list.AddRange(s_dontDestroy.roots);
			list.RemoveAll(g => !Object.Alive(g));
			return list;
		}

		internal static List<GameObject> AllRootsAndHidden() { return AllRoots(); }

		internal static void Reset()
		{
			s_builders.Clear();
			s_loaded.Clear();
			s_dontDestroy = new SceneData { handle = DontDestroyHandle, name = "DontDestroyOnLoad" };
			s_active = null;
			s_building = null;
			s_nextHandle = 1;
		}
	}
}
