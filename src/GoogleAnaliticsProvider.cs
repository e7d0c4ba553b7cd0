/*
 * Forwards analytics calls to a GoogleAnalyticsV3 component. That component is created on a new
 * GameObject and set up with tracking codes and app identity the first time any log method runs.
 */
using UnityEngine;

public class GoogleAnaliticsProvider : IAnaliticProvider {

  private GoogleAnalyticsV3 _googleAnalytics;

  public GoogleAnaliticsProvider() {}

  private GoogleAnalyticsV3 Instace {
    get {
      // Because creation is lazy, no GameObject exists until the first log call, and each provider
      // makes only one.
      if (_googleAnalytics == null) {
        _googleAnalytics = Init();
      }
      return _googleAnalytics;
    }
  }

  private GoogleAnalyticsV3 Init() {
    GoogleAnalyticsV3 googleAnalytics = new GameObject("GoogleAnalytics").AddComponent<GoogleAnalyticsV3>();
    googleAnalytics.androidTrackingCode = "YOUR_TRACKING_CODE";
    googleAnalytics.IOSTrackingCode = "YOUR_TRACKING_CODE";
    googleAnalytics.otherTrackingCode = "YOUR_TRACKING_CODE";
    googleAnalytics.productName = "Laser Box";
    googleAnalytics.bundleIdentifier = "com.example.LaserBox2";
    googleAnalytics.bundleVersion = "2.15";

    // Writes the configured bundle id and version to the log so the setup can be checked.
    Debug.Log(string.Format("BUNDLE {0}, VERSION {1}", googleAnalytics.bundleIdentifier, googleAnalytics.bundleVersion));

    return googleAnalytics;
  }

  public void LogEvent(string category, string action, string label, long value) {
    Instace.LogEvent(category, action, label, value);
  }

  public void LogScreen(string title) {
    Instace.LogScreen(title);
  }

  public void LogTiming(string timingCategory, long timingInterval, 
                        string timingName, string timingLabel) {
    Instace.LogTiming(timingCategory, timingInterval, timingName, timingLabel); 
  }
}
