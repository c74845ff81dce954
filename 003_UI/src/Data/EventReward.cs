/*
 * One event reward: a display name, an icon sprite, a reward kind and a double amount. Both the
 * reward kind enum and the struct are serializable, so Unity can store them in assets and
 * inspector fields.
 */
using UnityEngine;
using System;
using GameClient.Localization;

namespace Data
{
    public enum EEventRewardType
    {
        SoftCurrency,
        CommonConsumable,
        HardCurrency,
        UncommonConsumable,
        Fans,
        ChapterUnlock
    };

    [Serializable]
    public struct EventReward
    {
        public string name;
        public Sprite icon;
        public EEventRewardType rewardType;
        public double rewardAmount;
    }
}
