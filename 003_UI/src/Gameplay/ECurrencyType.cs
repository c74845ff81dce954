/*
 * The two currency kinds, Hard and Soft, passed to OnCollectCurrency callbacks.
 */
namespace Gameplay
{
    public enum ECurrencyType
    {
        Hard,
        Soft
    }
}
