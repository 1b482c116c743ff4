// Stand-in for the KBEngine client plugin: its event hub (Event). Out-events go from the plugin to
// the game: a handler is an object and the name of one of its methods, found by reflection and
// called at once with the fired arguments. In-events (game to plugin) have no sender in the game,
// so only their removal exists.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace KBEngine
{
	public class Event
	{
		class Handler
		{
			public object obj;
			public string funcname;
			public MethodInfo[] methods;
		}

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static Dictionary<string, List<Handler>> outs = new Dictionary<string, List<Handler>>();
		static Dictionary<string, List<Handler>> ins = new Dictionary<string, List<Handler>>();

		public static bool registerOut(string eventname, object obj, string funcname)
		{
			if (obj == null || string.IsNullOrEmpty(eventname) || string.IsNullOrEmpty(funcname))
				return false;
			List<MethodInfo> found = new List<MethodInfo>();
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
					if (m.Name == funcname)
						found.Add(m);
			if (found.Count == 0)
			{
				Console.WriteLine("Event::registerOut: " + obj.GetType().Name + " has no method " + funcname + " for event " + eventname);
				return false;
			}
			List<Handler> list;
			if (!outs.TryGetValue(eventname, out list))
				outs[eventname] = list = new List<Handler>();
			foreach (Handler h in list)
				if (ReferenceEquals(h.obj, obj) && h.funcname == funcname)
					return false;
			list.Add(new Handler { obj = obj, funcname = funcname, methods = found.ToArray() });
			return true;
		}

		public static bool deregisterOut(object obj)
		{
			return Remove(outs, obj);
		}

		public static bool deregisterIn(object obj)
		{
			return Remove(ins, obj);
		}

		public static void fireOut(string eventname, params object[] args)
		{
			if (args == null)
				args = new object[] { null };
			List<Handler> list;
			if (!outs.TryGetValue(eventname, out list))
				return;
			foreach (Handler h in list.ToArray())
			{
				MethodInfo m = Pick(h, args.Length);
				if (m == null)
				{
					GameServer.Report("Event::fireOut(" + eventname + "): " + h.obj.GetType().Name + "." + h.funcname + " takes no " + args.Length + " arguments");
					continue;
				}
				try
				{
					m.Invoke(h.obj, args);
				}
				catch (Exception e)
				{
					GameServer.Report("Event::fireOut(" + eventname + "): " + h.obj.GetType().Name + "." + h.funcname + " threw " + GameServer.Unwrap(e));
				}
			}
		}

		// the parameter types of the first handler of an out-event that takes argCount arguments,
		// or null; the server stand-in converts its arguments to them
		internal static Type[] ParameterTypes(string eventname, int argCount)
		{
			List<Handler> list;
			if (!outs.TryGetValue(eventname, out list))
				return null;
			foreach (Handler h in list)
			{
				MethodInfo m = Pick(h, argCount);
				if (m != null)
				{
					ParameterInfo[] ps = m.GetParameters();
					Type[] types = new Type[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						types[i] = ps[i].ParameterType;
					return types;
				}
			}
			return null;
		}

		internal static bool HasOut(string eventname)
		{
			List<Handler> list;
			return outs.TryGetValue(eventname, out list) && list.Count > 0;
		}

		static MethodInfo Pick(Handler h, int argCount)
		{
			foreach (MethodInfo m in h.methods)
				if (m.GetParameters().Length == argCount)
					return m;
			return null;
		}

		static bool Remove(Dictionary<string, List<Handler>> table, object obj)
		{
			bool removed = false;
			foreach (List<Handler> list in table.Values)
				if (list.RemoveAll(h => ReferenceEquals(h.obj, obj)) > 0)
					removed = true;
			return removed;
		}
	}
}
