/*
 * Defines a Unity ScriptableObject asset with tournament settings: three prize tiers, the weekdays
 * it runs on, an opponent count that defaults to 99, and the save folders, file name and
 * compression flag for opponent data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Data
{
//  ---------------------------------------------------------------------
    // This SO will contain the info required for the tournament outside
    // of game code
    public class TournamentData : ScriptableObject
    {
    //  -----------------------------------------------------------------
        [Serializable]
        public struct TournamentPrize
        {
            /// <summary>
            /// Each tier's threshold is a plain int, and nothing here checks how the three tiers'
            /// thresholds relate to each other.
            /// </summary>
            public int threshold;
            public EventReward prize;
            public string tierDescription;
            public string tierSubstring;
        }

    //  -----------------------------------------------------------------
        public TournamentPrize firstPrize, secondPrize, thirdPrize;
        public List<DayOfWeek> tournamentDays;
        public int numberOfOpponents = 99;
        [Tooltip("The saved tournamement opponent data will be compressed.")]
        public bool useZip = false;
        public string gameSavePath = "/GameSave";
        public string tournamentDataPath = "/TournamentData";
        public string filename = "tournamentSaveData";
    }
}
