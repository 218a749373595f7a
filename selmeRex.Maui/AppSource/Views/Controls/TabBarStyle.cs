/*
 * Two appearance choices for a tab bar: light or transparent.
 */
namespace selmeRex.Maui.AppSource.Views.Controls;

public enum TabBarStyle
{
    Light,
    Transparent
}
