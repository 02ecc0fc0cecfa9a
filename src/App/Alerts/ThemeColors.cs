/*
 * Holds the colors the UI reads as static fields; ApplyDarkTheme and ApplyLightTheme overwrite
 * only WindowBackground, PanelBackground and LightText, leaving every other color, including the
 * read-only accents, as initialized.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Alerts
{
    internal static class ThemeColors
    {

        /// <summary>
        /// Sets the three theme colors back to the values the fields start with, so calling it
        /// after ApplyLightTheme undoes that switch.
        /// </summary>
        internal static void ApplyDarkTheme()
        {
            WindowBackground = Color.FromArgb(255, 27, 28, 33);
            PanelBackground = Color.FromArgb(255, 32, 34, 46);
            LightText = Color.White;
        }

        /// <summary>
        /// Gives WindowBackground and LightText the same value as SelectionBlue while panels turn
        /// white.
        /// </summary>
        internal static void ApplyLightTheme()
        {
            WindowBackground = Color.FromArgb(255, 45, 55, 80);
            PanelBackground = Color.White;
            LightText = Color.FromArgb(255, 45, 55, 80);
        }
        /// <summary>
        /// These fields are not read-only, so any code can reassign them, and readers get whichever
        /// value is current when they read.
        /// </summary>
        internal static Color WindowBackground = Color.FromArgb(255, 27, 28, 33);
        internal static Color PanelBackground = Color.FromArgb(255, 32, 34, 46);
        internal static Color DefaultText = Color.White;
        internal static Color LightText = Color.White;
        internal static Color MutedText = Color.Gainsboro;
        public static readonly Color AccentBlue = Color.FromArgb(255, 100, 150, 255);
        public static readonly Color AccentGold = Color.FromArgb(255, 255, 200, 100);
        public static readonly Color AccentOrange = Color.FromArgb(255, 255, 150, 80);
        public static readonly Color AccentRed = Color.FromArgb(255, 255, 100, 100);
        public static readonly Color AccentPurple = Color.FromArgb(255, 200, 150, 255);
        internal static Color DarkGreen = Color.FromArgb(255, 60, 130, 60);
        internal static Color AccentCyan = Color.FromArgb(255, 57, 255, 222);
        internal static Color AccentPink = Color.FromArgb(255, 255, 105, 180);
        internal static Color AccentMagenta = Color.FromArgb(255, 255, 100, 190);
        internal static Color AccentLime = Color.FromArgb(255, 180, 255, 80);
        internal static Color AccentAmber = Color.FromArgb(255, 255, 180, 50);
        internal static Color SilverText = Color.FromArgb(255, 199, 200, 205);
        internal static Color GrayText = Color.FromArgb(255, 119, 121, 138);
        internal static Color SlateBorder = Color.FromArgb(255, 69, 80, 110);
        internal static Color PanelShade = Color.FromArgb(255, 32, 34, 46);
        internal static Color NeutralGray = Color.FromArgb(255, 100, 100, 100);
        internal static Color SelectionBlue = Color.FromArgb(255, 45, 55, 80);
        internal static Color TransparentColor = Color.Transparent;
    }
}
