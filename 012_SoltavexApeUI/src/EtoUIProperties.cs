/*
 * Holds shared layout values for the Eto UI: paddings, control sizes, fonts, colors, the
 * bounding-box compute mode names and the toolbar minimum width. Every member is static or const,
 * so callers read them through the class name without creating an instance.
 */
using Eto.Drawing;
using System.Collections.Generic;

namespace Soltavex.Ape.UI
{
    public class EtoUIProperties
    {
        #region Paddings

        /// <summary>
        /// The minimum padding in Eto dialogs.
        /// </summary>
        public const int EtoDialogMinPadding = 2;

        /// <summary>
        /// Horizontal padding in Eto dialogs.
        /// </summary>
        public const int EtoDialogHorizontalPadding = 8;

        /// <summary>
        /// Unlike the const values, these static properties are read at run time, so code that uses
        /// them sees a changed value without being rebuilt.
        /// </summary>
        public static int RowCellHorizontalPadding { get; } = 18;

        public static int RowCellTopPadding { get; } = 2;

        public static int MinPadding { get; } = 1;
        #endregion

        #region Control Heights

        /// <summary>
        /// Fixed height for most input controls in Eto dialogs.
        /// </summary>
        public const int InputControlHeight = 24;

        /// <summary>
        /// Fixed size for buttons in Eto dialogs.
        /// </summary>
        public const int InputButtonSize = 36;

        #endregion

        #region Fonts

        /// <summary>
        /// Each font is created once, when the class is first used, and the same instance is shared
        /// by every control that reads the field.
        /// </summary>
        public static readonly Font GroupBoxTitleFont = new Font("sans-serif", 1f, FontStyle.None, FontDecoration.None);

        public static readonly Font ExpanderFont = new Font("sans-serif", 8, FontStyle.Bold, FontDecoration.None);

        public static readonly Font BrickRegularFont = new Font("Helvetica", 8, FontStyle.None, FontDecoration.None);

        public static readonly Font EtoDialogRegularFont = new Font("Helvetica", 9, FontStyle.None, FontDecoration.None);

        public static readonly Font EtoDialogBoldFont = new Font("sans-serif", 9, FontStyle.Bold, FontDecoration.None);
        #endregion
        #region Colors

        /// <summary>
        /// Eto's FromArgb takes red, green, blue and then alpha, so each of these colors is a fully
        /// opaque gray.
        /// </summary>
        public static Color BrickBackgroundColor { get; } = Color.FromArgb(245, 245, 245, 255);

        public static Color ButtonBackgroundColor { get; } = Color.FromArgb(235, 235, 235, 255);

        public static Color ButtonTextColor { get; } = Color.FromArgb(80, 80, 80, 255);

        public static Color TBBackgroundColor { get; } = Color.FromArgb(240, 240, 240, 255);

        public static Color TBTextColor { get; } = Color.FromArgb(35, 35, 35, 255);

        public static Color LabelTextColor { get; } = Color.FromArgb(15, 15, 15, 255);

        public static Color DialogTextBoxText { get; } = Color.FromArgb(40, 40, 40, 255);

        public static Color HighlightColor { get; } = Colors.CadetBlue;

        #endregion

        #region Collections
        /// <summary>
        /// The getter always returns the same list instance. The property cannot be reassigned, but
        /// any holder of the list can change its entries.
        /// </summary>
        public static List<string> BBoxComputeModeCollection { get; } = new List<string>
        {
            "Quick",
            "2 degree steps (Slow)",
            "1 degree steps (Slow)",
            "0.5 degree steps (Very Slow)"
        };
        #endregion

        #region Toolbar Properties
        public const int ToolBarMinWidth = 280;
        #endregion
    }
}
