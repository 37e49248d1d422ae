/*
 * Lists three theme choices, and System comes first, which makes it the default value.
 */
namespace BradaVel.Presentation.Settings;

public enum ThemeMode
{
    System,
    Light,
    Dark
}
