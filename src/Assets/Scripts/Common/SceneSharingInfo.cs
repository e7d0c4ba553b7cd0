namespace Assets.Scripts.Common
{
    /// <summary>
    /// What one scene hands to the next.
    /// </summary>
    public static class SceneSharingInfo
    {
        public static ChapterId CurrentChapter;
        public static int CurrentChampionshipId;
        public static Level CurrentLevel;
    }
}
