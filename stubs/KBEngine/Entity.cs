// Stand-in for the KBEngine client plugin: the entity base class the game's entities derive from,
// with the members the game calls. The in-process game-server stand-in (GameServer) fills it.
using System.Collections.Generic;

namespace KBEngine
{
	public class Entity
	{
		public int id;
		public bool inWorld;
		public object renderObj;

		// property name -> value, boxed as the type the entity definition gives it (EntityDefs)
		internal Dictionary<string, object> properties = new Dictionary<string, object>();

		public virtual void __init__()
		{
		}

		public virtual void onDestroy()
		{
		}

		public virtual void onEnterWorld()
		{
		}

		public bool isPlayer()
		{
			return KBEngineApp.app.playerEntity == this;
		}

		public object getDefinedProperty(string name)
		{
			object value;
			if (properties.TryGetValue(name, out value))
				return value;
			return null;
		}

		public void baseCall(string methodname, params object[] arguments)
		{
			GameServer.Receive("base", this, methodname, arguments);
		}

		public void cellCall(string methodname, params object[] arguments)
		{
			GameServer.Receive("cell", this, methodname, arguments);
		}
	}
}
