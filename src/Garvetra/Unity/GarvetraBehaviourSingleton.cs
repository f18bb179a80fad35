/*
 * Gives each component type a single instance that persists across scene loads. Instance first
 * looks for an existing object of that type; otherwise it creates a GameObject named after the
 * type, adds the component and marks the object DontDestroyOnLoad.
 */
using UnityEngine;

namespace Garvetra.Unity
{
    public class GarvetraBehaviourSingleton<TSelfType> : GarvetraBehaviour where TSelfType : MonoBehaviour
    {
        /// <summary>
        /// Static fields exist once per TSelfType; after OnDestroy sets this flag, Instance returns
        /// null for that type for the rest of the run instead of recreating it.
        /// </summary>
        private static bool instanceDestroyed = false;
        private static TSelfType m_Instance = null;

        public static TSelfType Instance
        {
            get
            {
                if (instanceDestroyed)
                {
                    return null;
                }

                InitializeInstance();

                return m_Instance;
            }
        }

        public static void InitializeInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = (TSelfType)FindObjectOfType(typeof(TSelfType));

                if (m_Instance == null)
                {
                    GameObject go = new GameObject(typeof(TSelfType).Name);
                    go.transform.SetAsLastSibling();
                    m_Instance = go.AddComponent<TSelfType>();
                }

                DontDestroyOnLoad(m_Instance.gameObject);
            }
        }

        /// Hide this singleton GameObject in Unity Editor's Hierarchy
        protected void hideInEditor()
        {
            gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.DontUnloadUnusedAsset;
        }
        
        protected virtual void OnDestroy()
        {
            instanceDestroyed = true;
            m_Instance = null;
        }
    }
}
