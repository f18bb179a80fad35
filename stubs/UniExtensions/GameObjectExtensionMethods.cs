/*
 * Stand-in for UniExtensions' GameObject extension DefaultComponent<T>: returns the component of
 * that type on the object, adding one when there is none.
 */
using UnityEngine;

namespace UniExtensions
{
	public static class GameObjectExtensionMethods
	{
		public static T DefaultComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			if (component == null)
				component = gameObject.AddComponent<T>();
			return component;
		}
	}
}
