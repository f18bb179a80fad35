/*
 * The player's Facebook friends, created with the other online singletons by SyncManager.
 * FriendDataList asks Facebook for the friends itself; nothing reads this list yet.
 */
namespace Online
{
public class FacebookFriendList : Garvetra.Unity.GarvetraBehaviourSingleton<FacebookFriendList>
{
}
}
