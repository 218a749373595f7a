/*
 * Sets a view's absolute layout bounds, but skips a null view and default or empty bounds, so the
 * current placement stays.
 */
using Microsoft.Maui.Graphics;

namespace selmeRex.Maui.AppSource.Extensions
{
    public static class LayoutExtensions
    {
        public static void LayoutChildTo(
            this AbsoluteLayout absoluteLayout,
            View view,
            Rect bounds)
        {
            if (view == null || bounds == default(Rect) || bounds.IsEmpty)
                return;

            AbsoluteLayout.SetLayoutBounds(view, bounds);
        }
    }
}
