// Stands in for TouchScript's touch layers (TouchScript.Layers: TouchLayer with the OrderIndex this
// project's TouchScript has, CameraLayer2D, FullscreenLayer) and TouchScript.Hit's TouchHit. The
// manager asks its layers, in order, which one a new touch hits.
using UnityEngine;

namespace TouchScript.Hit
{
	public struct TouchHit
	{
		public Transform Transform;
	}
}

namespace TouchScript.Layers
{
	using TouchScript.Hit;

	public enum LayerHitResult { Error, Hit, Miss }

	public abstract class TouchLayer : MonoBehaviour
	{
		public string Name;
		public int OrderIndex;

		public virtual LayerHitResult Hit(Vector2 position, out TouchHit hit)
		{
			hit = default(TouchHit);
			return LayerHitResult.Miss;
		}

		protected virtual void OnDestroy()
		{
			TouchManagerInstance manager = TouchManagerInstance.Current;
			if (manager != null) manager.RemoveLayer(this);
		}
	}

	// Plain: holds its settings; gestures on its objects are raised by the host.
	public class CameraLayer2D : TouchLayer
	{
		public LayerMask LayerMask = -1;
	}

	// Takes every touch (of its camera's view, or of the whole screen for Global).
	public class FullscreenLayer : TouchLayer
	{
		public enum LayerType { MainCamera, Camera, Global }

		public LayerType Type = LayerType.MainCamera;
		public Camera Camera;

		public override LayerHitResult Hit(Vector2 position, out TouchHit hit)
		{
			hit = new TouchHit { Transform = transform };
			return LayerHitResult.Hit;
		}
	}
}
