namespace Assets.Scripts.Common
{
    /// <summary>
    /// Stored in PlayerPrefs as its int value.
    /// </summary>
    public enum LevelState
    {
        Locked,
        Available,
        Passed
    }
}
