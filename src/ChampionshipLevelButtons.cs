/*
 * Fills each level button under this object from the championship level list. Awake sets the
 * shared chapter and fixes the championship id to 1 before Start asks for levels, because level
 * file paths are built from that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using UnityEngine;

#pragma warning disable

public class ChampionshipLevelButtons : MonoBehaviour {
    IEnumerable<ILevelInfoChampionship> levelInfos;
    ChampionshipManager.ChampionshipInfo chInfo;

    ChapterId ChapterId = ChapterId.Championship;

    private void Awake() {
        SceneSharingInfo.CurrentChapter = ChapterId;
        SceneSharingInfo.CurrentChampionshipId = 1;

        levelInfos = Utils.GetChildInterfaces<ILevelInfoChampionship>(gameObject);
    }
    void Start() {
        var levels = ChampionshipLevelsManager.Instance.GetLevels();

        foreach (var levelInfo in levelInfos) {
            // Buttons are matched by their preset LevelNumber against the level's Index; a button
            // with no matching level is left untouched.
            var level = levels.FirstOrDefault(l => l.Index == levelInfo.LevelNumber);
            if (level != null) {
                levelInfo.Level = level;
                // The state comes from saved progress: locked first, otherwise passed, otherwise
                // available.
                levelInfo.State = (!ChampionshipLevelsManager.Instance.IsLocked(level)) ?
                                    (ChampionshipLevelsManager.Instance.IsPassed(level) ? LevelState.Passed : LevelState.Available) :
                                        LevelState.Locked;
                levelInfo.LevelCrystalCount = level.Quantity;
                levelInfo.LevelNumber = level.Index;
            }
        }
    }
    public void Back() {
        SceneChange.FromChampionshipMenuToChampionshipMainMenu();
    }
}
