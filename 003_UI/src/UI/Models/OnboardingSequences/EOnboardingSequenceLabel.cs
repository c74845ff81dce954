/*
 * Labels for onboarding sequence steps, grouped by blank lines: pointer, popup and tap control;
 * hero and sidekick upgrades; skill and encore; stage and boss; popups with the connect and
 * rate-game buttons; and finally the bonus multiplier.
 */
namespace UI.Models.OnboardingSequences
{
    public enum EOnboardingSequenceLabel
    {
        HideOnboardingPointer,
        HidePopup,
        ShowStartTapping,
        HideStartTapping,
        
        HighlightUpgradeMainHero,
        HighlightMainHeroQuickbuy,
        HighlightFirstSidekick,
        ShowSidekickPopup,
        HighlightSidekickQuickbuy,
        
        HighlightPlayerSkill,
        HighlightEncoreButton,
        ShowEncorePopup,
        
        HighlightStageUpgrade,
        ShowFailBossPopup,
        HighlightFightBossButton,

        ShowConsumablesPopup,
        ShowMaxInventoryPopup,
        ShowIdleGoldPopup,
        ShowRateGamePopup,
        ConnectConfirmButton,
        ConnectDeclineButton,
        OpenRateGame,

        HighlightBonusMultiplier
    }
}
