namespace Data
{
    /// <summary>
    /// What a consumable does when used. Stored by number in ConsumableData assets, so add new
    /// effects only at the end.
    /// </summary>
    public enum EConsumableEffect
    {
        GoldOnTap,
        InstantDeath,
        TapDamageBoost,
        ExtraFleeceChance,
        ResetCooldowns,
        CritDamage,
        AddLevel,
        AddLevelSidekicks,
        OneTapEnemyKill,
        QuarterOfFans,
        DayOfIdleGold
    };
}
