namespace Assets.Scripts.Common
{
    /// <summary>
    /// Only one chapter exists, so Level.Chapter can hold nothing else.
    /// </summary>
    public enum ChapterId
    {
        Championship
    }
}
