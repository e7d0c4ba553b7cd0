using System.IO;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class LevelsManager
    {
        public static LevelsManager Instance = new LevelsManager();

        /// <summary>
        /// The state is saved under the level's file name without folder and extension, so day levels
        /// of different dates have keys of their own.
        /// </summary>
        public bool IsLevelComplited(Level level)
        {
            string key = Path.GetFileNameWithoutExtension(level.File);
            return PlayerPrefs.GetInt(key, (int)LevelState.Locked) == (int)LevelState.Passed;
        }
    }
}
