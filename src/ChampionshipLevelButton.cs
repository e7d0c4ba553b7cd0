/*
 * Displays one championship level as a menu button. Awake caches the crystal-count and level-label
 * children and their Text components, and every property setter below writes to these, so the
 * setters only work after Awake has run. A parent list assigns Level, State, crystal count and
 * number. A mouse-up on a button that has a level and is not locked passes that level to the scene
 * change into the game.
 */
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable

public class ChampionshipLevelButton : MonoBehaviour, ILevelInfoChampionship, ILevelInfo {
    Transform crystalCount;
    Text crystalCountText;

    Transform levelLabel;
    Text levelLabelText;

    /// <summary>
    /// Sprite put onto the button's Image when the level is passed; the other states leave the
    /// current sprite as it is.
    /// </summary>
    public Sprite spritePassed;

    private int levelCrystalCount;
    /// <summary>
    /// Zero-based level index. It is public, so it can be set in the Inspector, and the parent list
    /// reads it through LevelNumber before any setter runs.
    /// </summary>
    public int LevelNum;
    private LevelState state;
    private LevelChampionship level;

    private void Awake() {
        crystalCount = Utils.FindChildChecked(this, "CrystalCount");
        crystalCountText = Utils.GetComponentChecked<Text>(crystalCount);

        levelLabel = Utils.FindChildChecked(this, "LevelLabel");
        levelLabelText = Utils.GetComponentChecked<Text>(levelLabel);
    }

    #region ILevelInfoChampionship implementation

    public int LevelCrystalCount {
        set {
            levelCrystalCount = value;
            // Pads the count to two characters: 0 shows " ?", 7 shows " 7" and 12 shows "12".
            crystalCountText.text = (levelCrystalCount == 0 ? " ?" : ((levelCrystalCount < 10 ? " " : string.Empty) + levelCrystalCount.ToString()));
        }
        get {
            return levelCrystalCount;
        }
    }

    public int LevelNumber {
        set {
            LevelNum = value;
            // The label is one-based, so index 0 shows "1".
            levelLabelText.text = (LevelNum + 1).ToString();
        }
        get {
            return LevelNum;
        }
    }

    public LevelState State {
        set {
            Selectable selectable = GetComponent<Selectable>();
            Image img = GetComponent<Image>();
            switch (value) {
                // Locked greys both texts and hides the crystal count; OnMouseUp also refuses
                // clicks in this state.
                case LevelState.Locked:
                    selectable.interactable = false;
                    levelLabelText.color = Color.gray;
                    crystalCountText.color = Color.gray;
                    crystalCount.gameObject.SetActive(false);
                    break;
                case LevelState.Available:
                    selectable.interactable = true;
                    levelLabelText.color = Color.white;
                    crystalCount.gameObject.SetActive(true);
                    break;
                case LevelState.Passed:
                    selectable.interactable = true;
                    levelLabelText.color = Color.gray;
                    crystalCountText.color = Color.gray;
                    img.sprite = spritePassed;
                    crystalCount.gameObject.SetActive(true);
                    break;
            }
            state = value;
        }
        get {
            return state;
        }
    }

    public LevelChampionship Level {
        set {
            level = value;
        }
        get {
            return level;
        }
    }



    #endregion

    // Update is called once per frame
    void Update() {

    }

    public void OnMouseUp() {
        if (level != null && State != LevelState.Locked) {
            SceneChange.FromLevelMenuToGame(level);
        }
    }
}
