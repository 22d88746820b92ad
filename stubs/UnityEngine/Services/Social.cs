// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center): a local player, scores and achievements kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
    }

    public interface IAchievement
    {
    }

    class LocalUser : ILocalUser
    {
        public string id { get { return "G:" + userName; } }
        /// <summary>
        /// The name comes from the GC_USER environment variable, else "Player", while Game Center
        /// reports the signed-in player's own name.
        /// </summary>
        public string userName { get { return Environment.GetEnvironmentVariable("GC_USER") ?? "Player"; } }
        public bool authenticated { get; private set; }

        /// <summary>
        /// Authentication always succeeds here and calls back at once, whereas Game Center signs in
        /// asynchronously and can report failure.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    class Score : IScore
    {
        public string leaderboardID { get; set; }
        public string userID { get; set; }
        public long value { get; set; }
    }

    class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        static readonly List<Score> scores = new List<Score>();
        static readonly List<Achievement> achievements = new List<Achievement>();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>Keeps the best score of each user on each board.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                var old = scores.Find(s => s.leaderboardID == board && s.userID == user.id);
                if (old == null)
                    scores.Add(new Score { leaderboardID = board, userID = user.id, value = score });
                else
                    old.value = Math.Max(old.value, score);
            }
            callback(user.authenticated);
        }

        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            callback(scores.Where(s => s.leaderboardID == board).OrderByDescending(s => s.value).ToArray());
        }

        /// <summary>The only user known here is the local one.</summary>
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            callback(userIDs.Where(id => id == user.id).Select(id => (IUserProfile)user).ToArray());
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                var old = achievements.Find(a => a.id == achievementID);
                if (old == null)
                    achievements.Add(new Achievement { id = achievementID, percentCompleted = progress });
                else
                    old.percentCompleted = Math.Max(old.percentCompleted, progress);
            }
            callback(user.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(achievements.ToArray());
        }
    }
}
