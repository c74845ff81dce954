/*
 * Gameplay states covering progression, bosses, grinding and daily modes.
 */
namespace UI.Models
{
    public enum EGameplayState
    {
        Progression,
        MiniBoss,
        MainBoss,
        Grind,
        DailyProgression,
        DailyBoss
    }

}
