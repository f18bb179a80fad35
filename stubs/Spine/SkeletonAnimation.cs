// Stands in for spine-unity's components in the older global namespace (SkeletonRenderer,
// SkeletonAnimation, SkeletonDataAsset) and the Spine.Unity interfaces they implement.
// SkeletonAnimation's Update advances its AnimationState by Time.deltaTime * timeScale; drawing is
// not done. Each instance builds its own Skeleton and AnimationState on first use (clones too).
using UnityEngine;
using Spine;

namespace Spine.Unity
{
	public interface ISkeletonComponent
	{
		Skeleton Skeleton { get; }
	}

	public interface IAnimationStateComponent
	{
		Spine.AnimationState AnimationState { get; }
	}
}

public class SkeletonDataAsset : ScriptableObject
{
	SkeletonData skeletonData;

	public SkeletonData GetSkeletonData(bool quiet)
	{
		return skeletonData ?? (skeletonData = new SkeletonData());
	}

	// Stand-in only (not Spine API): gives the asset's data an animation by name and duration.
	public Spine.Animation AddAnimation(string animationName, float duration)
	{
		return GetSkeletonData(true).AddAnimation(animationName, duration);
	}
}

public class SkeletonRenderer : MonoBehaviour, Spine.Unity.ISkeletonComponent
{
	public SkeletonDataAsset skeletonDataAsset;

	// The data used when no asset is set (clones get a copy).
	[SerializeField] SkeletonData ownData;
	Skeleton currentSkeleton;

	public Skeleton skeleton
	{
		get
		{
			if (currentSkeleton == null) Initialize(false);
			return currentSkeleton;
		}
	}

	public Skeleton Skeleton { get { return skeleton; } }

	public virtual void Awake()
	{
		currentSkeleton = null;
	}

	public virtual void Initialize(bool overwrite)
	{
		if (currentSkeleton != null && !overwrite) return;
		SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : (ownData ?? (ownData = new SkeletonData()));
		currentSkeleton = new Skeleton(data);
	}

	public virtual void LateUpdate()
	{
	}
}

public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, Spine.Unity.IAnimationStateComponent
{
	public float timeScale = 1f;
	Spine.AnimationState currentState;

	public event UpdateBonesDelegate UpdateLocal;
	public event UpdateBonesDelegate UpdateWorld;
	public event UpdateBonesDelegate UpdateComplete;

	public Spine.AnimationState state
	{
		get
		{
			if (currentState == null) Initialize(false);
			return currentState;
		}
	}

	public Spine.AnimationState AnimationState { get { return state; } }

	public override void Awake()
	{
		base.Awake();
		currentState = null;
	}

	public override void Initialize(bool overwrite)
	{
		base.Initialize(overwrite);
		if (currentState == null || overwrite) currentState = new Spine.AnimationState();
	}

	public virtual void Update()
	{
		Update(Time.deltaTime);
	}

	public virtual void Update(float deltaTime)
	{
		deltaTime *= timeScale;
		state.Update(deltaTime);
		state.Apply(skeleton);
		if (UpdateLocal != null) UpdateLocal(this);
		if (UpdateWorld != null) UpdateWorld(this);
		if (UpdateComplete != null) UpdateComplete(this);
	}
}
