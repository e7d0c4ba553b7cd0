// Stand-in for the Google Analytics plug-in: each hit is printed, with the tracking code and product
// it was set up with, instead of being sent. Not the plug-in; only what the game's scripts call.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;

    void Hit(string what) { Console.WriteLine(string.Format("Analytics hit [{0} {1} {2}]: {3}", androidTrackingCode, productName, bundleVersion, what)); }

    public void LogScreen(string title) { Hit("screen " + title); }

    public void LogEvent(string category, string action, string label, long value)
    {
        Hit(string.Format("event {0}/{1}/{2}/{3}", category, action, label, value));
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Hit(string.Format("timing {0}/{1}/{2}/{3}", timingCategory, timingInterval, timingName, timingLabel));
    }
}
