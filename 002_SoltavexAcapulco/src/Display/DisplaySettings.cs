using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// Contains Eto colors, padding, fonts, size spacing, etc 
    /// for other Etoform elements & planes.
    /// </summary>
    public static class DisplaySettings
    {
        #region padding

        /// <summary>
        /// Spacing between an elements in a tableLayout
        /// </summary>
        /// <returns>Eto.Drawing.Size object</returns>
        public static Size cellSpace { get; } = new Size(2, 2);

        /// <summary>
        /// cellSpace and tableSpace are get-only. The other settings are public fields that any
        /// caller can reassign, and a new value affects only controls created afterwards.
        /// </summary>
        public static Padding tableSpace { get; } = new Padding(2);

        #endregion padding


        #region Fonts & tips

        ////Popup Tip for user input
        public static string txtBoxTip = "Press Enter to Register Values";

        ///<summary>// sets the display font based on this height</summary>
        public static int textheight = 18;


        ///<summary>
        /// Width for the toggle
        /// </summary>
        public static int ButtonWidth = 80;


        ///<summary>
        /// Fonts
        /// </summary>
        public static Font DisplayFont = Fonts.Cached("Helvetica", textheight, FontStyle.Bold);
        /// <summary>
        /// DisplayFont reads textheight when the class initializes, so textheight must stay
        /// declared above it. Changing textheight later does not resize that font.
        /// </summary>
        public static Font LabelFont = Fonts.Cached("Helvetica", 10, FontStyle.Bold);
        public static Font CheckFont = Fonts.Cached("Helvetica", 10, FontStyle.None);
        #endregion

        //Foregrounds and nameplates; which catagory they belong to
        #region layout

        /// <summary>
        /// sizing padding for TableLayout's lateral and longitudinal spacing.
        /// </summary>
        public static Size LayoutSize = new Size(4, 4);

        /// <summary>
        /// padding around the sides of the main panel.
        /// </summary>
        public static Padding LayoutPadding = new Padding(8);

        /// <summary>
        /// For the Eto UI.
        /// </summary>
        public static WrapMode TextWrap = WrapMode.Word;

        /// <summary>
        /// For the Eto UI.
        /// </summary>
        public static TextAlignment labelAlignment = TextAlignment.Left;

        /// <summary>
        /// dark grey for the main display.
        /// </summary>
        public static Color LabelGrey = Color.FromArgb(100, 100, 100);
        /// <summary>
        /// FromArgb with three arguments sets alpha to 255, so these colors are fully opaque.
        /// </summary>
        public static Color Newgrey = Color.FromArgb(230, 230, 230);
        public static Color ErrorBackground = Color.FromArgb(178, 34, 34);

        /// <summary>
        /// whitish color for the <see cref="TextBox"/> type.
        /// </summary>
        public static Color TextBoxCol = Colors.White;

        /// <summary>
        /// color for the ownerstyle panel, panel color stlye MD_ANGULAR.
        /// </summary>
        public static Color LayoutBackground = Colors.LightGrey;

        /// <summary>
        /// color for the ownerstyle panel, panel color stlye MD_ANGULAR.
        /// </summary>
        public static Color LayoutForeground = Colors.GhostWhite;

        #endregion
    }
}
