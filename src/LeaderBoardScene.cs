/*
 * Leaderboard screen for the previous and current championships. It first draws from
 * ChampionshipManager's cached data, then asks the manager for a refresh that redraws through the
 * same method. For each championship it shows, it requests short results and builds one row per
 * player from UserItemPrefab. Rows are registered with the base class, so each redraw's ClearData
 * destroys the old ones. When there is no active championship, it shows a waiting one with the
 * days until its start, or a placeholder.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardScene : BaseContentPanel {
  public GameObject PrevChampionshipPanel;
  public GameObject CurChampionshipPanel;
  public GameObject PlayButton;
  public Text PrevChampionshipTitle;
  public Text CurChampionshipTitle;
  public Text CurChampionshipInfo;
  public GameObject PrevResultsContent;
  public GameObject CurResultsContent;
  public GameObject UserItemPrefab;

  public Common.LoadingAnimate PrevLoading;
  public Common.LoadingAnimate CurLoading;
    
  protected Vector3 CurChampionshipPanelStartPos;

  public void Play() {
    SceneChange.FromChampionshipMainMenuToChampionshipMenu();
  }

  public void Back() {
    SceneChange.FromChampionShipToMainMenu();
  } 

  public void AuthSettings() {
    SceneChange.FromChampionShipToAuthorization();
  }
  
  void Start() {
		PrevLoading.gameObject.SetActive(false);
    CurLoading.gameObject.SetActive(false);

    // Saved so the current panel can be moved back when a previous championship appears after the
    // panel was moved up.
    CurChampionshipPanelStartPos = CurChampionshipPanel.transform.localPosition;
    UpdateByChampionships();

    if (ChampionshipManager.instance != null) {
      ChampionshipManager.instance.UpdateMainInfo(UpdateByChampionships);
    }
  }
  
  public override void UpdateData() {
    base.UpdateData();
    UpdateByChampionships();
  }

  private void UpdateByChampionships() {
    // Clearing first stops redraws from stacking rows on top of old ones.
    ClearData();

    ChampionshipManager.ChampionshipInfo prevInfo = null;
    ChampionshipManager.ChampionshipInfo curInfo = null;
    if (ChampionshipManager.instance != null) {
      prevInfo = ChampionshipManager.instance.GetPrevChampionShip();
      curInfo = ChampionshipManager.instance.GetActiveChampionShip();
    }

    if (prevInfo != null) {
      PrevChampionshipPanel.SetActive(true);
      PrevChampionshipTitle.text = prevInfo.nameCup;
      CurChampionshipPanel.transform.localPosition = CurChampionshipPanelStartPos;

      PrevLoading.gameObject.SetActive(true);
      // Results arrive asynchronously. The callback hides the loader even on error, and it runs at
      // once when there is no request manager.
      ChampionshipManager.instance.RequestShortResults(prevInfo.idCup,
        delegate(Common.Managers.RequestManager.Result res) {
          PrevLoading.gameObject.SetActive(false);
          if (!res.isError)
            OnChampionshipResults(PrevResultsContent, res);
        });
    } else {
      // With no previous championship, the current panel moves to y 0 to fill the gap. The
      // two-argument Vector3 also sets z to 0.
      CurChampionshipPanel.transform.localPosition =  new Vector3(CurChampionshipPanel.transform.localPosition.x, 0);
      PrevChampionshipPanel.SetActive(false);
    }
  
    if (curInfo != null) {
      CurChampionshipPanel.SetActive(true);
      CurChampionshipTitle.text = curInfo.nameCup;
      CurChampionshipInfo.gameObject.SetActive(false);
      PlayButton.SetActive(true);
      CurLoading.gameObject.SetActive(true);
      
      ChampionshipManager.instance.RequestShortResults(curInfo.idCup,
        delegate(Common.Managers.RequestManager.Result res) {
          CurLoading.gameObject.SetActive(false);
          if (!res.isError)
            OnChampionshipResults(CurResultsContent, res);
        });
    } else {
      PlayButton.SetActive(false);

      ChampionshipManager.ChampionshipInfo waitInfo = ChampionshipManager.instance != null ? ChampionshipManager.instance.GetWaitChampionShip() : null;
      if (waitInfo != null) {
        CurChampionshipPanel.SetActive(true);
        CurChampionshipTitle.text = waitInfo.nameCup;
        CurChampionshipInfo.gameObject.SetActive(true);
        // The days until start come from GetTimeSpanStr with the server offset. For example, a
        // start 3.5 days away with zero offset gives " 3" after the localized prefix.
        CurChampionshipInfo.text = Localization.GetText("day_before_begin") + ChampionshipManager.GetTimeSpanStr(waitInfo.dateCup, System.DateTime.Now, ChampionshipManager.instance.GetServerTimeOffset());
      } else {
        CurChampionshipPanel.SetActive(true);
        CurChampionshipTitle.text = "Next championship";
        CurChampionshipInfo.gameObject.SetActive(true);
        CurChampionshipInfo.text = Localization.GetText("soon");
      }      
    }
  }

  protected void OnChampionshipResults(GameObject contentPanel, Common.Managers.RequestManager.Result res) {
    // Rows are 40 units tall and stack downward from the top. For three rows the tops are -40, -80
    // and -120, the loop leaves top at -160, and the height set is 160 - 40 = 120. With no rows
    // the height is 0.
    float h = 40;
    float top = -h;
    for (int i = 0; i < res.listItemsCount; ++i) {
      CreateUserItem(contentPanel, res.GetListItemResult(i), ref top, h);
    }
    SetContentHeight(contentPanel, -top - h);
  }      

  private void CreateUserItem(GameObject contentPanel, Common.Managers.RequestManager.Result res, ref float top, float h) {
    GameObject userItem = Instantiate(UserItemPrefab);
    if (userItem != null) {
      userItem.transform.SetParent(contentPanel.transform);
      // SetParent keeps the world transform by default, so the local scale is reset to 1 after
      // reparenting.
      userItem.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
      // The offsets inset the row by 1 unit on the left and right and place it between top and top
      // + h.
      userItem.GetComponent<RectTransform>().offsetMin = new Vector2(1, top);
      userItem.GetComponent<RectTransform>().offsetMax = new Vector2(-1, top + h);
      userItem.GetComponent<UserInLeaderboard>().UpdateByUserInfo(res);

      top -= h;

      AddDynObject(userItem);
    }
  }

  private void SetContentHeight(GameObject contentPanel, float newHeight) {
    contentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(contentPanel.GetComponent<RectTransform>().sizeDelta.x, newHeight);
  }
}
