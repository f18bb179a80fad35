/*
 * Stand-in for the coroutine helper pack's CoroutineHelper: the scene-independent behaviour that
 * hosts the coroutines of Run and of callers that need a coroutine owner (CoroutineHelper.Instance).
 */
public class CoroutineHelper : CoroutineHelperPack.MonoBehaviourSingleton<CoroutineHelper>
{
}
