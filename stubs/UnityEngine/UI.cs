// Stand-in for the Unity engine's UI (UnityEngine.UI), events (UnityEngine.Events) and social API
// (UnityEngine.SocialPlatforms). Not the engine; only what the game's scripts and the host call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;

        /// <summary>20 units a line.</summary>
        public float preferredHeight { get { return string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length * 20; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>onClick is what the scene wires in the Inspector; the host invokes it on a tap.</summary>
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public UnityEvent<string> onValueChange = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Active starts out null in this stub, so these three members throw until the host sets
        /// it, while Unity fills Social.Active with a default platform on first use.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
