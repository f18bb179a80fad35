using System.Collections.Generic;

namespace Community
{
    /// <summary>
    /// What SceneTransition.LoadCommunityLevel hands to the Game scene: the server's level info,
    /// the board to play and its solution.
    /// </summary>
    public class CommunityLevelData
    {
        public static string KEY = "CommunityLevelData";

        public LevelInfo LevelInfo;
        public LevelData.Level GameLevelData;
        public List<CharacterMovementQueue.Command> Solution;
    }
}
