// Stand-in for Unity's Resources and TextAsset: text from the Resources/ folder, GameObjects from the host's prefab
// registry, blank placeholders for everything else (assets live outside the scene).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];

		public TextAsset() { }

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes, string name)
		{
			m_Bytes = bytes;
			m_Name = name;
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				byte[] b = m_Bytes;
				if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
					return Encoding.UTF8.GetString(b, 3, b.Length - 3);
				return Encoding.UTF8.GetString(b);
			}
		}

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string p = EngineStandIn.NormalizePath(path);
			string key = p + "|" + type.FullName;
			Object cached;
			if (EngineStandIn.s_Assets.TryGetValue(key, out cached) && Object.IsNativeAlive(cached)) return cached;

			Object result = null;
			bool wantsGameObject = typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
			if (wantsGameObject && EngineStandIn.HasPrefab(p))
			{
				GameObject prefab = (GameObject)Load(p, typeof(GameObject));
				if (type == typeof(GameObject) || type == typeof(Object)) return prefab;
				return prefab != null ? prefab.GetComponent(type) : null;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset text = ReadText(p);
				if (text != null || type == typeof(TextAsset)) return text;
			}
			if (type == typeof(GameObject))
			{
				GameObject prefab = EngineStandIn.BuildPrefab(p);
				// A path with no prefab still gives a new GameObject named after its last segment,
				// where Unity returns null for a missing asset.
				if (prefab == null) prefab = EngineStandIn.BuildAsset(() => new GameObject(LastSegment(p)));
				result = prefab;
			}
			else if (type == typeof(Object))
			{
				return Load(p, typeof(GameObject));
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				GameObject go = (GameObject)Load(p, typeof(GameObject));
				Component c = go.GetComponent(type);
				if (c == null)
				{
					EngineStandIn.BuildingAsset++;
					try { c = go.AddComponent(type); }
					finally { EngineStandIn.BuildingAsset--; }
				}
				return c;
			}
			else
			{
				// Other types get a blank placeholder rather than Unity's null.
				result = Placeholder(type, LastSegment(p));
			}
			if (result != null) EngineStandIn.s_Assets[key] = result;
			return result;
		}

		internal static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			Object o;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				o = ScriptableObject.CreateInstance(type);
			else if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				o = (Object)Activator.CreateInstance(type, true);
			else
				o = (Object)RuntimeHelpers.GetUninitializedObject(type);
			o.m_Name = name;
			return o;
		}

		static string LastSegment(string p)
		{
			int i = p.LastIndexOf('/');
			return i >= 0 ? p.Substring(i + 1) : p;
		}

		static TextAsset ReadText(string p)
		{
			string full = Path.Combine(EngineStandIn.ResourcesPath, p);
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir) || name.Length == 0) return null;
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string fn = Path.GetFileName(f);
				if (fn.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				if (Path.GetFileNameWithoutExtension(fn) == name) { found = f; break; }
				if (fn == name && found == null) found = f;
			}
			if (found == null) return null;
			return new TextAsset(File.ReadAllBytes(found), name);
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T)))
				if (o is T) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string p = EngineStandIn.NormalizePath(path);
			List<Object> list = new List<Object>();
			// Only TextAsset-compatible types read the folder; any other type gives an empty
			// array, unlike Unity, which loads every asset of that type there.
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.Combine(EngineStandIn.ResourcesPath, p);
				if (Directory.Exists(dir))
				{
					List<string> files = new List<string>(Directory.GetFiles(dir));
					files.Sort(StringComparer.Ordinal);
					foreach (string f in files)
					{
						if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
						list.Add(new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f)));
					}
				}
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unloads nothing and returns an operation already complete, unlike Unity, which
			// unloads in the background.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
