/*
 * UI elements an onboarding highlight can target, such as the upgrade, quickbuy and fight buttons.
 */
namespace UI.Views
{
    public enum EOnboardingHighlightTarget
    {
        HeroUpgrade,
        HeroAbility,
        SidekickUpgrade,
        HeroQuickbuy,
        SidekickQuickbuy,
        FightButton,
        EncoreButton,
        StageUpgrade,
        BonusMultiplierButton
    }
}
