/*
 * Menu indices 0 to 3: Hero, Sidekick, Rewind and Shop.
 */
namespace UI.Views
{
    public enum EMenuIndex
    {
        Hero,
        Sidekick,
        Rewind,
        Shop
    }

}
