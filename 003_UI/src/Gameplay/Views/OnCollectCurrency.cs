/*
 * Callback that carries the currency type and the collected amount as a double.
 */
namespace Gameplay.Views
{
    public delegate void OnCollectCurrency(ECurrencyType ctype, double amount);
}
