// Stand-in for the KBEngine client plugin: the client application object (KBEngineApp.app) that
// holds the entities the server created: app, entity_uuid, entities and player().
using System.Collections.Generic;

namespace KBEngine
{
	public class KBEngineApp
	{
		public static KBEngineApp app = new KBEngineApp();

		public ulong entity_uuid;

		public Dictionary<int, Entity> entities = new Dictionary<int, Entity>();
		internal Entity playerEntity;

		public Entity player()
		{
			return playerEntity;
		}
	}
}
