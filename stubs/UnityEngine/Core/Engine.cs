// Stand-in for the Unity engine (UnityEngine player loop: Time, coroutines, Invoke, MonoBehaviour messages, Destroy).
// `Engine` is not Unity API: the host calls Engine.Frame()/Run(seconds) to advance game time, and Engine.Reset() to start afresh.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time;
		internal static float s_deltaTime;
		static float s_timeScale = 1f;

		public static float deltaTime { get { return s_deltaTime; } }

		public static float time { get { return s_time; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_timeScale = 1f;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone { get { return m_done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_wait;       // what the routine waits for
		internal float m_resumeAt;
		internal int m_stepFrame;     // frame of the last step: a wait lasts at least until the next frame

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_owner = owner;
			m_root = root;
			m_methodName = methodName;
			m_stack.Push(root);
		}

		internal void Stop()
		{
			m_done = true;
			m_stack.Clear();
			m_owner.m_coroutines.Remove(this);
		}

		internal bool Ready()
		{
			object w = m_wait;
			if (w == null) return true;
			WaitForSeconds ws = w as WaitForSeconds;
			if (ws != null) return Time.time >= m_resumeAt - 1e-4f;
			Coroutine c = w as Coroutine;
			if (c != null) return c.m_done;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.m_done;
			return true;
		}

		// runs the routine up to its next wait
		internal void Step()
		{
			m_wait = null;
			m_stepFrame = Engine.FrameCount;
			while (!m_done)
			{
				if (!Object.Alive(m_owner) || m_stack.Count == 0) { Stop(); return; }
				IEnumerator it = m_stack.Peek();
				bool more;
				try { more = it.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_done) return;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = it.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { m_stack.Push(nested); continue; }
				Coroutine c = y as Coroutine;
				if (c != null && c.m_done) continue;
				m_wait = y ?? Engine.s_nextFrame;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) m_resumeAt = Time.time + ws.m_seconds;
				return;
			}
		}
	}

	public static class Engine
	{
		/// <summary>
		/// Each Frame advances game time by this fixed step, multiplied only by timeScale, however
		/// long the frame really took. Unity instead measures the time of each frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		internal static readonly object s_nextFrame = new object();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<Action> s_frameStart = new List<Action>();
		static readonly Dictionary<ValueTuple<Type, string, int>, MethodInfo> s_methods = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();
		static int s_frameCount;

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public float at;
		}

		/// <summary>Number of frames run since the last Reset.</summary>
		public static int FrameCount { get { return s_frameCount; } }

		/// <summary>Runs one frame of 1/30 s game time: Start, Update, Invoke, coroutines, LateUpdate, then the pending Destroy calls.</summary>
		public static void Frame()
		{
			s_frameCount++;
			Time.s_deltaTime = FrameTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;

			foreach (Action a in s_frameStart.ToArray())
			{
				s_frameStart.Remove(a);
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}

			MonoBehaviour[] all = s_behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.m_started && Runs(mb))
				{
					mb.m_started = true;
					CallStart(mb);
				}
			}
			foreach (MonoBehaviour mb in all)
				if (mb.m_started && Runs(mb)) Call(mb, "Update");

			float now = Time.time;
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.at > now || !s_invokes.Contains(e)) continue;
				s_invokes.Remove(e);
				if (!Object.Alive(e.owner)) continue;
				Call(e.owner, e.name);
			}

			foreach (Coroutine c in s_routines.ToArray())
			{
				if (c.m_done) continue;
				if (!Object.Alive(c.m_owner)) { c.Stop(); continue; }
				if (c.m_wait == null || c.m_stepFrame == s_frameCount || !c.Ready()) continue;
				c.Step();
			}
			s_routines.RemoveAll(c => c.m_done);

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && Runs(mb)) Call(mb, "LateUpdate");

			var due = new List<Object>();
			s_pendingDestroy.RemoveAll(p =>
			{
				if (p.Value > Time.time + 1e-4f) return false;
				due.Add(p.Key);
				return true;
			});
			foreach (Object o in due)
			{
				try { DestroyNow(o); } catch (Exception e) { Debug.LogException(e); }
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames until the given game time has passed (at least one frame).</summary>
		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>Destroys every object and clears all engine state (time, scenes, PlayerPrefs, input, pointer), so a test starts fresh.</summary>
		public static void Reset()
		{
			foreach (GameObject go in SceneManagement.SceneManager.AllRootsAndHidden())
			{
				try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); }
			}
			s_behaviours.Clear();
			s_routines.Clear();
			s_pendingDestroy.Clear();
			s_invokes.Clear();
			s_frameStart.Clear();
			s_frameCount = 0;
			Time.Reset();
			s_deferred = null;
			SceneManagement.SceneManager.Reset();
			PlayerPrefs.DeleteAll();
			Input.Reset();
			EventSystems.EventSystem.ResetState();
			Camera.ResetState();
			Random.ResetState();
			Resources.ResetState();
			Application.isQuitting = false;
		}

		/// <summary>The root objects of every loaded scene, then those kept by DontDestroyOnLoad.</summary>
		public static GameObject[] Roots()
		{
			return SceneManagement.SceneManager.AllRoots().ToArray();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return mb.m_live && !mb.m_destroyed;
		}

		internal static void AtNextFrame(Action a) { s_frameStart.Add(a); }

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = ValueTuple.Create(type, name, argc);
			MethodInfo m;
			if (s_methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.GetParameters().Length != argc || mi.ContainsGenericParameters) continue;
					m = mi;
					break;
				}
				if (m != null) break;
			}
			s_methods[key] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return null;
			try { return m.Invoke(mb, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		static void CallStart(MonoBehaviour mb)
		{
			IEnumerator it = Call(mb, "Start") as IEnumerator;
			if (it != null) mb.StartCoroutine(it);
		}

		// Awake once the object is active; OnEnable/OnDisable as the behaviour goes live or not; coroutines end on deactivation.
		// while a scene builder runs, the messages wait until the whole scene is there, as when Unity loads a scene
		static List<MonoBehaviour> s_deferred;

		internal static void DeferMessages() { if (s_deferred == null) s_deferred = new List<MonoBehaviour>(); }

		internal static void SendDeferred()
		{
			List<MonoBehaviour> list = s_deferred;
			s_deferred = null;
			if (list != null) foreach (MonoBehaviour mb in list) Refresh(mb);
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			if (mb.m_destroyed || mb.m_gameObject == null) return;
			if (s_deferred != null) { if (!s_deferred.Contains(mb)) s_deferred.Add(mb); return; }
			bool active = mb.m_gameObject.activeInHierarchy;
			if (active && !mb.m_awoken)
			{
				mb.m_awoken = true;
				s_behaviours.Add(mb);
				Call(mb, "Awake");
				if (mb.m_destroyed) return;
				active = mb.m_gameObject.activeInHierarchy;
			}
			bool live = active && mb.m_enabled;
			if (live && !mb.m_live)
			{
				mb.m_live = true;
				Call(mb, "OnEnable");
			}
			else if (!live && mb.m_live)
			{
				mb.m_live = false;
				Call(mb, "OnDisable");
			}
			if (!active && !mb.m_destroyed) mb.StopAllCoroutines();
		}

		// the active state of go's hierarchy may have changed: send the messages (a clone holds what its original holds, as in Unity)
		internal static void Activate(GameObject go)
		{
			var list = new List<GameObject>();
			Gather(go.transform, list);
			foreach (GameObject g in list)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					if (c.m_destroyed) continue;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Refresh(mb);
				}
			}
		}

		static void Gather(Transform t, List<GameObject> list)
		{
			list.Add(t.m_gameObject);
			foreach (Transform c in t.m_children.ToArray()) Gather(c, list);
		}

		// ---- coroutines and Invoke ----

		internal static void StartRoutine(Coroutine c)
		{
			c.Step();
			if (!c.m_done) s_routines.Add(c);
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float t)
		{
			s_invokes.Add(new InvokeEntry { owner = mb, name = name, at = Time.time + Math.Max(0f, t) });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			s_invokes.RemoveAll(e => e.owner == (object)mb && e.name == name);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float at)
		{
			s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, at));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			var list = new List<GameObject>();
			Gather(go.transform, list);
			foreach (GameObject g in list)
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_live && !mb.m_destroyed) { mb.m_live = false; Call(mb, "OnDisable"); }
				}
			foreach (GameObject g in list)
				foreach (Component c in g.m_components.ToArray())
					DestroyComponent(c);
			Transform t = go.transform;
			if (t.m_parent != null) t.m_parent.m_children.Remove(t);
			else SceneManagement.SceneManager.RemoveRoot(go);
			foreach (GameObject g in list)
			{
				g.m_destroyed = true;
				g.transform.m_destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_live) { mb.m_live = false; Call(mb, "OnDisable"); }
				mb.StopAllCoroutines();
				s_invokes.RemoveAll(e => e.owner == (object)mb);
				if (mb.m_awoken) Call(mb, "OnDestroy");
				s_behaviours.Remove(mb);
			}
			if (!(c is Transform)) c.m_destroyed = true;
		}
	}

	// Blank stand-ins for what a scene or prefab would have filled in (see Engine docs): public fields of engine types.
	static class Placeholders
	{
		static readonly Assembly s_engine = typeof(Object).Assembly;
		[ThreadStatic] static int s_depth;

		static bool IsEngineType(Type t)
		{
			if (t.Assembly != s_engine || !t.IsClass || t.IsAbstract) return false;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal) && !typeof(Delegate).IsAssignableFrom(t);
		}

		// an element type Unity's serializer keeps in an array or list
		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(object).Assembly || t.IsGenericType || t.IsArray) return false;
			return t.Assembly == s_engine ? !t.IsAbstract : t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static void Fill(Component c, bool skipHidden = false)
		{
			if (c is Transform || s_depth > 4) return;
			s_depth++;
			try
			{
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (skipHidden && f.IsDefined(typeof(HideInInspector), true)) continue;
					Type ft = f.FieldType;
					// as Unity's serializer leaves them: a string is never null, an array or list at least empty
					if (ft == typeof(string))
					{
						if (f.GetValue(c) == null) f.SetValue(c, "");
						continue;
					}
					if (ft.IsArray)
					{
						Type et = ft.GetElementType();
						if (ft.GetArrayRank() != 1 || !Serialized(et)) continue;
						Array arr = (Array)f.GetValue(c);
						if (arr == null) { f.SetValue(c, Array.CreateInstance(et, 0)); continue; }
						if (!IsEngineType(et)) continue;
						for (int i = 0; i < arr.Length; i++)
							if (arr.GetValue(i) == null) arr.SetValue(Make(et, c, f.Name + "[" + i + "]"), i);
						continue;
					}
					if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						if (Serialized(ft.GetGenericArguments()[0]) && f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(ft));
						continue;
					}
					// a data table left unset stays null, as a missing asset reference does
					if (!IsEngineType(ft) || ft == typeof(TextAsset)) continue;
					object cur = f.GetValue(c);
					if (cur != null) continue;
					object made = Make(ft, c, f.Name);
					if (made != null) f.SetValue(c, made);
				}
			}
			catch (Exception e) { Debug.LogException(e); }
			finally { s_depth--; }
		}

		internal static object Make(Type t, Component owner, string name)
		{
			// Unlike Unity, where an unassigned GameObject or component field stays null, this
			// stub gives the field a new child of the owner, named after the field, with the
			// component added. An EventSystem field gets EventSystem.current.
			if (t == typeof(GameObject)) return owner.transform.MakeChild(name).gameObject;
			if (t == typeof(EventSystems.EventSystem)) return EventSystems.EventSystem.current;
			if (typeof(Component).IsAssignableFrom(t))
			{
				Transform child = owner.transform.MakeChild(name);
				return child.gameObject.AddComponent(t, true);
			}
			// Other engine classes get an instance from their parameterless constructor, or stay
			// null when they have none. Unity leaves an unassigned object reference null.
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor == null) return null;
			object o = ctor.Invoke(null);
			Object uo = o as Object;
			if (uo != null) uo.name = name;
			return o;
		}
	}
}
