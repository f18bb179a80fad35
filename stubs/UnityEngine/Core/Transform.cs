// Stand-in for Unity's Transform: hierarchy, local and world position/rotation/scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected internal Transform() { }

		internal override void ResetForClone(GameObject owner)
		{
			base.ResetForClone(owner);
			m_Parent = null;
			m_Children = new List<Transform>();
		}

		// called on a Transform subclass (RectTransform) that replaced the plain Transform of its GameObject
		internal virtual void OnReplacedTransform(Transform old) { }

		// called after the parent changed (a Transform subclass may override)
		internal virtual void OnParentChanged() { }

		// called after localPosition was set through localPosition, position or Translate (a Transform subclass may override)
		internal virtual void OnLocalPositionSet() { }

		// ---- hierarchy ----

		public Transform parent
		{
			get { CheckAlive(); return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			CheckAlive();
			if (p == m_Parent && !ReferenceEquals(p, null)) return;
			if (ReferenceEquals(p, null) && m_Parent == null) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("Cannot make a transform its own child."); return; }
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			List<Component> live = wasActive ? EngineStandIn.CollectLive(m_GameObject) : null;

			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else EngineStandIn.RemoveRoot(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else EngineStandIn.AddRoot(this);

			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				if (p != null)
				{
					Vector3 ps = p.lossyScale;
					m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else m_LocalScale = scale;
			}
			OnParentChanged();

			bool nowActive = m_GameObject.activeInHierarchy;
			if (wasActive && !nowActive) EngineStandIn.DeactivateList(live);
			else if (!wasActive && nowActive) EngineStandIn.ActivateTree(m_GameObject);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root
		{
			get
			{
				CheckAlive();
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { CheckAlive(); return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			CheckAlive();
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public Transform Find(string name)
		{
			CheckAlive();
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children)
					if (c.m_GameObject.m_Name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		[Obsolete("FindChild has been deprecated. Use Find instead")]
		public Transform FindChild(string name) { return Find(name); }

		internal List<Transform> Siblings
		{
			get { return m_Parent != null ? m_Parent.m_Children : EngineStandIn.Roots; }
		}

		public int GetSiblingIndex() { return Siblings.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings;
			s.Remove(this);
			if (index < 0) index = 0;
			if (index > s.Count) index = s.Count;
			s.Insert(index, this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		// ---- pose ----

		public Vector3 localPosition
		{
			get { CheckAlive(); return m_LocalPosition; }
			set { CheckAlive(); m_LocalPosition = value; OnLocalPositionSet(); }
		}

		public Quaternion localRotation
		{
			get { CheckAlive(); return m_LocalRotation; }
			set { CheckAlive(); m_LocalRotation = value.Normalized(); }
		}

		public Vector3 localScale
		{
			get { CheckAlive(); return m_LocalScale; }
			set { CheckAlive(); m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				CheckAlive();
				Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent != null ? m_Parent.localToWorldMatrix * m : m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get
			{
				CheckAlive();
				return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
			}
			set
			{
				CheckAlive();
				m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
				OnLocalPositionSet();
			}
		}

		public Quaternion rotation
		{
			get
			{
				CheckAlive();
				return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
			}
			set
			{
				CheckAlive();
				m_LocalRotation = (m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value).Normalized();
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				CheckAlive();
				if (m_Parent == null) return m_LocalScale;
				// Multiplies scales per axis and ignores rotation, so a rotated child under a
				// non-uniformly scaled parent gets a different value than in Unity, which derives
				// lossyScale from the world matrix.
				return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
			}
		}

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
	}
}
