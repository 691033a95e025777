// Stands in for the platform's games service (achievements and leaderboard behind a sign-in): reported scores and
// unlocked achievements are logged and kept in lists for a test to read.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class SocialWrapper
    {
        public static SocialWrapper Instance { get; } = new SocialWrapper();

        public readonly List<long> ReportedScores = new List<long>();
        public readonly List<string> UnlockedAchievements = new List<string>();

        public void ReportScore(long score)
        {
            ReportedScores.Add(score);
            Debug.Log($"[social] score {score}");
        }

        public void UnlockAchievement(string id)
        {
            UnlockedAchievements.Add(id);
            Debug.Log($"[social] achievement {id}");
        }
    }
}
