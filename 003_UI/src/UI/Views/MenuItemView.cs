/*
 * Empty MonoBehaviour base for menu row views such as HeroMenuItemView.
 */
using UnityEngine;

namespace UI.Views
{
    public class MenuItemView : MonoBehaviour
    {
    }
}
