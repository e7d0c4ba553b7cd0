/*
 * Static facade that gives callers an analytics provider. While analytics is disabled it returns a
 * do-nothing stub. The switch is saved in PlayerPrefs under an inverted flag, where 1 means off
 * and a missing key means on.
 */
using UnityEngine;
    
public static class Analitics {

  private static IAnaliticProvider _stub;
  private static IAnaliticProvider _provider;
  private static bool _enabled;

  static Analitics() {
    _stub = new AnaliticsStub();
    _enabled = !PlayerPrefs.HasKey("StatisticsOff") || (PlayerPrefs.GetInt("StatisticsOff") <= 0); 
  }

  public static bool Enabled {
    get {
      return _enabled;
    }
    set {
      if (_enabled != value) {
        _enabled = value;
        PlayerPrefs.SetInt("StatisticsOff", _enabled ? 0 : 1);
        PlayerPrefs.Save();
      }
    }
  }
  
  public static IAnaliticProvider Provider {
    get {
      if (!_enabled) {
        return _stub;
      }
      // Created on first use and kept, so turning analytics off and on again reuses it.
      if (_provider == null) {
        _provider = new GoogleAnaliticsProvider();
      }
      return _provider; 
    }
  }   
}
