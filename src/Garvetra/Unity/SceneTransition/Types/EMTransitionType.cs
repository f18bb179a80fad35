/*
 * Covers the screen with a quad like ColorFadeType does, but animates it with an EMTransition
 * component driven by the given material, fade direction and duration instead of a colour tween.
 * Fade builds the overlay and its camera on the "Transition" layer, adds texture coordinates,
 * configures and starts the EMTransition, then attaches a helper. That helper's completion hook
 * calls OnDoneBefore, waits two frames, destroys the overlay and calls onDone.
 */
using System;
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace Garvetra.Unity.SceneTransition.Types
{
    public class EMTransitionType : TransitionBase
    {
        protected readonly float fadeSeconds;
        protected readonly FadeType fadeType;
        protected readonly Material material;

        /// <summary>
        /// Optional; called at completion while the overlay still covers the screen, two frames
        /// before the overlay is destroyed and onDone runs.
        /// </summary>
        public Action OnDoneBefore;

        public EMTransitionType(Material material, FadeType fadeType, float fadeSeconds)
        {
            this.material = material;
            this.fadeType = fadeType;
            this.fadeSeconds = fadeSeconds;
        }

        private class emTransitionComplete : MonoBehaviour
        {
            public Action OnComplete;

            /// <summary>
            /// Fade's completion steps run only when this method is invoked, and OnComplete must be
            /// set by then.
            /// </summary>
            private void OnTransitionComplete()
            {
                OnComplete();
            }
        }

        public override void Fade(Action onDone)
        {
            int transitionLayer = LayerMask.NameToLayer("Transition");

            sceneTransition = new GameObject("SceneTransition");
            sceneTransition.transform.SetAsLastSibling();

            UnityEngine.Object.DontDestroyOnLoad(this.sceneTransition);

            sceneTransition.layer = transitionLayer;

            GameObject cameraObject = new GameObject("SceneTransitionCamera");

            Camera sceneTransitionCamera = cameraObject.AddComponent<Camera>();
            cameraObject.transform.SetParent(sceneTransition.transform);

            cameraObject.layer = transitionLayer;

            sceneTransitionCamera.cullingMask = (1 << transitionLayer);
            sceneTransitionCamera.orthographic = true;
            sceneTransitionCamera.orthographicSize = 5.0f;
            // Draws after lower-depth cameras without clearing, so the quad overlays their image;
            // the culling mask limits this camera to the Transition layer.
            sceneTransitionCamera.depth = 99.0f;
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
            // Indices 0, 1, 3, 2 visit the corners top-left, top-right, bottom-right, bottom-left
            // in perimeter order.
            meshFilter.mesh.SetIndices(new int[] {0, 1, 3, 2}, MeshTopology.Quads, 0);

            // UVs follow the vertex order, so texture coordinate (0,0) lands bottom-left and (1,1)
            // top-right, matching the screen's orientation.
            meshFilter.mesh.uv = new[] {new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0)};

            var emTransition = sceneTransition.AddComponent<EMTransition>();
            emTransition.playOnAwake = false;

            // IN keys the curve from 1 at time 0 to 0 at time 1 and OUT does the reverse; any
            // other FadeType leaves the component's curve as it was.
            switch (fadeType)
            {
                case FadeType.IN:
                    emTransition.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
                    break;
                case FadeType.OUT:
                    emTransition.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                    break;
            }

            emTransition.duration = fadeSeconds;
            emTransition.Play();


            var emTransitionComplete = sceneTransition.AddComponent<emTransitionComplete>();
            // Reads sceneTransition when completion arrives, so it destroys whatever overlay the
            // latest Fade call on this instance stored.
            emTransitionComplete.OnComplete = () =>
                                              {
                                                  if (OnDoneBefore != null)
                                                  {
                                                      OnDoneBefore();
                                                  }
                                                  
                                                  DelayFrame(delegate {
                                                                          GameObject.DestroyImmediate(sceneTransition);
                                                                          onDone();
                                                                      });
                                              };
        }
    }
}
