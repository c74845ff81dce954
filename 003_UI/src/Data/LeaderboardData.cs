/*
 * Asset holding the leaderboard key used for ghost data.
 */
using UnityEngine;

namespace Data
{
    public class LeaderboardData : ScriptableObject
    {
		public string ghostDataLeaderboardKey = "YOUR_GHOST_DATA_LEADERBOARD_KEY";
    }
}
