// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: sign-in succeeds, the best score per board is kept, the board UI prints them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                // Sign-in always succeeds here, with no platform prompt; on a real platform
                // Authenticate can call back false.
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        static LocalUser user = new LocalUser();
        static readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>(StringComparer.Ordinal);

        public static ILocalUser localUser => user;

        internal static void Reset()
        {
            user = new LocalUser();
            best.Clear();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            if (!best.TryGetValue(board, out long kept) || score > kept) best[board] = score;
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            if (best.Count == 0) Debug.Log("Leaderboard: no scores");
            foreach (var pair in best) Debug.Log("Leaderboard " + pair.Key + ": " + pair.Value);
        }
    }
}
