using Boomlagoon.JSON;

namespace Community
{
    /// <summary>
    /// A community level as the game's server lists it.
    /// </summary>
    public struct LevelInfo
    {
        public string LevelId;
        public string Name;
        public string CreatorDisplayName;
        public string CreatorPictureURL;
        public int Stats_PlayCount;
        /// <summary>Averages of the players' ratings, 0..5.</summary>
        public float AvgRating;
        public float AvgDifficulty;
        /// <summary>Listed only with the player's own levels.</summary>
        public LevelApprovalStatus? ApprovalStatus;
        /// <summary>The uploader's metadata: SizeX, SizeY, Diamonds, Stars.</summary>
        public JSONObject LevelInfoJson;
    }

    public enum LevelApprovalStatus
    {
        APPROVED,
        DISAPPROVED,
        UNAPPROVED,
    }

    /// <summary>The community lists CommunityLevelsAPI.GetLevels asks for.</summary>
    public enum ListType
    {
        NEWEST,
        TOP_RATED,
        TOP_DIFFICULTY,
        UNAPPROVED,
    }
}
