/*
 * Purchase effect targets: hero and sidekick upgrades, the hero ability, and both quickbuys.
 */
namespace UI.Views
{
    public enum PurchaseVFXTarget
    {
        HeroUpgrade,
        HeroAbility,
        SidekickUpgrade,
        HeroQuickbuy,
        SidekickQuickbuy
    }

}
