namespace Assets.Scripts.Common
{
    /// <summary>
    /// Данные уровня
    /// </summary>
    public class Level
    {
        /// <summary>
        /// The cost argument is kept as Quantity, the crystal count the menu shows.
        /// </summary>
        public Level(ChapterId chapter, int index, int cost, string hint, string file)
        {
            Chapter = chapter;
            Index = index;
            Quantity = cost;
            Hint = hint;
            File = file;
        }

        public ChapterId Chapter { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// количество кристаллов, которое показывает меню
        /// </summary>
        public int Quantity { get; private set; }

        public string Hint { get; private set; }

        public string File { get; private set; }
    }
}
