// Stand-in for Steamworks.NET (SteamUserStats) and Heathen's Steamworks Integration (SteamSettings, stat and achievement
// objects): no Steam client here, so values live in memory and every call fails while SteamSettings.Initialized is false.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        private static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();

        private static bool Running => HeathenEngineering.SteamworksIntegration.SteamSettings.Initialized;

        public static bool SetStat(string pchName, int nData)
        {
            if (!Running || pchName == null) return false;
            Stats[pchName] = nData;
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!Running || pchName == null) return false;
            Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!Running || pchName == null) return false;
            Achievements[pchName] = true;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!Running || pchName == null) return false;
            Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!Running || pchName == null) return false;
            Achievements[pchName] = false;
            return true;
        }

        /// <summary>Uploads the stats: succeeds only while "Steam" is running.</summary>
        public static bool StoreStats() => Running;
    }
}

namespace HeathenEngineering.SteamworksIntegration
{
    public class SteamSettings : ScriptableObject
    {
        /// <summary>True once the Steam API is initialised; false here (no Steam client) unless a test sets it.</summary>
        public static bool Initialized { get; set; }
    }

    public class IntStatObject : ScriptableObject
    {
        public string statName;

        public string Name => string.IsNullOrEmpty(statName) ? name : statName;

        public int Value => Steamworks.SteamUserStats.GetStat(Name, out var v) ? v : 0;

        public void SetIntStat(int value) => Steamworks.SteamUserStats.SetStat(Name, value);
    }

    public class AchievementObject : ScriptableObject
    {
        public string achievementId;

        public string Id => string.IsNullOrEmpty(achievementId) ? name : achievementId;

        public bool IsAchieved => Steamworks.SteamUserStats.GetAchievement(Id, out var achieved) && achieved;

        public void Unlock() => Steamworks.SteamUserStats.SetAchievement(Id);

        public void ClearAchievement() => Steamworks.SteamUserStats.ClearAchievement(Id);
    }
}
