// Stand-in for the Unity engine (UnityEngine.Camera, Physics, Ray, RaycastHit): world and screen coordinates are the same (an identity camera);
// a raycast hits the object the host says the pointer is over (Input.PointerOver, not Unity API).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera s_made;
		static Camera s_main;

		Rect m_rect = new Rect(0f, 0f, 1f, 1f);

		// the enabled camera tagged MainCamera; a blank one when the scene has none
		public static Camera main
		{
			get
			{
				if (Alive(s_main) && s_main != s_made && s_main.enabled && s_main.gameObject.activeInHierarchy && s_main.gameObject.tag == "MainCamera") return s_main;
				foreach (GameObject root in SceneManagement.SceneManager.AllRoots())
				{
					Camera c = Search(root.transform);
					if (c != null) return s_main = c;
				}
				if (!Alive(s_made))
				{
					GameObject go = new GameObject("Main Camera");
					go.tag = "MainCamera";
					s_made = go.AddComponent<Camera>();
				}
				return s_main = s_made;
			}
		}

		static Camera Search(Transform t)
		{
			GameObject go = t.m_gameObject;
			if (!go.m_activeSelf) return null;
			if (go.tag == "MainCamera")
			{
				Camera c = go.Find(typeof(Camera)) as Camera;
				if (c != null && c.enabled) return c;
			}
			foreach (Transform ch in t.m_children)
			{
				Camera c = Search(ch);
				if (c != null) return c;
			}
			return null;
		}

		public Rect rect
		{
			get { return m_rect; }
			set { m_rect = value; }
		}

		public float orthographicSize { get; set; } = 5f;

		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, -1000f), Vector3.forward);
		}

		internal static void ResetState() { s_made = null; s_main = null; }
	}

	public struct Ray
	{
		Vector3 m_origin;
		Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_origin = origin;
			m_direction = direction.normalized;
		}

		public override string ToString() { return "Origin: " + m_origin + ", Dir: " + m_direction; }
	}

	public struct RaycastHit
	{
		internal Transform m_transform;

		public Transform transform { get { return m_transform; } }
	}

	public static class Physics
	{
		// hits the object under the pointer (Input.PointerOver) when its layer is in the mask; a UI
		// element (a graphic or a control) has no collider, so it is never hit
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			GameObject go = Input.PointerOver;
			if (go == null || !go.activeInHierarchy) return false;
			if (((1 << (go.layer & 31)) & layerMask) == 0) return false;
			if (go.Find(typeof(EventSystems.UIBehaviour)) != null) return false;
			hitInfo.m_transform = go.transform;
			return true;
		}
	}
}
