// Stand-in for the Steamworks wrapper component on the game's main object. When it wakes it sets
// up Steamworks.SteamInterface, which the scripts use for the player's name and for achievements
// and stats. This one is not logged in anywhere: IsAvailable is false, and the stats and
// achievements are kept in memory for the run (they start unset; the game keeps its own copy in
// its save files). SteamDebugVisible is the debug panel switch that MainGame toggles with F9.
using System.Collections.Generic;
using UnityEngine;

public class Steamworks : MonoBehaviour {
    /// <summary>The Steam interface; null until a Steamworks component has woken.</summary>
    public static SteamClient SteamInterface { get; private set; }

    public bool SteamDebugVisible;

    void Awake() {
        if (SteamInterface == null) SteamInterface = new SteamClient();
    }

    public class SteamClient {
        /// <summary>Whether a Steam user is logged in; never here.</summary>
        public bool IsAvailable { get { return false; } }
        public SteamFriends Friends { get; private set; }
        public SteamUserStats Stats { get; private set; }

        internal SteamClient() {
            Friends = new SteamFriends();
            Stats = new SteamUserStats();
        }
    }

    public class SteamFriends {
        /// <summary>The logged-in user's name; empty, as nobody is logged in.</summary>
        public string GetPersonaName() { return string.Empty; }
    }

    /// <summary>Achievements (unlocked or not) and stats by name, in memory.</summary>
    public class SteamUserStats {
        readonly HashSet<string> achieved = new HashSet<string>();
        readonly Dictionary<string, float> stats = new Dictionary<string, float>();

        public bool SetAchievement(string name) { achieved.Add(name); return true; }
        public bool ClearAchievement(string name) { achieved.Remove(name); return true; }
        public bool GetAchievement(string name, out bool achieved) {
            achieved = this.achieved.Contains(name);
            return true;
        }

        public bool SetStat(string name, float value) { stats[name] = value; return true; }
        /// <summary>A stat never set reads 0.</summary>
        public bool GetStat(string name, out float value) {
            stats.TryGetValue(name, out value);
            return true;
        }
    }
}
