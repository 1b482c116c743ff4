// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): reads the game's Resources folder. A text file (any extension after the path)
// is a TextAsset; art, audio and prefabs are blank placeholders. `Resources.Root` (not Unity API) names the folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				byte[] b = m_bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static string s_root;
		static bool s_searched;
		static readonly Dictionary<string, Object> s_blanks = new Dictionary<string, Object>();

		/// <summary>Not Unity API: the Resources folder. Default: the first folder `001_KBEngine/Resources` found upward from the program's folder.</summary>
		public static string Root
		{
			get
			{
				if (s_root == null && !s_searched)
				{
					s_searched = true;
					for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
					{
						string p = Path.Combine(d.FullName, "001_KBEngine", "Resources");
						if (Directory.Exists(p)) { s_root = p; break; }
					}
				}
				return s_root;
			}
			set { s_root = value; s_searched = true; }
		}

		public static Object Load(string path)
		{
			return LoadText(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset ta = LoadText(path);
				if (ta != null || typeof(T) == typeof(TextAsset)) return (T)(Object)ta;
			}
			string key = typeof(T).FullName + ":" + path;
			Object blank;
			if (s_blanks.TryGetValue(key, out blank) && Object.Alive(blank)) return (T)blank;
			blank = MakeBlank(typeof(T), path);
			s_blanks[key] = blank;
			return (T)blank;
		}

		// a prefab asset: an object outside every scene; a plain asset: a new instance
		static Object MakeBlank(Type t, string path)
		{
			string name = Path.GetFileName(path);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject go = new GameObject(name, true);
				if (t == typeof(GameObject)) return go;
				return go.GetOrAdd(t);
			}
			if (t.IsAbstract) return null;
			Object o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}

		static TextAsset LoadText(string path)
		{
			string root = Root;
			if (root == null || string.IsNullOrEmpty(path)) return null;
			string full = Path.Combine(root, path.Replace('\\', '/').TrimStart('/'));
			string dir = Path.GetDirectoryName(full);
			string file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string n = Path.GetFileName(f);
				if (n.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				if (n == file || Path.GetFileNameWithoutExtension(n) == file) { found = f; break; }
			}
			if (found == null) return null;
			TextAsset ta = new TextAsset();
			ta.m_bytes = File.ReadAllBytes(found);
			ta.name = file;
			return ta;
		}

		internal static void ResetState() { s_blanks.Clear(); }
	}
}
