/*
 * Loads the PermanentAssetCache asset from Resources once and keeps it referenced from a
 * GameObject that survives scene loads, so its sprite collections stay referenced across scene
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;


[CreateAssetMenu]
public class PermanentAssetCache : ScriptableObject
{
	public tk2dSpriteCollectionData Texture_UniversalUI;
	public tk2dSpriteCollectionData Texture_UniversalUI_LQ;

	private static bool assetCacheLoaded = false;

	public static void Preload()
	{
		if (assetCacheLoaded)
			return;
		
		// The flag is set before loading, so a later call does not repeat this work even if
		// something below throws.
		assetCacheLoaded = true;

		PermanentAssetCache newPermanentAssetCache = Resources.Load<PermanentAssetCache>("PermanentAssetCache");
		GameObject newAssetCacheBehaviourObject = new GameObject("PermanentAssetCache");
		newAssetCacheBehaviourObject.transform.SetAsLastSibling();
		Object.DontDestroyOnLoad(newAssetCacheBehaviourObject);
		PermanentCacheBehaviour newAssetCacheBehaviour = newAssetCacheBehaviourObject.AddComponent<PermanentCacheBehaviour>();
		// Holding the asset in the component's list keeps it referenced for as long as the
		// GameObject lives.
		newAssetCacheBehaviour.Cache.Add(newPermanentAssetCache);

		newPermanentAssetCache.Texture_UniversalUI.InitMaterialIds();
		newPermanentAssetCache.Texture_UniversalUI_LQ.InitMaterialIds();
	}

	public class PermanentCacheBehaviour : MonoBehaviour
	{
		public List<object> Cache = new List<object>();
	}
}
