/*
 * Defines a fixed palette as static Color fields built with Color.FromArgb from red, green and
 * blue components, some written in hex and some in decimal. The three-argument overload gives
 * every colour full opacity. The fields are public and not readonly, so assigning one changes it
 * for every later reader in the process.
 */
using System.Drawing;

namespace GARRALIA.SharedClasses.Style
{
    public static class Colors
    {
        static public Color BLUE_DARK = Color.FromArgb(0x02, 0x38, 0x59);
        static public Color BLUE_MEDIUM = Color.FromArgb(0x00, 0x4B, 0x85);
        static public Color BLUE_LIGHT = Color.FromArgb(0x69, 0xCE, 0xF6);
        static public Color BLUE_LIGHT_30PCT = Color.FromArgb(0xD2, 0xF0, 0xFC);
        static public Color ORANGE = Color.FromArgb(229, 119, 38);
        static public Color YELLOW = Color.FromArgb(255, 210, 0);
        static public Color WHITE = Color.FromArgb(255, 255, 255);
        static public Color ALT_BLUE_GREY1 = Color.FromArgb(102, 149, 181);
        static public Color ALT_BLUE_GREY2 = Color.FromArgb(93, 185, 228);
        static public Color ALT_BLUE_TURQUOISE = Color.FromArgb(0, 178, 247);
        static public Color ALT_RED = Color.FromArgb(181, 29, 24);
        static public Color ORANGE_GENERAL = Color.FromArgb(229, 119, 37);
        static public Color BLUE_DARK_GENERAL = Color.FromArgb(0, 57, 100);
        static public Color BLUE_LIGHT_GENERAL = Color.FromArgb(0, 99, 176);
        static public Color ORANGE_LIGHT_GENERAL = Color.FromArgb(255, 192, 128);
        static public Color YELLOW_GENERAL = Color.FromArgb(254, 205, 11);
    }
}
