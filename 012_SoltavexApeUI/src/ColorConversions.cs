/*
 * Converts colours between System.Drawing and Eto through the packed ARGB integer, which keeps
 * alpha, and formats a colour as #RRGGBB hex.
 */
#region

using Eto.Drawing;

#endregion

namespace Soltavex.Ape.UI;
public static class ColorConversions
{

    public static Eto.Drawing.Color ConvertToEto(System.Drawing.Color color)
    {
        return Color.FromArgb(color.ToArgb());
    }
    
    public static System.Drawing.Color ConvertToSystem(Eto.Drawing.Color color)
    {
        return System.Drawing.Color.FromArgb(color.ToArgb());
    }

    /// <summary>
    /// Alpha is dropped; for example, R 255, G 128, B 0 gives "#FF8000".
    /// </summary>
    public static string ConvertToHex(System.Drawing.Color color)
    {
        var RGB = "#";
        RGB += color.R.ToString("X2");
        RGB += color.G.ToString("X2");
        RGB += color.B.ToString("X2");
        return RGB;
    }
}
