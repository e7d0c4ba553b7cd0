// Stand-in for the Google Play Games plug-in: a platform whose local user always signs in, keeping
// the best score per leaderboard in memory and printing a board when it is shown. Not the plug-in;
// only what the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        bool signedIn;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Console.WriteLine("Play Games: signed in");
            callback(true);
        }

        public void SignOut()
        {
            signedIn = false;
            Console.WriteLine("Play Games: signed out");
        }

        /// <summary>Keeps the best score for the board while signed in; fails while signed out.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (signedIn && (!scores.TryGetValue(board, out best) || score > best)) scores[board] = score;
            callback(signedIn);
        }

        public void ShowLeaderboardUI()
        {
            foreach (string board in scores.Keys) ShowLeaderboardUI(board);
        }

        public void ShowLeaderboardUI(string board)
        {
            long best;
            Console.WriteLine("Play Games leaderboard " + board + ": " + (scores.TryGetValue(board, out best) ? best.ToString() : "no score"));
        }
    }
}

namespace GooglePlayGames.BasicApi.AppState
{
    public interface OnStateLoadedListener { }

    public interface AppStateClient
    {
        void LoadState(int slot, OnStateLoadedListener listener);
        void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class Misc
    {
        public static T CheckNotNull<T>(T value)
        {
            if (value == null) throw new ArgumentNullException();
            return value;
        }
    }
}
