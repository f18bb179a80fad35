/*
 * Skeleton animation contract exposing events for the local, world and complete bone-update
 * stages, plus the skeleton itself.
 */
using Spine;

public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

public interface ISkeletonAnimation
{
    event UpdateBonesDelegate UpdateLocal;

    event UpdateBonesDelegate UpdateWorld;

    event UpdateBonesDelegate UpdateComplete;

    void LateUpdate();

    Skeleton Skeleton { get; }
}
