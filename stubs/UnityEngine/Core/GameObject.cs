// Stand-in for Unity's UnityEngine.GameObject: components, activation, tags, layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each game object's components in one list, with its Transform built into slot 0 on
	/// normal construction, and answers component lookups, activation, messages and Find by walking
	/// that list and the Transform parent chain.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal int m_Layer;
		internal string m_Tag = "Untagged";
		internal bool m_IsAsset;
		internal bool m_InScene;
		internal bool m_DontDestroyOnLoad;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name ?? "";
			Transform t = new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			if (EngineStandIn.BuildingAsset > 0) m_IsAsset = true;
			else EngineStandIn.RegisterGameObject(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components != null)
				foreach (Type type in components)
					AddComponent(type);
		}

		// for Instantiate: no Transform yet, not registered
		internal GameObject(GameObject source, bool forClone)
		{
		}

		public Transform transform
		{
			get { CheckAlive(); return (Transform)m_Components[0]; }
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_Components.Count == 0) return false;
				for (Transform t = (Transform)m_Components[0]; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here, unlike Unity, which logs an error and rejects a layer
			// outside the range 0 to 31.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here, unlike Unity, which throws when the tag is not defined
			// in the project's tag list.
			set { m_Tag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value)
		{
			CheckAlive();
			if (m_ActiveSelf == value) return;
			if (value)
			{
				m_ActiveSelf = true;
				EngineStandIn.ActivateTree(this);
			}
			else
			{
				List<Component> live = EngineStandIn.CollectLive(this);
				m_ActiveSelf = false;
				EngineStandIn.DeactivateList(live);
			}
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			CheckAlive();
			if (componentType == typeof(Transform)) return transform;
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)attr;
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && req != componentType && GetComponent(req) == null && !req.IsAbstract && !req.IsInterface)
						AddComponent(req);
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
				return ReplaceTransform(componentType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (m_InScene) EngineStandIn.ComponentAdded(c);
			return c;
		}

		Transform ReplaceTransform(Type type)
		{
			Transform old = (Transform)m_Components[0];
			if (type.IsInstanceOfType(old)) return old;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_GameObject = this;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			t.m_Children.AddRange(old.m_Children);
			foreach (Transform child in t.m_Children) child.m_Parent = t;
			old.m_Children.Clear();
			if (old.m_Parent != null)
			{
				int i = old.m_Parent.m_Children.IndexOf(old);
				old.m_Parent.m_Children[i] = t;
			}
			else EngineStandIn.ReplaceRoot(old, t);
			m_Components[0] = t;
			old.m_Parent = null;
			old.m_Destroyed = true;
			t.OnReplacedTransform(old);
			return t;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			CheckAlive();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			CollectComponents(typeof(T), list, false, true);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			CollectComponents(typeof(T), results, false, true);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectComponents(type, list, true, includeInactive);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectComponents(typeof(T), list, true, includeInactive);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectComponents(typeof(T), results, true, includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectComponents(type, list, true, includeInactive);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			CheckAlive();
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>()
		{
			CheckAlive();
			List<T> list = new List<T>();
			// Inactive ancestors are included here because every level passes includeInactive as
			// true, unlike Unity, whose GetComponentsInParent without an argument leaves out
			// components on inactive objects.
			for (Transform t = transform; t != null; t = t.m_Parent)
				t.m_GameObject.CollectComponents(typeof(T), list, false, true);
			return list.ToArray();
		}

		internal void CollectComponents<T>(Type type, List<T> list, bool recursive, bool includeInactive)
		{
			CheckAlive();
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add((T)(object)c);
			if (!recursive) return;
			foreach (Transform child in transform.m_Children.ToArray())
				if (!child.m_Destroyed && (includeInactive || child.m_GameObject.m_ActiveSelf))
					child.m_GameObject.CollectComponents(type, list, true, includeInactive);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			CheckAlive();
			bool found = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed)
					found |= EngineStandIn.SendMessageTo(c, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineStandIn.AllSceneObjects())
			{
				if (go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_Parent;
					ok = t != null && t.m_GameObject.m_Name == parts[i];
				}
				if (ok && rootOnly && t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}
	}
}
