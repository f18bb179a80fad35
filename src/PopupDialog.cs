/*
 * While enabled, adds a BlockingLayer to this object and registers it at index 0 with the touch
 * manager; disabling unregisters it, if the manager still exists, and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.EventSystems;
using Garvetra.Unity;
using TouchScript;
using TouchScript.Layers;

internal class PopupDialog : MonoBehaviour
{
    private BlockingLayer blockingLayer;

    void OnEnable()
    {
        blockingLayer = gameObject.AddComponent<BlockingLayer>();
        TouchManager.Instance.AddLayer(blockingLayer, 0);
    }
    void OnDisable()
    {
        ITouchManager touchManager = TouchManager.Instance;
        if (touchManager != null)
        {
            touchManager.RemoveLayer(blockingLayer);
        }
        Destroy(blockingLayer);
        blockingLayer = null;
    }
}
