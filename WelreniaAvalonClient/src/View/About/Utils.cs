using System;
using System.Windows;

namespace Welrenia.Avalon.Client.View.About
{
    public static class Utils
    {
        /// <summary>
        /// Shrinks the rect by the thickness on each side; a side that would go negative ends at
        /// zero size.
        /// </summary>
        public static Rect Deflate(Rect rect, Thickness thickness)
        {
            return new Rect(rect.Left + thickness.Left,
                rect.Top + thickness.Top,
                Math.Max(0.0, rect.Width - thickness.Left - thickness.Right),
                Math.Max(0.0, rect.Height - thickness.Top - thickness.Bottom));
        }
    }
}
