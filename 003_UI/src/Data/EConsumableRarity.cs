/*
 * Rarity levels for consumables, valued 0 to 3 in declared order.
 */
namespace Data
{
    public enum EConsumableRarity
    {
        Common,
        Uncommon,
        Rare,
        UltraRare
    };
}
