/*
 * Static key-to-object store that lasts across scene loads for the life of the process. Get
 * without a default throws when the key is missing, and asking for the wrong T fails the cast.
 */
using System.Collections.Generic;

public static class SceneDataInjection
{
	public static Dictionary<string, object> Data = new Dictionary<string, object>();

	public static void Set<T>(string key, T value)
	{
		Data[key] = value;
	}

	public static T Get<T>(string key)
	{
		return (T)Data[key];
	}

	public static void Remove(string key)
	{
		Data.Remove(key);
	}

	public static bool Exists(string key)
	{
		return Data.ContainsKey(key);
	}

	public static T Get<T>(string key, T defaultValue)
	{
		object value;
		if (Data.TryGetValue(key, out value))
		{
			return (T)value;
		}
		return defaultValue;
	}
}
