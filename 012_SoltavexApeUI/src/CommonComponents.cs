/*
 * Holds ready-made controls as static fields: a 48 by 48 logo image loaded from an embedded icon
 * resource, and three horizontal splitters in the layout background color that differ only in
 * width (40, 20 and 5). Each field is created once, when the class is first used.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public static class CommonComponents
   {
        public static ImageView apeLogoModals = new ImageView
        {
            Image = Icon.FromResource("Soltavex.Ape.UI.Resources.220727_Ape_logo_notransparency-01.ico"),
            Height = 48,
            Width = 48
        };

        public static Splitter apeButtonSplitter = new Splitter
        {
            Orientation = Orientation.Horizontal,
            BackgroundColor = UIStyles.layout_Background,
            Width = 40
        };

        public static Splitter apeButtonSplitterSmall = new Splitter
        {
            Orientation = Orientation.Horizontal,
            BackgroundColor = UIStyles.layout_Background,
            Width = 20
        };

        public static Splitter apeButtonSplitterTiny = new Splitter
        {
            Orientation = Orientation.Horizontal,
            BackgroundColor = UIStyles.layout_Background,
            Width = 5
        };

   }
}
