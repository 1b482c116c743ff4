// Stand-in for the Unity engine (UnityEngine.EventSystems and UnityEngine.UI.GraphicRaycaster): pointer events reach the handlers of an object
// when the host says so. EventSystem.Click/Press/Release (not Unity API) deliver pointer down, up and click as Unity's input module would.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class BaseEventData
	{
		internal readonly EventSystem m_eventSystem;

		public BaseEventData(EventSystem eventSystem) { m_eventSystem = eventSystem; }

		public GameObject selectedObject
		{
			get { return EventSystem.s_selected != null && EventSystem.s_selected ? EventSystem.s_selected : null; }
			set { EventSystem.s_selected = value; }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public GameObject rawPointerPress { get; set; }

		public GameObject pointerDrag { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_current;
		static GameObject s_pressed;
		static PointerEventData s_pressData;

		internal static GameObject s_selected;   // one pointer, one selection, whichever EventSystem reads it

		// the scene's event system; a blank one when the scene has none
		public static EventSystem current
		{
			get
			{
				if (Alive(s_current)) return s_current;
				foreach (GameObject root in SceneManagement.SceneManager.AllRoots())
				{
					EventSystem[] found = root.GetComponentsInChildren<EventSystem>();
					if (found.Length > 0) return s_current = found[0];
				}
				s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
				return s_current;
			}
			set { s_current = value; }
		}

		public GameObject currentSelectedGameObject { get { return Alive(s_selected) ? s_selected : null; } }

		public bool IsPointerOverGameObject(int pointerId) { return Input.PointerOver != null && Input.PointerOver.activeInHierarchy; }

		// ---- not Unity API: the host's pointer ----

		/// <summary>Pointer down and up on the object: OnPointerDown, OnPointerUp, OnPointerClick (Button.onClick) as a Unity click delivers them.</summary>
		public static void Click(GameObject go)
		{
			Press(go);
			Release(go);
		}

		/// <summary>Pointer over the object with the button down: selects it (when it is a Selectable) and calls OnPointerDown.</summary>
		public static void Press(GameObject go)
		{
			if (!Alive(go) || !Hit(go)) return;
			EventSystem es = current;
			Vector3 pos = go.transform.position;
			Input.PointerOver = go;
			Input.SetMouse(pos, true);
			PointerEventData data = new PointerEventData(es);
			data.position = pos;
			data.pressPosition = pos;
			data.pointerCurrentRaycast = new RaycastResult { gameObject = go };
			data.rawPointerPress = go;
			GameObject selectable = Handler<Selectable>(go);
			Selectable sel = selectable == null ? null : selectable.Find(typeof(Selectable)) as Selectable;
			s_selected = sel != null && sel.interactable ? selectable : null;
			GameObject down = Handler<IPointerDownHandler>(go);
			GameObject click = Handler<IPointerClickHandler>(go);
			data.pointerDrag = Handler<IDragHandler>(go);
			s_pressed = down ?? click;
			s_pressData = data;
			if (down != null)
				foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(down)) Send(() => h.OnPointerDown(data));
		}

		/// <summary>Pointer over the object with the button up: OnPointerUp on what was pressed, and OnPointerClick when released over it.</summary>
		public static void Release(GameObject go)
		{
			EventSystem es = current;
			if (Alive(go) && !Hit(go)) go = null;
			PointerEventData data = s_pressData ?? new PointerEventData(es);
			GameObject pressed = s_pressed;
			s_pressed = null;
			s_pressData = null;
			Vector3 pos = Alive(go) ? go.transform.position : Input.mousePosition;
			Input.PointerOver = Alive(go) ? go : null;
			Input.SetMouse(pos, false);
			data.position = pos;
			data.pointerCurrentRaycast = new RaycastResult { gameObject = Alive(go) ? go : null };
			GameObject up = pressed != null ? Handler<IPointerUpHandler>(pressed) : (Alive(go) ? Handler<IPointerUpHandler>(go) : null);
			if (up != null)
				foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(up)) Send(() => h.OnPointerUp(data));
			if (!Alive(go)) return;
			GameObject click = Handler<IPointerClickHandler>(go);
			if (click != null && (pressed == null || pressed == click || pressed == Handler<IPointerDownHandler>(go)))
				foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(click)) Send(() => h.OnPointerClick(data));
		}

		// the pointer over the object hits it unless its own graphic takes no raycasts, as Unity's raycaster skips such a graphic
		static bool Hit(GameObject go)
		{
			Graphic g = go.Find(typeof(Graphic)) as Graphic;
			return g == null || g.raycastTarget;
		}

		static void Send(System.Action a)
		{
			try { a(); }
			catch (System.Exception e) { Debug.LogException(e); }
		}

		// the nearest object, from go up to its root, with an active and enabled component of type T (as Unity's ExecuteEvents.GetEventHandler)
		static GameObject Handler<T>(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.m_parent)
				if (Handlers<T>(t.m_gameObject).Count > 0) return t.m_gameObject;
			return null;
		}

		static List<T> Handlers<T>(GameObject go)
		{
			var list = new List<T>();
			if (!go.activeInHierarchy) return list;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || !(c is T)) continue;
				Behaviour b = c as Behaviour;
				if (b != null && !b.enabled) continue;
				list.Add((T)(object)c);
			}
			return list;
		}

		internal static void ResetState()
		{
			s_current = null;
			s_selected = null;
			s_pressed = null;
			s_pressData = null;
		}
	}
}

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
		// reports the object under the pointer (Input.PointerOver) when it is a graphic of this raycaster's canvas that takes raycasts
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			GameObject go = Input.PointerOver;
			if (go == null || !go.activeInHierarchy) return;
			Graphic g = go.Find(typeof(Graphic)) as Graphic;
			if (g == null || !g.enabled || !g.raycastTarget) return;
			for (Transform t = go.transform; t != null; t = t.m_parent)
				if (t == transform) { resultAppendList.Add(new RaycastResult { gameObject = go }); return; }
		}
	}
}
