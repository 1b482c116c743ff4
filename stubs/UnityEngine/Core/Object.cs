// Stand-in for the Unity engine (UnityEngine.Object): Unity's null (a destroyed object equals null), names, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value ?? ""; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool ax = Alive(x), ay = Alive(y);
			if (!ax || !ay) return ax == ay;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return Alive(exists); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, position, rotation);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.ScheduleDestroy(obj, Time.time + Math.Max(0f, t));
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!Alive(target)) return;
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (go == null && c != null) go = c.gameObject;
			if (go == null) return;
			Transform root = go.transform;
			while (root.m_parent != null) root = root.m_parent;
			SceneManagement.SceneManager.MoveToDontDestroy(root.gameObject);
		}
	}

	// Makes copies for Instantiate: the object's hierarchy with its components, references inside the copied hierarchy pointing at the copies.
	static class Cloner
	{
		static readonly Assembly s_engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcGo == null && srcComp == null)
			{
				Object copy = (Object)CopyPlain(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (srcGo == null) srcGo = srcComp.gameObject;

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = MakeShell(srcGo, map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
			{
				Component sc = pair.Key as Component;
				if (sc != null && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			}
			clone.name = srcGo.name + "(Clone)";
			Transform t = clone.transform;
			if (parent != null) t.SetParentInternal(parent, false);
			else SceneManagement.SceneManager.AddRoot(clone);
			if (placed)
			{
				t.position = position;
				t.rotation = rotation;
			}
			Engine.Activate(clone);
			if (srcComp != null) return (Object)map[srcComp];
			return clone;
		}

		static GameObject MakeShell(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, true);
			map[src] = go;
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.m_tag = src.m_tag;
			((RectTransform)go.transform).CopyFrom((RectTransform)src.transform);
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_gameObject = go;
				go.m_components.Add(nc);
				map[c] = nc;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).m_enabled = b.m_enabled;
			}
			foreach (Transform child in src.transform.m_children)
			{
				if (child.m_destroyed) continue;
				GameObject cg = MakeShell(child.gameObject, map);
				cg.transform.m_parent = go.transform;
				go.transform.m_children.Add(cg.transform);
			}
			return go;
		}

		static bool IsEngineState(FieldInfo f)
		{
			Type d = f.DeclaringType;
			return d == typeof(Object) || d == typeof(Component) || d == typeof(Behaviour) || d == typeof(MonoBehaviour);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool engineType = src.GetType().Assembly == s_engine;
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsEngineState(f) || f.IsInitOnly) continue;
					// the game's own classes: Unity copies only what it serializes (the game marks no private field [SerializeField])
					if (!engineType && !f.IsPublic && f.DeclaringType.Assembly != s_engine) continue;
					if (!engineType && f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engineType && !Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
			}
		}

		static bool Serializable(Type t)
		{
			// Any struct counts as serializable here, so a public struct field of a game component
			// is always copied. Unity copies a custom struct field only when the struct is marked
			// [Serializable] and otherwise leaves the clone's field at its default.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
			return t.Assembly == s_engine || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the clone here. Unity's serializer gives a null array or
			// List field of a game component an empty one, and a null field of a [Serializable]
			// class a new instance.
			if (v == null) return null;
			object mapped;
			// Through the map, two fields holding the same plain [Serializable] object share one
			// copy in the clone. Unity serializes such objects inline, so without
			// [SerializeReference] each field gets its own copy.
			if (map.TryGetValue(v, out mapped)) return mapped;
			// a listener on a component inside the copied hierarchy calls the copy's component, as a prefab's persistent listener does
			Delegate d = v as Delegate;
			if (d != null && d.Target != null && map.TryGetValue(d.Target, out mapped)) return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
			// likewise a listener with an argument (a lambda holding such a component): its copy holds the copy's component
			if (d != null && d.Target != null && d.Target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
				return Delegate.CreateDelegate(d.GetType(), CopyPlain(d.Target, map, depth + 1), d.Method);
			if (v is Object || v is string || v is Delegate) return v;
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (depth > 8) return v;
			Array arr = v as Array;
			if (arr != null)
			{
				Array na = (Array)arr.Clone();
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in src) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (t.Assembly == s_engine || (t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))) return CopyPlain(v, map, depth + 1);
			return v;
		}

		static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CopyPlain(object v, Dictionary<object, object> map, int depth)
		{
			object copy = s_memberwise.Invoke(v, null);
			map[v] = copy;
			for (Type t = v.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
					object fv = f.GetValue(v);
					if (fv == null) continue;
					f.SetValue(copy, CopyValue(fv, map, depth));
				}
			return copy;
		}
	}
}
