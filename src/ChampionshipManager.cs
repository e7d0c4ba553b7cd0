/*
 * Persistent singleton that caches the server's championship list in PlayerPrefs and reloads it on
 * Awake. It fetches again only when the cache is over an hour old. SaveMainInfo parses both live
 * and cached responses, and it works out the device-to-server clock offset that isActualData and
 * GetTimeSpanStr rely on. The lookup methods pick championships from the parsed list by id, status
 * or date.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChampionshipManager : MonoBehaviour {
  public delegate void ChampionshipDataUpdated();

  public class ChampionshipInfo {
    public enum Status { wait = 0, active = 1, archive = 2 };
    public long idCup;
    public string nameCup;
    public Status statusCup;
    public DateTime dateCup;
    public string levelsCup;

    /// <summary>
    /// A missing "active" value defaults to archive. "date" holds Unix seconds, turned into a
    /// DateTime from the 1970 epoch with no local-time conversion.
    /// </summary>
    public ChampionshipInfo(Common.Managers.RequestManager.Result res) {
      idCup = res.GetResultParamValue<long>("idCup", 0);
      nameCup = res.GetResultParamValue<string>("name", string.Empty);
      levelsCup = res.GetResultParamValue<string>("levels", string.Empty);
      long fromUnixTime = res.GetResultParamValue<long>("date", 0);

      DateTime dst = new DateTime(1970, 1, 1, 0, 0, 0, 0);
      TimeSpan fromUnixTimeSpan = TimeSpan.FromSeconds(fromUnixTime);
      dateCup = dst.Add(fromUnixTimeSpan);
      statusCup = (Status)res.GetResultParamValue<long>("active", (long)Status.archive);
    }
  }

  protected const string PLAYERPREFS_LASTDATA = "championship_data";
  protected const string PLAYERPREFS_SRVTIMEOFFSET = "championship_timeoffset";

  static public ChampionshipManager instance;

  protected DateTime _serverTime;
  protected TimeSpan _serverTimeSpan;
  protected List<ChampionshipInfo> _championships = new List<ChampionshipInfo>();
  
  void Awake() {
    // Only the first instance is kept; any later copy destroys its own GameObject.
    if (instance != null && instance != this) {
      Destroy(gameObject);
      return;
    }

    instance = this;
    DontDestroyOnLoad(gameObject);
    LoadMainInfo();
  }

  /// <summary>
  /// Nothing happens, and callback is never called, if the cache is still fresh, the request
  /// manager is absent or the request fails.
  /// </summary>
  public void UpdateMainInfo(ChampionshipDataUpdated callback) {
    if (Common.Managers.RequestManager.instance != null && !isActualData()) {
      Common.Managers.RequestManager.instance.MakeGetRequest("cup/get", 
        delegate (Common.Managers.RequestManager.Result res) {
          if (!res.isError) {
            SaveMainInfo(res, true);
            callback();
          }
        });
    }
  }

  public void RequestShortResults(long idCup, Common.Managers.RequestManager.RequestResultHandler callback) {
    if (Common.Managers.RequestManager.instance != null) {
      Common.Managers.RequestManager.instance.MakeGetRequest("total-result-short/get", "idCup", idCup.ToString(), callback);
    } else {
      // With no request manager the callback still runs at once, so callers can hide their
      // loaders.
      callback(new Common.Managers.RequestManager.Result(string.Empty, true, null));
    }
  }
  
  protected void SaveMainInfo(Common.Managers.RequestManager.Result res, bool online) {
    PlayerPrefs.SetString(PLAYERPREFS_LASTDATA, res.text);
    
    DateTime dst = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    TimeSpan fromUnixTimeSpan = TimeSpan.FromSeconds(res.GetResultParamValue<long>("curdate", 0));
    _serverTime = dst.Add(fromUnixTimeSpan);
    _serverTime = _serverTime.ToLocalTime();

    // Online, the offset is device time now minus server time, and it is stored as whole minutes.
    // Offline, it is read back from that stored value, or 1000 minutes if none was saved.
    if (online) {
      _serverTimeSpan = DateTime.Now - _serverTime;
      PlayerPrefs.SetInt(PLAYERPREFS_SRVTIMEOFFSET, (int)_serverTimeSpan.TotalMinutes);
    } else {
      _serverTimeSpan = TimeSpan.FromMinutes(PlayerPrefs.GetInt(PLAYERPREFS_SRVTIMEOFFSET, 1000));
    }
    PlayerPrefs.Save();

    _championships = new List<ChampionshipInfo>();
    if (res.isList) {
      for (int i = 0; i < res.listItemsCount; ++i) {
        // Inserting at index 0 reverses the response order, so the first-match lookups below
        // return the last matching item in the response.
        _championships.Insert(0, new ChampionshipInfo(res.GetListItemResult(i)));  
      }
    }    
  }
  
  protected void LoadMainInfo() {
    string json = PlayerPrefs.GetString(PLAYERPREFS_LASTDATA);
    if (json != null && json.Length > 0)
      SaveMainInfo(new Common.Managers.RequestManager.Result(json, false, null), false);
  }
  
  public bool isActualData() {
    // For live data, delta is the time since the save; for cached data, the stored offset makes it
    // roughly the same. Example: data saved 30 minutes ago gives a delta near 30 and counts as
    // fresh. With no cache, _serverTime is DateTime.MinValue, so delta is huge and a request is
    // sent.
    TimeSpan delta = DateTime.Now - _serverTime - _serverTimeSpan;
    Debug.Log("CHAMPIONSHIP MAIN INFO time delta = " + delta);
    return true && Math.Abs(delta.TotalMinutes) < 60.0;
  }

  public TimeSpan GetServerTimeOffset() {
    return _serverTimeSpan;
  }
    
  public ChampionshipInfo GetChampionShipById(int cid) {
    foreach (ChampionshipInfo info in _championships) {
      if (info.idCup == cid)
        return info;
    }
    return null;
  }
   
  public ChampionshipInfo GetActiveChampionShip() {
    foreach (ChampionshipInfo info in _championships) {
      if (info.statusCup == ChampionshipInfo.Status.active)
        return info;
    }
    return null;
  }
  
  public ChampionshipInfo GetWaitChampionShip() {
    foreach (ChampionshipInfo info in _championships) {
      if (info.statusCup == ChampionshipInfo.Status.wait)
        return info;
    }
    return null;
  }

  public ChampionshipInfo GetPrevChampionShip() {
    long lastTime = 0;
    ChampionshipInfo infoPrev = null;
    foreach (ChampionshipInfo info in _championships) {
      // Picks the archived championship with the latest date. On equal dates, the later one in the
      // list wins because of the <= comparison.
      if (info.statusCup == ChampionshipInfo.Status.archive && lastTime <= info.dateCup.Ticks) {
        infoPrev = info;
        lastTime = info.dateCup.Ticks;
      }
    }
    return infoPrev;
  }

  /// <summary>
  /// Format time span string
  /// </summary>
  static public string GetTimeSpanStr(DateTime toTime, DateTime fromTime, TimeSpan fromOffset) {
    // Adds the offset and truncates to whole days. For example, 2.7 days gives " 2", and anything
    // under one day, negative values included, gives " 0".
    TimeSpan span = toTime - fromTime;
    span += fromOffset;
    double totalDays = Math.Truncate(span.TotalDays);
    if (totalDays >= 1)
      return string.Format(" {0}", (int)totalDays);
    return " 0";
  }
}
