namespace Assets.Scripts.Common
{
    /// <summary>
    /// Даные уровня
    /// </summary>
    public class LevelChampionship:Level
    {
        /// <summary>
        /// структура информации про уровень
        /// </summary>
        /// <param name="chapterEnum">номер главы</param>
        /// <param name="index">номер уровня в главе</param>
        /// <param name="cost">количество очков для закрытого уровня</param>
        /// <param name="hint">описание уровня</param>
        /// <param name="file">путь к файлу с уровнем</param>
        /// <param name="idCh">id чемпионата</param>
        public LevelChampionship(ChapterId chapterEnum, int index, int cost, string hint, string file, int idCh)
            : base(chapterEnum, index,  cost,  hint, file)
        {
            // Set once here; the private setter keeps the championship id fixed for the life of
            // the record, while chapter, index, cost, hint and file are handled by the Level
            // constructor.
            ChampionshipId = idCh;
        }
        
        /// <summary>
        /// id нового клиентского уровня
        /// </summary>
        public int ChampionshipId { get;private set; }
    }
}
