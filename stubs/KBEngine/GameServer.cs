// Stand-in for the game server: in-process, no socket and no game rules. It creates the entities
// (the player from the login script login.json, others on request), sets their properties, calls
// their server-to-client methods and fires the plugin's out-events; it prints every request the
// client sends, keeps it in Received, and answers none of them by itself.
//
// Values. A JSON value is converted to the type the receiving method parameter or the entity
// definition (EntityDefs) declares: int, uint, ulong, byte, float, string, bool, Vector2 ([x, y]),
// Dictionary<string, object> ({...}), List<object> ([...]), an entity (its id).
// Where no type is declared (inside a Dictionary or List, an object parameter, an undefined
// property) a JSON integer is an int (a long beyond int), a fraction a float, [...] a List<object>,
// {...} a Dictionary<string, object>. Any other type is written as a string "<number>:<type>",
// type one of byte sbyte short ushort int uint long ulong float double:
//     {"id": "10001:ulong", "canUse": "1:byte"}
//
// Commands (Command; the leading word "server" is optional):
//     call [<entityId>] <method> [<JSON array of arguments>]   the player by default
//     set [<entityId>] <property> <JSON value>                 a bare word is a string
//     event <name> [<JSON array of arguments>]                 a plugin out-event
//     enter <entityId> <Class> [<JSON object of properties>]   another entity enters the world
//     leave <entityId>                                         an entity leaves the world
//     login [<account>]                                        log in with the login script
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace KBEngine
{
	public static class GameServer
	{
		// a request the client sent: Kind "base" or "cell", the sending entity, the method, the arguments
		public class Request
		{
			public string Kind;
			public int EntityId;
			public string Method;
			public object[] Args;

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(Method).Append('(');
				for (int i = 0; i < Args.Length; i++)
				{
					if (i > 0) sb.Append(", ");
					Format(sb, Args[i]);
				}
				return sb.Append(')').ToString();
			}
		}

		// every request received, oldest first
		public static readonly List<Request> Received = new List<Request>();
		// every failure reported (a client method that threw, a malformed command, ...)
		public static readonly List<string> Errors = new List<string>();
		// the login script; when null, KBEngine/login.json beside the program or stubs/KBEngine/login.json
		// in a folder above the program or the working directory
		public static string LoginScriptPath;

		const string DefaultClass = "Avatar";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static Entity Player
		{
			get { return KBEngineApp.app.playerEntity; }
		}

		public static Entity FindEntity(int id)
		{
			Entity e;
			KBEngineApp.app.entities.TryGetValue(id, out e);
			return e;
		}

		// forgets every entity and request, without calling into the game
		public static void Reset()
		{
			KBEngineApp.app.entities.Clear();
			KBEngineApp.app.playerEntity = null;
			KBEngineApp.app.entity_uuid = 0;
			Received.Clear();
			Errors.Clear();
		}

		#region login

		// Logs the account in: creates the player entity of class Avatar with the "properties" of the
		// login script (its name and nameB are the account, when one is given), calls __init__ and
		// onEnterWorld, fires the out-event onEnterWorld, then goes through the script's "calls" in
		// order: ["method", args...] calls a method of the player, {"property": value, ...} sets
		// properties as SetProperty does. Returns the player, or null when it can't be created.
		public static Entity Login(string account)
		{
			string path = FindLoginScript();
			if (path == null)
			{
				Report("login: no login script found (login.json)");
				return null;
			}
			return LoginWith(account, File.ReadAllText(path));
		}

		// as Login, with the login script given as JSON text
		public static Entity LoginWith(string account, string scriptJson)
		{
			JsonElement script;
			try
			{
				script = JsonDocument.Parse(scriptJson, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
			}
			catch (Exception e)
			{
				Report("login: the login script is not JSON: " + e.Message);
				return null;
			}
			JsonElement v;
			int id = script.TryGetProperty("id", out v) ? v.GetInt32() : 1;
			string className = script.TryGetProperty("class", out v) ? v.GetString() : DefaultClass;
			Dictionary<string, object> props = new Dictionary<string, object>();
			if (script.TryGetProperty("properties", out v))
				foreach (JsonProperty p in v.EnumerateObject())
					props[p.Name] = p.Value;
			if (!string.IsNullOrEmpty(account))
			{
				props["name"] = account;
				props["nameB"] = account;
			}

			Entity old = Player;
			if (old != null)
				Leave(old.id);
			KBEngineApp.app.entity_uuid = script.TryGetProperty("entityUUID", out v) ? v.GetUInt64() : 1UL;

			string error;
			Entity player = Create(id, className, props, true, out error);
			if (player == null)
				return null;

			if (script.TryGetProperty("calls", out v))
				foreach (JsonElement call in v.EnumerateArray())
				{
					if (call.ValueKind == JsonValueKind.Object)
					{
						foreach (JsonProperty p in call.EnumerateObject())
							SetProperty(player.id, p.Name, p.Value);
						continue;
					}
					if (call.ValueKind != JsonValueKind.Array || call.GetArrayLength() == 0 || call[0].ValueKind != JsonValueKind.String)
					{
						Report("login: a call is neither [\"method\", args...] nor {\"property\": value, ...}: " + call.GetRawText());
						continue;
					}
					List<object> args = new List<object>();
					int i = 0;
					foreach (JsonElement a in call.EnumerateArray())
						if (i++ > 0)
							args.Add(a);
					CallEntity(player.id, call[0].GetString(), args.ToArray());
				}
			return player;
		}

		static string FindLoginScript()
		{
			if (LoginScriptPath != null)
				return File.Exists(LoginScriptPath) ? LoginScriptPath : null;
			string beside = Path.Combine(AppContext.BaseDirectory, "KBEngine", "login.json");
			if (File.Exists(beside))
				return beside;
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "stubs", "KBEngine", "login.json");
					if (File.Exists(p))
						return p;
				}
			return null;
		}

		#endregion

		#region entities entering and leaving

		// Another entity enters the world: an entity of the class (KBEngine.<className>, e.g. Avatar)
		// with that id and those properties; __init__ and onEnterWorld are called and the out-event
		// onEnterWorld fired. A property an entity is created with calls no set_<prop>; a later
		// SetProperty does. Returns null, or what went wrong.
		public static string Enter(int id, string className, IDictionary<string, object> properties)
		{
			string error;
			Create(id, className, properties, false, out error);
			return error;
		}

		// as Enter, with the properties as a JSON object (or null)
		public static string Enter(int id, string className, string propertiesJson)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			if (!string.IsNullOrWhiteSpace(propertiesJson))
			{
				JsonElement json;
				string error = ParseJson(propertiesJson, out json);
				if (error != null)
					return Report("enter: " + error);
				if (json.ValueKind != JsonValueKind.Object)
					return Report("enter: the properties are not a JSON object");
				foreach (JsonProperty p in json.EnumerateObject())
					props[p.Name] = p.Value;
			}
			return Enter(id, className, props);
		}

		// An entity leaves the world: the out-event onLeaveWorld is fired, then its onDestroy is
		// called and it is forgotten. Returns null, or what went wrong.
		public static string Leave(int id)
		{
			Entity e = FindEntity(id);
			if (e == null)
				return Report("leave: no entity " + id);
			e.inWorld = false;
			Event.fireOut("onLeaveWorld", e);
			try
			{
				e.onDestroy();
			}
			catch (Exception ex)
			{
				Report(e.GetType().Name + ".onDestroy threw " + Unwrap(ex));
			}
			KBEngineApp.app.entities.Remove(id);
			if (KBEngineApp.app.playerEntity == e)
				KBEngineApp.app.playerEntity = null;
			return null;
		}

		static Entity Create(int id, string className, IDictionary<string, object> properties, bool isPlayer, out string error)
		{
			error = null;
			if (FindEntity(id) != null)
			{
				error = Report("enter: entity " + id + " exists already");
				return null;
			}
			Type type = FindEntityClass(className);
			if (type == null)
			{
				error = Report("enter: no entity class " + className);
				return null;
			}
			Entity e = (Entity)Activator.CreateInstance(type);
			e.id = id;
			foreach (KeyValuePair<string, Type> def in EntityDefs.Avatar)
				e.properties[def.Key] = EntityDefs.DefaultOf(def.Value);

			if (properties != null)
				foreach (KeyValuePair<string, object> p in properties)
				{
					try
					{
						e.properties[p.Key] = ToProperty(e, p.Key, p.Value);
					}
					catch (Exception ex)
					{
						Report("enter: property " + p.Key + ": " + Unwrap(ex));
					}
				}

			KBEngineApp.app.entities[id] = e;
			if (isPlayer)
				KBEngineApp.app.playerEntity = e;

			try
			{
				e.__init__();
			}
			catch (Exception ex)
			{
				Report(type.Name + ".__init__ threw " + Unwrap(ex));
			}
			e.inWorld = true;
			try
			{
				e.onEnterWorld();
			}
			catch (Exception ex)
			{
				Report(type.Name + ".onEnterWorld threw " + Unwrap(ex));
			}
			Event.fireOut("onEnterWorld", e);
			return e;
		}

		static Type FindEntityClass(string className)
		{
			string full = className.Contains(".") ? className : "KBEngine." + className;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(full, false);
				if (t != null && typeof(Entity).IsAssignableFrom(t) && !t.IsAbstract)
					return t;
			}
			return null;
		}

		#endregion

		#region calls, properties and events

		// Calls a method of an entity by name, as the server does, with the arguments converted to
		// the types it declares. Returns null, or what went wrong.
		public static string CallEntity(int entityId, string method, params object[] args)
		{
			Entity e = FindEntity(entityId);
			if (e == null)
				return Report("call " + method + ": no entity " + entityId);
			if (args == null)
				args = new object[0];
			string lastError = null;
			foreach (MethodInfo m in e.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.Name != method)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				int required = 0;
				foreach (ParameterInfo p in ps)
					if (!p.IsOptional)
						required++;
				if (args.Length < required || args.Length > ps.Length)
				{
					lastError = method + " takes " + ps.Length + " arguments, not " + args.Length;
					continue;
				}
				object[] values = new object[ps.Length];
				try
				{
					for (int i = 0; i < ps.Length; i++)
						values[i] = i < args.Length ? ToType(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
				}
				catch (Exception ex)
				{
					lastError = method + ": " + Unwrap(ex);
					continue;
				}
				Console.WriteLine("server -> " + new Request { Method = method, Args = values });
				try
				{
					m.Invoke(e, values);
				}
				catch (Exception ex)
				{
					return Report(e.GetType().Name + "." + method + " threw " + Unwrap(ex));
				}
				return null;
			}
			return Report("call: " + (lastError ?? e.GetType().Name + " has no public method " + method));
		}

		// calls a method of the player
		public static string CallPlayer(string method, params object[] args)
		{
			if (Player == null)
				return Report("call " + method + ": no player");
			return CallEntity(Player.id, method, args);
		}

		// Sets a property of an entity, as the server does: the value is boxed as the entity
		// definition says, then the entity's set_<name>(object old) is called where it has one.
		public static string SetProperty(int entityId, string name, object value)
		{
			Entity e = FindEntity(entityId);
			if (e == null)
				return Report("set " + name + ": no entity " + entityId);
			object old = e.getDefinedProperty(name);
			try
			{
				e.properties[name] = ToProperty(e, name, value);
			}
			catch (Exception ex)
			{
				return Report("set " + name + ": " + Unwrap(ex));
			}
			return CallSetter(e, name, old);
		}

		// sets a property of the player
		public static string SetProperty(string name, object value)
		{
			if (Player == null)
				return Report("set " + name + ": no player");
			return SetProperty(Player.id, name, value);
		}

		// Fires a plugin out-event; the arguments are converted to the types of its handler's
		// parameters (an entity is given by its id).
		public static string FireEvent(string eventName, params object[] args)
		{
			if (args == null)
				args = new object[0];
			Type[] types = Event.ParameterTypes(eventName, args.Length);
			if (types == null && !Event.HasOut(eventName))
				return Report("event: nothing handles " + eventName);
			if (types == null)
				return Report("event: no handler of " + eventName + " takes " + args.Length + " arguments");
			object[] values = new object[args.Length];
			try
			{
				for (int i = 0; i < args.Length; i++)
					values[i] = ToType(args[i], types[i]);
			}
			catch (Exception ex)
			{
				return Report("event " + eventName + ": " + Unwrap(ex));
			}
			int before = Errors.Count;
			Console.WriteLine("server -> event " + new Request { Method = eventName, Args = values });
			Event.fireOut(eventName, values);
			return Errors.Count > before ? Errors[Errors.Count - 1] : null;
		}

		static object ToProperty(Entity e, string name, object value)
		{
			Type t;
			if (!EntityDefs.Avatar.TryGetValue(name, out t))
			{
				object current = e.getDefinedProperty(name);
				t = current != null ? current.GetType() : typeof(object);
			}
			return ToType(value, t);
		}

		static string CallSetter(Entity e, string name, object old)
		{
			MethodInfo setter = e.GetType().GetMethod("set_" + name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(object) }, null);
			if (setter == null)
				return null;
			if (old == null)
			{
				Type t;
				if (EntityDefs.Avatar.TryGetValue(name, out t))
					old = EntityDefs.DefaultOf(t);
			}
			try
			{
				setter.Invoke(e, new object[] { old });
			}
			catch (Exception ex)
			{
				return Report(e.GetType().Name + ".set_" + name + " threw " + Unwrap(ex));
			}
			return null;
		}

		#endregion

		#region requests from the client

		internal static void Receive(string kind, Entity sender, string method, object[] args)
		{
			Request r = new Request { Kind = kind, EntityId = sender.id, Method = method, Args = args ?? new object[0] };
			Received.Add(r);
			Console.WriteLine("server <- " + r);
		}

		#endregion

		#region commands

		// Runs one command line of the start program (see the top of this file). Returns null, or
		// the error, which is also printed; it never throws.
		public static string Command(string line)
		{
			try
			{
				string rest = (line ?? "").Trim();
				string word = Next(ref rest);
				if (word == "server")
					word = Next(ref rest);
				int id;
				switch (word)
				{
					case "call":
					{
						id = Player != null ? Player.id : 0;
						string method = Next(ref rest);
						int given;
						if (int.TryParse(method, NumberStyles.Integer, Inv, out given))
						{
							id = given;
							method = Next(ref rest);
						}
						if (method == "")
							return Report("usage: server call [<entityId>] <method> [<JSON array>]");
						object[] args;
						string error = ParseArgs(rest, out args);
						if (error != null)
							return Report("call " + method + ": " + error);
						return CallEntity(id, method, args);
					}
					case "set":
					{
						id = Player != null ? Player.id : 0;
						string name = Next(ref rest);
						int given;
						if (int.TryParse(name, NumberStyles.Integer, Inv, out given))
						{
							id = given;
							name = Next(ref rest);
						}
						if (name == "" || rest == "")
							return Report("usage: server set [<entityId>] <property> <JSON value>");
						JsonElement json;
						object value = ParseJson(rest, out json) == null ? (object)json : rest;
						return SetProperty(id, name, value);
					}
					case "event":
					{
						string name = Next(ref rest);
						if (name == "")
							return Report("usage: server event <name> [<JSON array>]");
						object[] args;
						string error = ParseArgs(rest, out args);
						if (error != null)
							return Report("event " + name + ": " + error);
						return FireEvent(name, args);
					}
					case "enter":
					{
						string idText = Next(ref rest);
						string className = Next(ref rest);
						if (!int.TryParse(idText, NumberStyles.Integer, Inv, out id) || className == "")
							return Report("usage: server enter <entityId> <Class> [<JSON object>]");
						return Enter(id, className, rest);
					}
					case "leave":
					{
						string idText = Next(ref rest);
						if (!int.TryParse(idText, NumberStyles.Integer, Inv, out id) || rest != "")
							return Report("usage: server leave <entityId>");
						return Leave(id);
					}
					case "login":
						return Login(rest) != null ? null : Report("login failed");
					default:
						return Report("unknown server command '" + word + "' (call, set, event, enter, leave, login)");
				}
			}
			catch (Exception e)
			{
				return Report("command failed: " + Unwrap(e));
			}
		}

		static string Next(ref string rest)
		{
			rest = rest.TrimStart();
			int i = 0;
			while (i < rest.Length && !char.IsWhiteSpace(rest[i]))
				i++;
			string word = rest.Substring(0, i);
			rest = rest.Substring(i).Trim();
			return word;
		}

		static string ParseArgs(string text, out object[] args)
		{
			args = new object[0];
			if (text == "")
				return null;
			JsonElement json;
			string error = ParseJson(text, out json);
			if (error != null)
				return error;
			if (json.ValueKind != JsonValueKind.Array)
				return "the arguments are not a JSON array";
			List<object> list = new List<object>();
			foreach (JsonElement a in json.EnumerateArray())
				list.Add(a);
			args = list.ToArray();
			return null;
		}

		static string ParseJson(string text, out JsonElement json)
		{
			json = default(JsonElement);
			try
			{
				json = JsonDocument.Parse(text).RootElement;
				return null;
			}
			catch (JsonException e)
			{
				return "not JSON: " + e.Message;
			}
		}

		#endregion

		#region value conversion

		static readonly Dictionary<string, Type> Suffixes = new Dictionary<string, Type>
		{
			{ "byte", typeof(byte) }, { "sbyte", typeof(sbyte) }, { "short", typeof(short) }, { "ushort", typeof(ushort) },
			{ "int", typeof(int) }, { "uint", typeof(uint) }, { "long", typeof(long) }, { "ulong", typeof(ulong) },
			{ "float", typeof(float) }, { "double", typeof(double) },
		};

		// converts a JSON value (JsonElement) or a CLR value to the type t
		public static object ToType(object value, Type t)
		{
			if (value is JsonElement)
				return FromJson((JsonElement)value, t);
			if (t == typeof(object))
				return value is string ? Typed((string)value) : value;
			if (value == null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(value))
				return value;
			if (value is string)
				value = Typed((string)value);
			if (IsNumeric(t) && value is IConvertible && !(value is bool))
			{
				if (value is string)
					return ParseNumber((string)value, t);
				return Convert.ChangeType(value, t, Inv);
			}
			if (t == typeof(string))
				return Convert.ToString(value, Inv);
			if (typeof(Entity).IsAssignableFrom(t) && IsNumeric(value.GetType()))
				return EntityById(Convert.ToInt32(value, Inv), t);
			if (t == typeof(UnityEngine.Vector2) && value is IList && ((IList)value).Count == 2)
			{
				IList xy = (IList)value;
				return new UnityEngine.Vector2((float)ToType(xy[0], typeof(float)), (float)ToType(xy[1], typeof(float)));
			}
			throw new FormatException("can't make a " + t.Name + " of " + value.GetType().Name + " " + value);
		}

		static object FromJson(JsonElement e, Type t)
		{
			if (t == typeof(object))
				return Natural(e);
			if (IsNumeric(t))
			{
				if (e.ValueKind == JsonValueKind.Number)
					return ParseNumber(e.GetRawText(), t);
				if (e.ValueKind == JsonValueKind.String)
					return ToType(e.GetString(), t);
			}
			else if (t == typeof(string))
			{
				if (e.ValueKind == JsonValueKind.String)
					return e.GetString();
				if (e.ValueKind == JsonValueKind.Null)
					return null;
				return e.GetRawText();
			}
			else if (t == typeof(bool))
			{
				if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
					return e.GetBoolean();
				if (e.ValueKind == JsonValueKind.Number)
					return e.GetRawText() != "0";
			}
			else if (t == typeof(UnityEngine.Vector2))
			{
				if (e.ValueKind == JsonValueKind.Array && e.GetArrayLength() == 2)
					return new UnityEngine.Vector2((float)FromJson(e[0], typeof(float)), (float)FromJson(e[1], typeof(float)));
				JsonElement x, y;
				if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("x", out x) && e.TryGetProperty("y", out y))
					return new UnityEngine.Vector2((float)FromJson(x, typeof(float)), (float)FromJson(y, typeof(float)));
			}
			else if (typeof(Entity).IsAssignableFrom(t))
			{
				if (e.ValueKind == JsonValueKind.Number)
					return EntityById(e.GetInt32(), t);
				if (e.ValueKind == JsonValueKind.Null)
					return null;
			}
			else if (t.IsAssignableFrom(typeof(Dictionary<string, object>)) && e.ValueKind == JsonValueKind.Object)
				return Natural(e);
			else if (t.IsAssignableFrom(typeof(List<object>)) && e.ValueKind == JsonValueKind.Array)
				return Natural(e);
			else if (t == typeof(object[]) && e.ValueKind == JsonValueKind.Array)
				return ((List<object>)Natural(e)).ToArray();
			else if (e.ValueKind == JsonValueKind.Null && !t.IsValueType)
				return null;
			throw new FormatException("can't make a " + t.Name + " of " + e.GetRawText());
		}

		// a JSON value where no type is declared
		static object Natural(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = Natural(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement a in e.EnumerateArray())
						list.Add(Natural(a));
					return list;
				case JsonValueKind.String:
					return Typed(e.GetString());
				case JsonValueKind.Number:
					int i;
					long l;
					if (int.TryParse(e.GetRawText(), NumberStyles.Integer, Inv, out i))
						return i;
					if (long.TryParse(e.GetRawText(), NumberStyles.Integer, Inv, out l))
						return l;
					return float.Parse(e.GetRawText(), NumberStyles.Float, Inv);
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		// "<number>:<type>" as that type; any other string as it is
		static object Typed(string s)
		{
			int colon = s.LastIndexOf(':');
			Type t;
			if (colon <= 0 || !Suffixes.TryGetValue(s.Substring(colon + 1), out t))
				return s;
			try
			{
				return ParseNumber(s.Substring(0, colon), t);
			}
			catch (FormatException)
			{
				return s;
			}
			catch (OverflowException)
			{
				return s;
			}
		}

		static object ParseNumber(string text, Type t)
		{
			if (t == typeof(float))
				return float.Parse(text, NumberStyles.Float, Inv);
			if (t == typeof(double))
				return double.Parse(text, NumberStyles.Float, Inv);
			decimal d = decimal.Parse(text, NumberStyles.Float, Inv);
			if (d != decimal.Truncate(d))
				throw new FormatException(text + " is not a whole number for " + t.Name);
			return Convert.ChangeType(d, t, Inv);
		}

		static bool IsNumeric(Type t)
		{
			return t == typeof(int) || t == typeof(uint) || t == typeof(long) || t == typeof(ulong)
				|| t == typeof(short) || t == typeof(ushort) || t == typeof(byte) || t == typeof(sbyte)
				|| t == typeof(float) || t == typeof(double);
		}

		static object EntityById(int id, Type t)
		{
			Entity e = FindEntity(id);
			if (e == null)
				throw new FormatException("no entity " + id);
			if (!t.IsInstanceOfType(e))
				throw new FormatException("entity " + id + " is no " + t.Name);
			return e;
		}

		#endregion

		#region printing

		internal static string Report(string message)
		{
			Errors.Add(message);
			Console.WriteLine("server: " + message);
			return message;
		}

		// the message of an exception; with the stack when it comes from the game's code
		internal static string Unwrap(Exception e)
		{
			bool fromGame = false;
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
				fromGame = true;
			}
			return e.GetType().Name + ": " + e.Message + (fromGame && e.StackTrace != null ? "\n" + e.StackTrace : "");
		}

		static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"').Append(s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n")).Append('"');
		}

		static void Format(StringBuilder sb, object v)
		{
			if (v == null)
				sb.Append("null");
			else if (v is string)
				Quote(sb, (string)v);
			else if (v is bool)
				sb.Append((bool)v ? "true" : "false");
			else if (v is Entity)
				sb.Append(((Entity)v).GetType().Name).Append('#').Append(((Entity)v).id);
			else if (v is UnityEngine.Vector2)
				sb.Append('[').Append(((UnityEngine.Vector2)v).x.ToString(Inv)).Append(", ").Append(((UnityEngine.Vector2)v).y.ToString(Inv)).Append(']');
			else if (v is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in (IDictionary)v)
				{
					if (!first) sb.Append(", ");
					first = false;
					Quote(sb, kv.Key.ToString());
					sb.Append(": ");
					Format(sb, kv.Value);
				}
				sb.Append('}');
			}
			else if (v is IList)
			{
				sb.Append('[');
				bool first = true;
				foreach (object a in (IList)v)
				{
					if (!first) sb.Append(", ");
					first = false;
					Format(sb, a);
				}
				sb.Append(']');
			}
			else if (v is IFormattable)
				sb.Append(((IFormattable)v).ToString(null, Inv));
			else
				sb.Append(v);
		}

		#endregion
	}
}
