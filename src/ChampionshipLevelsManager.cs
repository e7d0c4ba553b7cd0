/*
 * Builds the championship's 49 level descriptors and reports whether each one is locked or passed.
 * A level's state depends on two things: an XML file under the persistent data path must exist,
 * and a PlayerPrefs integer keyed by chapter, championship and index can override the default
 * Available state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Common;
using UnityEngine;

#pragma warning disable

class ChampionshipLevelsManager {
    public static ChampionshipLevelsManager Instance = new ChampionshipLevelsManager();
    public static int LevelCount = 49;
    protected static string AppDataPath = Application.persistentDataPath;

    internal LevelChampionship[] GetLevels() {
        List<LevelChampionship> levels = new List<LevelChampionship>();
        for (int i = 0; i < LevelCount; i++) {
            // The path uses SceneSharingInfo.CurrentChampionshipId, so that id must be set before
            // this call; for example, index 3 of championship 1 gives a file named
            // level_{chapter}_1_3.xml.
            levels.Add(new LevelChampionship(ChapterId.Championship, i, GetQuantity(i), string.Empty, AppDataPath + "//" + string.Format("level_{0}_{1}_{2}.xml", (int)ChapterId.Championship, SceneSharingInfo.CurrentChampionshipId, i), SceneSharingInfo.CurrentChampionshipId));
        }
        return levels.ToArray();
    }

    public bool IsLocked(LevelChampionship level) {
        var state = GetLevelState(level);
        return (state == LevelState.Locked);
    }
    public bool IsPassed(LevelChampionship level) {
        var state = GetLevelState(level);
        return (state == LevelState.Passed);
    }

    private LevelState GetLevelState(LevelChampionship level) {
        // A missing level file counts as locked, whatever PlayerPrefs holds.
        if (!File.Exists(level.File)) {
            return LevelState.Locked;
        }
        else {
            string key = string.Format("level_{0}_{1}/{2}", (int)level.Chapter, level.ChampionshipId, level.Index);
            if (!PlayerPrefs.HasKey(key)) {
                return LevelState.Available;
            }
            var state = (LevelState)PlayerPrefs.GetInt(key);
            return state;
        }
    }

    private int GetQuantity(int index) {
        // The crystal quota repeats every seven levels: index 9 gives 9 % 7 = 2, so the quota is
        // 15.
        switch (index % 7) {
            case 0: return 5;
            case 1: return 10;
            case 2: return 15;
            case 3: return 20;
            case 4: return 25;
            case 5: return 30;
            case 6: return 45;
            default: return 0;
        }
    }
}
