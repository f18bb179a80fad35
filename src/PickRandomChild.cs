/*
 * On Awake, keeps one randomly chosen child and destroys the rest, while objects in ExcludeList
 * are lifted out first and reattached afterwards. SetRandomSeed replaces the shared static
 * generator, making later picks repeatable.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = System.Random;

public class PickRandomChild : MonoBehaviour {
    public List<GameObject> ExcludeList;

    static Random rnd = new Random();

    public static void SetRandomSeed(int? seed = null) {
        if (seed.HasValue) {
            rnd = new Random(seed.Value);
        } else {
            rnd = new Random();
        }
    }

    void Awake() {
        var objToKeep = (Transform)null;

        for (var i = 0; i < ExcludeList.Count; i++) {
            ExcludeList[i].transform.SetParent(null);
        }

        // The child count is taken after excluded objects are detached, so they are never picked.
        var ix = rnd.Next(transform.childCount);
        objToKeep = transform.GetChild(ix);
        objToKeep.SetParent(null);

        foreach (Transform tform in transform) {
            Destroy(tform.gameObject);
        }

        objToKeep.SetParent(transform);

        for (var i = 0; i < ExcludeList.Count; i++) {
            ExcludeList[i].transform.SetParent(transform);
        }
    }

}
