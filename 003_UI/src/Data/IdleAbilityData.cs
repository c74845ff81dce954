/*
 * Asset for an idle ability: a multiplier, a duration stored in seconds, and the text and icons
 * for the query and claim dialogs.
 */
using System;
using UnityEngine;

namespace Data
{
    public class IdleAbilityData : ScriptableObject
    {
        public double multiplier;
        
        [SerializeField]
        private int m_DurationInSeconds;

        public string queryDialogText;

        public string queryDialogRewardText;

        public Sprite queryDialogRewardIcon;

        public string claimDialogText;

        public string claimDialogRewardText;

        public Sprite claimDialogRewardIcon;

        /// <summary>
        /// Built fresh on each access from the stored seconds; TimeSpan carries the overflow, so 90
        /// becomes 1 minute 30 seconds.
        /// </summary>
        public TimeSpan duration
        {
            get { return new TimeSpan(0, 0, this.m_DurationInSeconds); }
        }
    }
}
