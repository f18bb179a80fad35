namespace Community
{
    /// <summary>
    /// A community level as the game's server lists it.
    /// </summary>
    public struct LevelInfo
    {
        public string LevelId;
        public string Name;
    }
}
