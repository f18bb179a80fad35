// Stand-in for Unity's UnityEngine.Object (fake null after Destroy, Instantiate, Destroy, Find) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		static int s_NextId = 1;
		internal string m_Name = "";
		int m_InstanceId;
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceId = s_NextId++;
		}

		public string name
		{
			get
			{
				CheckAlive();
				Component c = this as Component;
				if (c != null && c.m_GameObject != null) return c.m_GameObject.m_Name;
				return m_Name;
			}
			set
			{
				CheckAlive();
				Component c = this as Component;
				if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value ?? "";
				else m_Name = value ?? "";
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceId; }

		internal void CheckAlive()
		{
			if (m_Destroyed)
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}

		internal static bool IsNativeAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !IsNativeAlive(a), bNull = !IsNativeAlive(b);
			if (aNull && bNull) return true;
			if (aNull || bNull) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return IsNativeAlive(o); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}

		public override int GetHashCode() { return m_InstanceId; }

		/// <summary>
		/// A component keeps its name on its GameObject, so for a component this usually prints an
		/// empty name before the type, where Unity prints the GameObject's name; Unity also gives
		/// "null" for a destroyed object, which this stub does not.
		/// </summary>
		public override string ToString()
		{
			return m_Name + " (" + GetType().FullName + ")";
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, position, rotation, false);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNativeAlive(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			EngineStandIn.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored and a Transform is not refused here, whereas Unity logs
		/// an error and keeps an asset alive unless the flag is true, and refuses to destroy a
		/// Transform on its own.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsNativeAlive(obj)) return;
			EngineStandIn.DestroyNow(obj);
		}

		/// <summary>
		/// Unity accepts only root GameObjects, or components on them, and warns otherwise; this
		/// stub marks the root of the object's hierarchy instead.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsNativeAlive(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineStandIn.FindLiveObjects(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in EngineStandIn.FindLiveObjects(typeof(T)))
				result.Add((T)o);
			return result.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(EngineStandIn.FindLiveObjects(type)).ToArray();
		}

		// a plain copy of a non-GameObject asset (ScriptableObject, TextAsset, ...)
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceId = s_NextId++;
			return copy;
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceId = s_NextId++;
			return copy;
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineStandIn.SendToPlain(so, "Awake");
			EngineStandIn.SendToPlain(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	// Instantiate's work: clone a hierarchy, then point references inside it at the clones.
	// Components of the engine and plug-in stand-ins are copied member-wise (their state is what Unity would serialize);
	// the project's own components are made fresh (field initializers run) and get their serialized fields copied:
	// public or [SerializeField], not [NonSerialized]/readonly, of a value type, string, Object, array, List<> or [Serializable] class.
	// Lists, arrays and [Serializable] objects are copied deeply; delegates whose target is inside the clone are rebound.
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation, bool worldStays)
		{
			if (!Object.IsNativeAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject rootGo = original as GameObject;
			Component comp = original as Component;
			if (comp != null) rootGo = comp.gameObject;
			if (rootGo == null)
			{
				Object copy = original.CloneAsset();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneGameObject(rootGo, map, created, pairs);
			clone.m_Name = rootGo.m_Name + "(Clone)";
			Dictionary<object, object> copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map, copied);

			Transform t = clone.transform;
			if (parent != null)
			{
				if (setPose)
				{
					t.SetParent(parent, false);
					t.position = position;
					t.rotation = rotation;
				}
				else
				{
					t.SetParent(parent, worldStays);
				}
			}
			else if (setPose)
			{
				t.localPosition = position;
				t.localRotation = rotation;
			}

			bool asAsset = EngineStandIn.BuildingAsset > 0 || (parent != null && parent.gameObject.m_IsAsset);
			foreach (GameObject go in created)
				go.m_IsAsset = asAsset;
			if (!asAsset)
			{
				foreach (GameObject go in created)
					EngineStandIn.RegisterGameObject(go);
				EngineStandIn.ActivateTree(clone);
			}
			if (comp != null) return (Object)map[comp];
			return clone;
		}

		static GameObject CloneGameObject(GameObject src, Dictionary<object, object> map, List<GameObject> created, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src, true);
			map[src] = go;
			created.Add(go);
			go.m_Name = src.m_Name;
			go.hideFlags = src.hideFlags;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Layer = src.m_Layer;
			go.m_Tag = src.m_Tag;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				Component cc = IsStandIn(c.GetType()) ? (Component)c.ShallowCopy() : (Component)Activator.CreateInstance(c.GetType(), true);
				cc.ResetForClone(go);
				if (c is Behaviour) ((Behaviour)cc).m_Enabled = ((Behaviour)c).m_Enabled;
				go.m_Components.Add(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			Transform t = go.transform;
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject childClone = CloneGameObject(child.gameObject, map, created, pairs);
				childClone.transform.m_Parent = t;
				t.m_Children.Add(childClone.transform);
			}
			return go;
		}

		internal static bool IsStandIn(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns.StartsWith("UnityEngine") || ns.StartsWith("TouchScript") || ns.StartsWith("Spine") || ns.StartsWith("DG.")
				|| ns.StartsWith("TMPro") || t.Name.StartsWith("tk2d");
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// the fields a clone gets from its original (engine base classes' own state excluded: it is set up by the clone)
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
				bool standIn = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(Transform) && (f.Name == "m_Parent" || f.Name == "m_Children")) continue;
					if (!standIn && !IsSerialized(f)) continue;
					list.Add(f);
				}
			}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			// Any value type counts here, while Unity serializes only primitives, enums, its own
			// structs and [Serializable] structs, so a field of any other struct is copied by this
			// stub but left at the new instance's default by Unity.
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Unity does not serialize nested collections such as an array of arrays or a List of
			// Lists; this stub accepts them at any depth.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			return IsSerializableClass(t) || IsStandIn(t);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, Dictionary<object, object> copied)
		{
			foreach (FieldInfo f in FieldsOf(src.GetType()))
			{
				object value = f.GetValue(src);
				f.SetValue(dst, Remap(value, map, copied));
			}
		}

		static object Remap(object value, Dictionary<object, object> map, Dictionary<object, object> copied)
		{
			if (value == null) return null;
			Type type = value.GetType();
			// The references inside a serializable struct point at the clones too, as in Unity.
			if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && IsSerializableClass(type))
			{
				object copy = s_MemberwiseClone.Invoke(value, null);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsValueType) f.SetValue(copy, Remap(f.GetValue(value), map, copied));
				return copy;
			}
			if (type.IsValueType || value is string) return value;
			object m;
			if (map.TryGetValue(value, out m)) return m;
			if (value is Object) return value;
			if (copied.TryGetValue(value, out m)) return m;
			if (type.IsArray)
			{
				Array src = (Array)value;
				if (src.Rank != 1) return value;
				Array dst = (Array)src.Clone();
				copied[value] = dst;
				Type et = type.GetElementType();
				if (!et.IsValueType && et != typeof(string))
					for (int i = 0; i < dst.Length; i++)
						dst.SetValue(Remap(src.GetValue(i), map, copied), i);
				return dst;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(type);
				copied[value] = dst;
				foreach (object item in src)
					dst.Add(Remap(item, map, copied));
				return dst;
			}
			if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
			{
				object dst = Activator.CreateInstance(type, value);
				copied[value] = dst;
				return dst;
			}
			Delegate del = value as Delegate;
			if (del != null)
			{
				Delegate result = null;
				foreach (Delegate d in del.GetInvocationList())
					result = Delegate.Combine(result, Rebind(d, map, copied));
				copied[value] = result;
				return result;
			}
			// Unlike Unity's serializer, this keeps every field of the object, serialized or not,
			// keeps an instance shared by two fields shared through copied, and leaves a null
			// field null; Unity gives each reference its own copy and fills a null [Serializable]
			// field with a new instance.
			if (IsSerializableClass(type) || IsStandIn(type))
			{
				object dst = s_MemberwiseClone.Invoke(value, null);
				copied[value] = dst;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsValueType) f.SetValue(dst, Remap(f.GetValue(value), map, copied));
				return dst;
			}
			return value;
		}

		// a listener bound to an object inside the original hierarchy is bound to its clone instead
		static Delegate Rebind(Delegate d, Dictionary<object, object> map, Dictionary<object, object> copied)
		{
			object target = d.Target;
			if (target == null) return d;
			object m;
			if (map.TryGetValue(target, out m))
				return Delegate.CreateDelegate(d.GetType(), m, d.Method);
			Type tt = target.GetType();
			if (tt.IsDefined(typeof(CompilerGeneratedAttribute), false))
			{
				if (copied.TryGetValue(target, out m)) return Delegate.CreateDelegate(d.GetType(), m, d.Method);
				bool touches = false;
				foreach (FieldInfo f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object v = f.GetValue(target);
					if (v != null && map.ContainsKey(v)) touches = true;
				}
				if (!touches) return d;
				object closure = s_MemberwiseClone.Invoke(target, null);
				copied[target] = closure;
				foreach (FieldInfo f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object v = f.GetValue(target);
					if (v != null && map.TryGetValue(v, out m)) f.SetValue(closure, m);
				}
				return Delegate.CreateDelegate(d.GetType(), closure, d.Method);
			}
			return d;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}
}
