/*
 * Parameterless callback type that OnCollectConsumableStart handlers can hand back by reference.
 */
namespace Gameplay.Views
{
    public delegate void OnCollectConsumableEnd();
}
