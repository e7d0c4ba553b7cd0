/*
 * Static event hub: each On method raises its matching event only when something is subscribed, so
 * senders and listeners need no reference to each other. Because the events are static, handlers
 * stay attached across scene loads until they remove themselves.
 */
using UnityEngine;
using System;

namespace Common
{
public class CommonEvents : MonoBehaviour
{
    public enum SwipeType
    {
        Up, Right, Down, Left
    }

    #region On methods
    /// <summary>
    /// Instance wrapper, so the tap can be wired to a UI event in the inspector, which can only
    /// target instance methods.
    /// </summary>
    public void OnGameTapBehaviour()
    {
        OnGameTap();
    }
    
    public static void OnGameTap()
    {
        Debug.Log("EVENT TAP");
        // Every tap is logged, even when nothing is subscribed.
        if (GameTap != null) GameTap();
    }

    public static void OnGameSwipe(SwipeType type)
    {
        if (GameSwipe != null) GameSwipe(type);
    }

    public static void OnStartLoading()
    {
        if (StartLoading != null) StartLoading();
    }

    public static void OnEndLoading()
    {
        if (EndLoading != null) EndLoading();
    }

    public static void OnShowKeyboardWithOverlay(string title, string subtitle)
    {
        if (ShowKeyboardWithOverlay != null) ShowKeyboardWithOverlay(title, subtitle);
    }

    public static void OnHideKeyboardWithOverlay()
    {
        if (HideKeyboardWithOverlay != null) HideKeyboardWithOverlay();
    }

    public static void OnLocation(LocationInfo location) {
        if (Location != null) Location(location);
    }

    public static void OnTouchBegan() {
        if (TouchBegan != null) TouchBegan();
    }

    public static void OnNewNews(int count) {
        if (NewNews != null) NewNews(count);
    }
    #endregion

    #region Events delegates
    public static event Action GameTap;
    public static event Action<SwipeType> GameSwipe;
    public static event Action StartLoading;
    public static event Action EndLoading;
    public static event Action<string, string> ShowKeyboardWithOverlay;
    public static event Action HideKeyboardWithOverlay;
    public static event Action<LocationInfo> Location;
    public static event Action TouchBegan;
    public static event Action<int> NewNews; 
    #endregion
}
}
