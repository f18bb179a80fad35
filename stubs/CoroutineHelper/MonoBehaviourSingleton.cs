/*
 * Stand-in for the coroutine helper pack's generic MonoBehaviour singleton base: Instance finds
 * the component in the scene or creates a GameObject holding it, kept across scene loads.
 */
using UnityEngine;

namespace CoroutineHelperPack
{
	public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T m_Instance;

		public static T Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = Object.FindObjectOfType<T>();
					if (m_Instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						m_Instance = go.AddComponent<T>();
					}
					Object.DontDestroyOnLoad(m_Instance.gameObject);
				}
				return m_Instance;
			}
		}
	}
}
