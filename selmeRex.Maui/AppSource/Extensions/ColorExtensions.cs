/*
 * Keeps a color's red, green and blue channels and replaces its alpha with the given opacity.
 */
using Microsoft.Maui.Graphics;

namespace selmeRex.Maui.AppSource.Extensions
{
    public static class ColorExtensions
    {
        public static Color WithOpacity(this Color color, double opacity)
        {
            return Color.FromRgba(color.Red, color.Green, color.Blue, opacity);
        }
    }
}
