namespace Assets.Scripts.Common
{
    public interface ILevelInfo
    {
        int LevelCrystalCount { get; set; }
        int LevelNumber { get; set; }
        LevelState State { get; set; }
    }

    /// <summary>
    /// Adds the championship level to the shared crystal count, number and state.
    /// </summary>
    public interface ILevelInfoChampionship : ILevelInfo
    {
        LevelChampionship Level { get; set; }
    }
}
