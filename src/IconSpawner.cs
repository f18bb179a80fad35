/*
 * Shows reward feedback on a dedicated canvas loaded from Resources: one-off effects placed at a
 * screen point, and batches of icons that fly between two screen points with DOTween. Awake
 * creates the canvas and caches its camera and layer. SpawnEffect and the icon loop use these to
 * turn screen positions into world positions and to put spawned objects on that layer. The static
 * helpers turn a UI element or transform into the screen position these methods take.
 */
using Garvetra.Unity;
using System.Collections;
using System;
using DG.Tweening;
using Garvetra.Unity.Extensions;
using UnityEngine;

public class IconSpawner : GarvetraBehaviourSingleton<IconSpawner> {

    GameObject iconSpawnerCanvas;
    Camera iconCamera;

    int iconlayer;

    public float SpawnTime = 0.5f;
    public float DestroyAfter = 1f;
    public float MaxRotation = 15f;

    void Awake()
    {
        GameObject iconSpawnerPrefab = Resources.Load<GameObject>("IconSpawnerCanvas");
        iconSpawnerCanvas = Instantiate(iconSpawnerPrefab);
        iconlayer = iconSpawnerCanvas.layer;
        iconCamera = iconSpawnerCanvas.GetComponentInChildren<Camera>();
        // Kept across scene loads, so the canvas and the icons parented to it outlive the scene
        // that spawned them.
        DontDestroyOnLoad(iconSpawnerCanvas);
    }

    void initalize()
    {
    }

    public void SpawnEffect(GameObject effectPrefab, Vector3 screenSpacePos)
    {
        screenSpacePos = iconCamera.ScreenToWorldPoint(screenSpacePos);
        // Z is flattened to 0 so that effects sit on the same plane as the icons.
        screenSpacePos.z = 0;

        GameObject go = Instantiate(effectPrefab, screenSpacePos, Quaternion.identity);
        go.transform.localScale = Vector3.one;

        go.SetLayerRecursively(iconlayer);

            ParticleSystemRenderer[] renderers = go.GetComponentsInChildren<ParticleSystemRenderer>();
            foreach (var renderer in renderers)
            {
                renderer.sortingOrder = 0;
            }
    }

    public void SpawnIcon(GameObject icon, Vector3 fromScreenSpace, Vector3 toScreenSpace, float duration, int count = 1, Action<GameObject> OnDestroyIcon = null, Action OnDestroyLastIcon = null)
    {
        StartCoroutine(SpawnIconCoroutine(icon, fromScreenSpace, toScreenSpace, duration, count, OnDestroyIcon, OnDestroyLastIcon));
    }

    IEnumerator SpawnIconCoroutine(GameObject icon, Vector3 from, Vector3 to, float duration, int count, Action<GameObject> OnDestroyIcon, Action OnDestroyLastIcon)
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Pause();

        SpawnIconCoroutineLoop(icon, from, to, duration, count, mySequence, OnDestroyIcon);

        if (OnDestroyLastIcon != null)
        {
            // The last icon starts before SpawnTime and its tweens take duration in total, so
            // waiting SpawnTime + duration covers it. With 0.5 and 1, the callback runs after 1.5
            // seconds.
            yield return new WaitForSeconds(SpawnTime + duration);
            OnDestroyLastIcon();
        }
    }

    void SpawnIconCoroutineLoop(GameObject icon, Vector3 from, Vector3 to, float duration, int count, Sequence sequence, Action<GameObject> OnDestroyIcon)
    {
        RunNextFrame(() => {
            from = iconCamera.ScreenToWorldPoint(from);
            from.z = 0;

            to = iconCamera.ScreenToWorldPoint(to);
            to.z = 0;

            for (int i = 0; i < count; i++)
            {
                // Each copy gets a random tilt about the view axis, between -15 and 15 degrees
                // with the default MaxRotation.
                GameObject go = Instantiate(icon, from, Quaternion.AngleAxis(UnityEngine.Random.Range(-MaxRotation, MaxRotation), Vector3.forward));
                go.SetLayerRecursively(iconlayer);
                go.transform.SetParent(iconSpawnerCanvas.transform);

                // Starts are spread evenly across SpawnTime. With count 5 and SpawnTime 0.5, the
                // icons start at 0, 0.1, 0.2, 0.3 and 0.4 seconds.
                sequence.Insert(i * SpawnTime / count, go.transform.DOMove(to, duration).SetEase(Ease.InOutCubic));

                // Each icon grows to 1.8 in the first quarter of duration, waits half of it, then
                // shrinks to 0 in the last quarter. The shrink therefore ends as the move reaches
                // its target, after which the icon is reported and destroyed DestroyAfter seconds
                // later.
                sequence.Insert(i * SpawnTime / count, go.transform.DOScale(1.8f * new Vector3(1, 1, 1), duration / 4f).SetEase(Ease.OutCubic).OnComplete(() =>
                    go.transform.DOScale(0, duration / 4f).SetDelay(duration / 2f).SetEase(Ease.InCubic).OnComplete(() =>
                        {
                            if (OnDestroyIcon != null)
                                OnDestroyIcon(go);

                            Destroy(go, DestroyAfter);
                        })
                    ));
            }

            sequence.Play();
        });
    }

    public static Vector2 GetScreenSpacePos(Canvas canvas, RectTransform rectTrans)
    {
        var camera = canvas.worldCamera;
        if (camera != null)
        {
            return GetScreenSpacePos(camera, rectTrans);
        }
        else
        {
            Debug.LogErrorFormat("Canvas {0} does not have a world camera property assigned!\n" +
                " We don't want to use icon spawner with canvases without world camera.", canvas);

            return Vector2.zero;
        }
    }

    public static Vector2 GetScreenSpacePos(Camera camera, Transform trans)
    {
        if (camera != null)
        {
            return camera.WorldToScreenPoint(trans.position);
        }
        else
        {
            throw new System.NullReferenceException("Camera parameter is null.");
        }
    }
}
