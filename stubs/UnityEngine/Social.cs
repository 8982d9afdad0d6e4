// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center / Google Play Games): a local user that
// authenticates when asked, and records of the scores and achievement progress reported.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            /// <summary>
            /// Always succeeds here; on a device, authentication can fail or be cancelled.
            /// </summary>
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }

        static LocalUser _user = new LocalUser();
        /// <summary>Stand-in only: the scores reported (board id, score) and the achievement progress reported (id, percent).</summary>
        public static readonly List<(string board, long score)> ReportedScores = new List<(string, long)>();
        public static readonly List<(string id, double progress)> ReportedProgress = new List<(string, double)>();

        static Social() { Engine.Resetting += () => { _user = new LocalUser(); ReportedScores.Clear(); ReportedProgress.Clear(); }; }

        public static ILocalUser localUser { get { return _user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            ReportedScores.Add((board, score));
            callback?.Invoke(_user.authenticated);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress.Add((achievementID, progress));
            callback?.Invoke(_user.authenticated);
        }
    }
}
