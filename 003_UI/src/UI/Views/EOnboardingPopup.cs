/*
 * Kinds of onboarding popup, FailBoss through IdleGold, counting up from 0.
 */
namespace UI.Views
{
	public enum EOnboardingPopup
	{
		FailBoss,
		FirstEncore,
        Consumables,
        MaxInventory,
        Sidekicks,
        IdleGold
	}
}
