/*
 * Stand-in for UniExtensions' list extension Shuffle: shuffles a list in place (Fisher-Yates with
 * UnityEngine.Random).
 */
using System.Collections.Generic;

namespace UniExtensions
{
	public static class ListExtensionMethods
	{
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
