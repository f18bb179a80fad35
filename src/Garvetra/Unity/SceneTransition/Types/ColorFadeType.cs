/*
 * Covers the screen with a quad seen only by its own camera and tweens the quad's material colour
 * from colorStart to colorEnd with DOTween. Fade builds the overlay, waits two frames, tweens for
 * fadeSeconds, waits two more frames, then destroys the overlay and calls onDone. The material
 * field must be assigned before Fade because the renderer takes it.
 */
using System;
using Garvetra.Unity.Extensions;
using DG.Tweening;
using UnityEngine;

namespace Garvetra.Unity.SceneTransition.Types
{
    public class ColorFadeType : TransitionBase
    {
        protected readonly float fadeSeconds;

        protected Color colorStart;
        protected Color colorEnd;
        public Material material;

        public ColorFadeType(float fadeSeconds)
        {
            this.fadeSeconds = fadeSeconds;
        }

        public override void Fade(Action onDone)
        {
            // NameToLayer returns -1 when the project has no layer of this name; the overlay and
            // its camera share this layer, and the culling mask below makes the camera see only
            // that layer.
            int transitionLayer = LayerMask.NameToLayer("Transition");

            sceneTransition = new GameObject("SceneTransition");
            sceneTransition.transform.SetAsLastSibling();

            UnityEngine.Object.DontDestroyOnLoad(sceneTransition);

            sceneTransition.layer = transitionLayer;

            GameObject cameraObject = new GameObject("SceneTransitionCamera");

            Camera sceneTransitionCamera = cameraObject.AddComponent<Camera>();
            cameraObject.transform.SetParent(sceneTransition.transform);

            cameraObject.layer = transitionLayer;

            sceneTransitionCamera.cullingMask = (1 << transitionLayer);
            sceneTransitionCamera.orthographic = true;
            sceneTransitionCamera.orthographicSize = 5.0f;
            // Depth 99 makes this camera render after cameras of lower depth, and clearing nothing
            // keeps their image, so the quad is drawn over the scene.
            sceneTransitionCamera.depth = 99.0f;
            // The negative near plane keeps geometry level with or behind the camera's position
            // inside the clip range.
            sceneTransitionCamera.nearClipPlane = -10.0f;
            sceneTransitionCamera.farClipPlane = 10.0f;
            sceneTransitionCamera.clearFlags = CameraClearFlags.Nothing;

            MeshRenderer meshRenderer = sceneTransition.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;

            meshRenderer.material = material;

            MeshFilter meshFilter = sceneTransition.AddComponent<MeshFilter>();
            meshFilter.mesh = new Mesh();
            meshFilter.mesh.MarkDynamic();

            // With the default full-view rect and orthographic size 5, a 16:9 screen gives corners
            // at about (±8.89, ±5) world units around the camera.
            Vector3 topLeft =
                sceneTransitionCamera.ViewportToWorldPoint(new Vector2(sceneTransitionCamera.rect.xMin,
                    sceneTransitionCamera.rect.yMax).vec3(0));
            Vector3 topRight =
                sceneTransitionCamera.ViewportToWorldPoint(new Vector2(sceneTransitionCamera.rect.xMax,
                    sceneTransitionCamera.rect.yMax).vec3(0));
            Vector3 botLeft =
                sceneTransitionCamera.ViewportToWorldPoint(new Vector2(sceneTransitionCamera.rect.xMin,
                    sceneTransitionCamera.rect.yMin).vec3(0));
            Vector3 botRight =
                sceneTransitionCamera.ViewportToWorldPoint(new Vector2(sceneTransitionCamera.rect.xMax,
                    sceneTransitionCamera.rect.yMin).vec3(0));

            meshFilter.mesh.vertices = new Vector3[] {topLeft, topRight, botLeft, botRight};
            // Vertices are stored TL, TR, BL, BR, so indices 0, 1, 3, 2 walk the perimeter
            // top-left, top-right, bottom-right, bottom-left, as a quad requires.
            meshFilter.mesh.SetIndices(new int[] {0, 1, 3, 2}, MeshTopology.Quads, 0);

            meshRenderer.material.color = colorStart;

            // The callback reads sceneTransition when it runs, so it destroys whatever object the
            // latest Fade call on this instance stored.
            DelayFrame(delegate {
                                    meshRenderer.material.DOColor(colorEnd, fadeSeconds).OnComplete(delegate {
                                                                                                        DelayFrame(delegate {
                                                                                                                       GameObject.DestroyImmediate(sceneTransition);
                                                                                                                       onDone();
                                                                                                                   });
                                                                                                     });
                                });
        }
    }
}
