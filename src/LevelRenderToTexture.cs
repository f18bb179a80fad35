/*
 * Renders a level preview offscreen. The constructor builds a hidden hierarchy with its own
 * disabled orthographic camera and a LevelManager, then loads the level into it. Render draws that
 * camera once into a temporary render texture and copies the pixels into a new Texture2D, and
 * Dispose clears the entities and destroys the hierarchy. Everything stays on the
 * OffscreenTempRender layer, the only layer the camera sees, so scene objects stay out of the
 * image. RenderLevel wraps this whole cycle in an observable.
 */
using System;
using Garvetra.Unity.Extensions;
using UniRx;
using UnityEngine;

public class LevelRenderToTexture : IDisposable
{
    GameObject parent;
    GameObject levelRootObject;
    IGridTool gridTool;
    LevelManager levelObjectManager;
    LevelData.Level level;
    CameraAlignWithMap cameraMapAlign;
    Camera camera;
    GameObject mapObj;

    public LevelRenderToTexture(LevelData.Level level)
    {
        this.level = level;
        parent = new GameObject("LevelRenderOffscreen");
        levelRootObject = new GameObject("Root");
        levelRootObject.transform.SetParent(parent.transform);
        var cameraObj = new GameObject("Camera");
        cameraObj.transform.SetParent(parent.transform);
        camera = cameraObj.AddComponent<Camera>();
        cameraMapAlign = cameraObj.AddComponent<CameraAlignWithMap>();
        // The near plane is negative, so objects from -500 to 100 along the camera's view axis are
        // drawn.
        camera.cullingMask = 1 << LayerMask.NameToLayer("OffscreenTempRender");
        camera.orthographic = true;
        camera.farClipPlane = 100;
        camera.nearClipPlane = -500;
        // Disabled so the camera only draws when Render calls it.
        camera.enabled = false;
        parent.SetLayerRecursively(LayerMask.NameToLayer("OffscreenTempRender"));

        LevelInstantiator instantiator = new LevelInstantiator(levelRootObject.transform);
        levelObjectManager = new LevelManager(instantiator);
        // Both handlers are attached before Load because Load raises OnNewMap and OnLoaded at
        // once, inside the call.
        instantiator.OnNewMap += instantiator_OnNewMap;
        levelObjectManager.OnLoaded += levelObjectManager_OnLoaded;
        levelObjectManager.Load(level);
    }

    void levelObjectManager_OnLoaded(System.Collections.Generic.List<LevelManager.EntityObject> objects, LevelData.Level level)
    {
        // Entities are created after the constructor set the layers, so the layer is applied again
        // once all of them exist.
        levelRootObject.SetLayerRecursively(parent.gameObject.layer);
    }

    void instantiator_OnNewMap(int mapSizeX, int mapSizeY)
    {
        for (int i = 0; i < levelRootObject.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so the old children remain until then.
            UnityEngine.Object.Destroy(levelRootObject.transform.GetChild(i).gameObject);
        }

        if (mapObj != null)
            UnityEngine.Object.Destroy(mapObj);

        LevelManager.CreateMapObject(mapSizeX, mapSizeY, out mapObj);
        mapObj.transform.SetParent(parent.transform);
        mapObj.transform.position = Vector3.zero;
        mapObj.SetLayerRecursively(parent.layer);

        cameraMapAlign.MapSpriteTransform = mapObj.transform;

        // A new grid tool is built from each map object and given to the instantiator before any
        // entity is created. The seed is fixed at 0 so the same level gives the same random
        // choices every time.
        gridTool = new GridTool(mapObj);
        var objInstantiator = levelObjectManager.Instantiator as LevelInstantiator;
        objInstantiator.GridTool = gridTool;
        objInstantiator.SetRandomSeed(0);
    }

    public static IObservable<Texture2D> RenderLevel(LevelData.Level level, int width, int height)
    {
        return Observable.Create<Texture2D>(observer =>
                {
                    // Each subscription builds its own instance. The render is deferred through
                    // Run.NextFrame, then one texture is emitted and the sequence completes; an
                    // exception goes to OnError instead.
                    LevelRenderToTexture renderToTexture = new LevelRenderToTexture(level);

                    Run.NextFrame(() =>
                    {
                        float now = Time.realtimeSinceStartup;
                        Texture2D tex;
                        try
                        {
                            tex = renderToTexture.Render(width, height);
                        }
                        catch (Exception e)
                        {
                            renderToTexture.Dispose();
                            observer.OnError(e);
                            return;
                        }

                        observer.OnNext(tex);
                        observer.OnCompleted();

                        renderToTexture.Dispose();

                        Debug.LogFormat("Rendered level offscreen in {0} ms", (Time.realtimeSinceStartup - now) * 1000f);
                    });

                    return null;
                });
    }

    public Texture2D Render(int width, int height)
    {
        // 24-bit depth buffer with no multisampling.
        var origRenderTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
        origRenderTexture.antiAliasing = 1;
        origRenderTexture.Create();
        var previousRenderTexture = RenderTexture.active;
        RenderTexture.active = origRenderTexture;

        camera.targetTexture = origRenderTexture;

        cameraMapAlign.AlignWithMap();

        camera.Render();

        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture into the new texture, and Apply uploads
        // the copied pixels.
        RenderTexture.active = origRenderTexture;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // The previous active render texture is restored and the temporary one is released; the
        // returned Texture2D belongs to the caller.
        RenderTexture.active = previousRenderTexture;
        origRenderTexture.DiscardContents();
        RenderTexture.ReleaseTemporary(origRenderTexture);

        return tex;
    }

    public void Dispose()
    {
        levelObjectManager.Clear();

        // DestroyImmediate removes the hierarchy, camera and map object at once instead of at the
        // end of the frame.
        GameObject.DestroyImmediate(parent);
    }
}
