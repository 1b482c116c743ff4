// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform, Space): the named hierarchy and stored positions, rotations, scales and rect values; nothing is laid out or drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_children.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			SetParentInternal(parent, worldPositionStays);
		}

		internal void SetParentInternal(Transform parent, bool worldPositionStays)
		{
			if (parent != null && parent.m_destroyed) parent = null;
			if (parent == m_parent && (parent != null || SceneManagement.SceneManager.IsRoot(m_gameObject))) return;
			for (Transform t = parent; t != null; t = t.m_parent)
				if (t == this) { Debug.LogError("Cannot make '" + name + "' a child of itself."); return; }
			bool wasActive = m_gameObject.activeInHierarchy;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = LossyScale();
			SceneManagement.Scene scene = SceneOfRoot();
			if (m_parent != null) m_parent.m_children.Remove(this);
			else SceneManagement.SceneManager.RemoveRoot(m_gameObject);
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
			else
			{
				m_gameObject.m_scene = scene;
				SceneManagement.SceneManager.AddRoot(m_gameObject, scene);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = parent == null ? new Vector3(1f, 1f, 1f) : parent.LossyScale();
				m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (wasActive != m_gameObject.activeInHierarchy) Engine.Activate(m_gameObject);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal SceneManagement.Scene SceneOfRoot()
		{
			Transform t = this;
			while (t.m_parent != null) t = t.m_parent;
			return t.m_gameObject.m_scene;
		}

		// a missing child is made blank, as if the scene held it; a copy made at run time ("(Clone)")
		// is never scene content, so a missing one is null
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = t.FindExisting(part);
				if (next == null && part.EndsWith("(Clone)")) return null;
				// A missing child whose name does not end in "(Clone)" is created blank here,
				// where Unity's Find returns null.
				if (next == null) next = t.MakeChild(part);
				t = next;
			}
			return t;
		}

		internal Transform FindExisting(string childName)
		{
			foreach (Transform c in m_children)
				if (!c.m_destroyed && c.m_gameObject.name == childName) return c;
			return null;
		}

		internal Transform MakeChild(string childName)
		{
			GameObject go = new GameObject(childName, true);
			Transform t = go.transform;
			t.m_parent = this;
			m_children.Add(t);
			return t;
		}

		public Transform GetChild(int index)
		{
			if (index < 0) throw new IndexOutOfRangeException("Transform child out of bounds");
			while (m_children.Count <= index) MakeChild("Child" + m_children.Count);
			return m_children[index];
		}

		public int GetSiblingIndex()
		{
			if (m_parent != null) return m_parent.m_children.IndexOf(this);
			return SceneManagement.SceneManager.RootIndex(m_gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null) { SceneManagement.SceneManager.SetRootIndex(m_gameObject, index); return; }
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		// ---- space ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Vector3 forward
		{
			get { return Quaternion.Rotate(rotation, Vector3.forward); }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Rotate(m_localRotation, Mul(m_localScale, position)) + m_localPosition;
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
			p = Quaternion.Rotate(Inverse(m_localRotation), p - m_localPosition);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}

		/// <summary>
		/// Multiplies local scales axis by axis up the parent chain and ignores rotation, unlike
		/// Unity's lossyScale, which under rotated, unevenly scaled parents is not this plain
		/// product.
		/// </summary>
		internal Vector3 LossyScale()
		{
			Vector3 s = m_localScale;
			return m_parent == null ? s : Mul(m_parent.LossyScale(), s);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position = position + translation;
			else position = position + Quaternion.Rotate(rotation, translation);
		}
	}

	// Every GameObject of the stand-in carries a RectTransform, so UI code finds one wherever it looks.
	// anchoredPosition is the local position's x/y (as with anchors at the parent's centre); sizes are stored only.
	public sealed class RectTransform : Transform
	{
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		internal void CopyFrom(RectTransform o)
		{
			m_localPosition = o.m_localPosition;
			m_localRotation = o.m_localRotation;
			m_localScale = o.m_localScale;
			m_sizeDelta = o.m_sizeDelta;
			m_pivot = o.m_pivot;
			m_anchorMin = o.m_anchorMin;
			m_anchorMax = o.m_anchorMax;
		}

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_localPosition.x, m_localPosition.y); }
			set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { m_pivot = value; }
		}

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set { m_anchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { m_anchorMax = value; }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 max = offsetMax;
				m_sizeDelta = max - value;
				anchoredPosition = value + Vector2.Scale(m_sizeDelta, m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 min = offsetMin;
				m_sizeDelta = value - min;
				anchoredPosition = min + Vector2.Scale(m_sizeDelta, m_pivot);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 size = m_sizeDelta;
				RectTransform p = m_parent as RectTransform;
				if (p != null && (m_anchorMin != m_anchorMax))
				{
					Rect pr = p.rect;
					Vector2 ps = new Vector2(pr.width, pr.height);
					size = size + Vector2.Scale(ps, m_anchorMax - m_anchorMin);
				}
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}
	}
}
