/*
 * Languages the game client can select, with chinese and chineseTraditional kept as separate
 * entries.
 */
namespace GameClient.Localization
{
    public enum ELocalization
    {
        english,
        french,
        italian,
        german,
        spanish,
        portuguese,
        russian,
        chinese,
        chineseTraditional,
        japanese,
        korean,
    }
}
