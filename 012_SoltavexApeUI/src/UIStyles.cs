/*
 * Collects the styling for the Eto UI: string keys for named styles, shared colors, paddings,
 * fonts and size constants, and InitializeStyles, which registers a handler per key and control
 * type with Eto.Style.Add. A control gets a handler's settings when its Style string matches the
 * key and it is of that handler's type, and handlers registered with a null key apply to every
 * instance of the type. Eto runs a style handler when a control is created or its Style is set, so
 * InitializeStyles has to run before the styled controls are built. Most handlers read the values
 * above, so changing one here restyles every control that uses its key.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Eto styling (common components & styles)
    /// </summary>
    public static class UIStyles
    {

        #region UI Styles
        /// <summary>
        /// These strings are the style keys. A control opts in by setting its Style property to the
        /// same text, so changing a value here without changing the callers means their controls no
        /// longer get the styling.
        /// </summary>
        public const string HEADERDROPDOWN_STYLE = "HeaderDropdown";
        public const string HEADERBUTTON_STYLE = "HeaderButton";
        public const string HEADERTEXT_STYLE = "HeadersTitleText";
        public const string HEADERLAYOUT_STYLE = "HeaderTableLayout";

        public const string APESTACKPANEL_STYLE = "ApeStackPanel";
        public const string APEBUTTON_STYLE = "ApeButton";
        public const string APETABLELAYOUT_STYLE = "ApeTableLayout";
        public const string APELABEL_STYLE = "ApeLabel";
        public const string APEMETADATALABEL_STYLE = "ApeMetaDataLabel";
        public const string APENUMBERBOX_STYLE = "ApeNumberBox";
        public const string APEBRICKCONTAINER_STYLE = "ApeBrickContainer";
        public const string APEBRICKHEADER_STYLE = "ApeBrickHeader";
        public const string APEBRICKCOLLECTION_STYLE = "ApeBrickCollection";
        public const string APEBRICKCOLLECTION_EDITINGDISABLED_STYLE = "ApeBrickCollectionEditingDisabled";
        public const string APEBRICKEXPANDERICON_STYLE = "ApeBrickExpanderIcon";
        public const string APEBRICK_HEADER_STYLE = "ApeBrickHeaderStyle";
        public const string APEGRID_TEXTBOX_STYLE = "ApeBrickTextBox";
        public const string GROUPBOX_STYLE = "ApeGroupBoxStyle";
        
        /// <summary>
        /// modals_Button and the layout_ keys below are properties rather than constants, but they
        /// serve as style names the same way. InitializeStyles registers modals_Button for Button,
        /// layout_BrickGroup for Splitter, layout_BrickGroupList and layout_BrickWarningMessages
        /// for TableLayout, and layout_BrickGroupHeader for Label.
        /// </summary>
        public static string modals_Button { get; } = "modalButton";
        
        /// <summary>
        /// Brick Group Collection
        /// </summary>
        public static string layout_BrickGroup { get; } = "layoutBrickGroup";
        public static string layout_BrickGroupList { get; } = "layoutBrickGroupList";
        public static string layout_BrickGroupHeader { get; } = "layoutBrickGroupHeader";
        public static string layout_BrickWarningMessages { get; } = "layoutBrickWarningMessages";
        #endregion


        #region Base Group - Name
        /// <summary>
        /// Color.FromArgb here takes red, green, blue and then alpha, so 255 as the fourth value is
        /// fully opaque, and calls with only three values are opaque too.
        /// </summary>
        public static readonly Color CONTENT_BACKGROUNDCOLOR = Color.FromArgb(234, 236, 240, 255);
        public static readonly Color EDITING_DISABLED_COLOR = Color.FromArgb(120, 120, 120, 255);
        /// <summary>
        /// Padding takes left, top, right and bottom, so CONTENT_PADDING leaves 4 only below the
        /// content, while BRICKS_PADDING puts 2 on every side.
        /// </summary>
        public static readonly Padding CONTENT_PADDING = new Padding(0, 0, 0, 4);
        public static readonly Padding BRICKS_PADDING = new Padding(2);

        /// <summary>
        /// Header Panel with light header
        /// </summary>
        public static readonly Padding HEADER_PADDING = new Padding(10, 5, 10, 5);


        /// <summary>
        /// CONTENT_FONT names the generic sans-serif family, which Eto maps to the platform's
        /// default sans font.
        /// </summary>
        public static readonly FontFamily CONTENT_FONT = new FontFamily("sans-serif");
        public static readonly Font contentFont = new Font("sans-serif", 10);
        public static readonly Font eulaFont = new Font("sans-serif", 8);
        public static readonly Padding licensingDialoguePadding = new Padding(40, 20, 40, 20);

        /// <summary>
        /// Font heights are point sizes passed to the Font constructor; the metadata label adds one
        /// to CONTENT_FONT_HEIGHT to get a 9-point font.
        /// </summary>
        public const int HEADER_FONT_HEIGHT = 12;
        public const int CONTENT_FONT_HEIGHT = 8;
        public const int BUTTON_FONT_HEIGHT = 8;
        /// <summary>
        /// This is an underlined, link-style font at the content height of 8.
        /// </summary>
        public static readonly Font LINKBUTTON_FONT = new Font("sans-serif", CONTENT_FONT_HEIGHT, FontStyle.None, FontDecoration.Underline);
        #endregion

        #region Eto Panels Group
        public static int etoPanelRounding { get; set; } = 3;
        #endregion

        #region Common Variables
        /// <summary>
        /// The width limits run from 350 down to the 250 minimum. button_Height of 22 is the Height
        /// that both the modal and ApeButton handlers assign.
        /// </summary>
        public const int etoPanelWidthThresholdRhinoObj = 350;
        public const int etoPanelWidthThreshold = 300;
        public const int etoPanelMinimalWidth = 250;
        public const int button_Height = 22;
        public const int font_BrickGroupHeight = 10;
        public const int stack_Padding = 4;

        //Modal sizing & padding
        public const int modal_Padding = 30;
        public const int modal_Height = 360;
        public const int modal_Width = 520;

        //Licensing modal
        public const int licensing_ChooseDialogHeight = 400;
        public const int licensingButtonSpacing = 120;
        public const int licen_ButtonStack_Spacing = 30;
        #endregion

        #region Layout Group
        /// <summary>
        /// layout_Background is opaque white; CommonComponents paints its splitters with it, and
        /// the modal button handler uses it as the button background.
        /// </summary>
        public static Color layout_Background { get; } = Color.FromArgb(255, 255, 255);
        public static Color layout_BrickGroupBackground { get; } = Color.FromArgb(225, 225, 225, 255);
        public static Color layout_DisabledSolver { get; } = Color.FromArgb(235, 64, 52, 255);
        public static Color layout_BrickGroupSplitterColor { get; } = Color.FromArgb(245, 245, 245, 255);

        /// <summary>
        /// Padding, spacing & background color.
        /// </summary>
        public static Color font_BrickHeaderColor { get; } = Color.FromArgb(90, 90, 90, 255);
        /// <summary>
        /// The enabled button fill is a light gray (230) and the disabled fill a dark gray (60).
        /// HEADERBUTTON_STYLE uses the enabled fill for both Button and EtoDrawableIconButton.
        /// </summary>
        public static Color button_BackgroundEnabled { get; } = Color.FromArgb(230, 230, 230, 255);
        public static Color button_BackgroundDisabled { get; } = Color.FromArgb(60, 60, 60, 255);

        /// <summary>
        /// Size values are width and height pairs, so the 2 by 2 and 4 by 4 spacings give equal
        /// gaps in both directions.
        /// </summary>
        public static Size panel_ResponsiveRow_Spacing { get; } = new Size(2, 2);

        /// <summary>
        /// Spacing between objects
        /// </summary>
        public static Size layout_Spacing { get; } = new Size(4, 4);

        /// <summary>
        /// Padding inside the panel layout
        /// </summary>
        public static Padding layout_Padding { get; } = new Padding(4);
        /// <summary>
        /// This is the same 4 on every side as layout_Padding, but kept as a separate value.
        /// </summary>
        public static Padding layout_ExpandedPadding { get; } = new Padding(4);

        public const int layout_PanelPadding = 2;
        public const int layout_BrickGroupColorWidth = 5;

        /// <summary>
        /// Most group headers should use this font
        /// </summary>
        public static Font font_GroupHeader { get; } = new Font(CONTENT_FONT, 10f);
        #endregion

        #region Branding
        //Modal
        public const string modal_Placeholder_Email = "someone@company.example";
        #endregion

        #region etoBrick UI variables

        /// <summary>
        /// use unique colors for each tag to make it easy to tell them apart in volumes
        /// </summary>
        public static List<Color> brickGroupEtoColors { get; } = new List<Color>
        {
            Color.FromArgb(100,149,237,255),
            Color.FromArgb(255,153,51,255),
            Color.FromArgb(0,171,189,255),
            Color.FromArgb(255,145,105,255),
            Color.FromArgb(56,59,115,255),
            Color.FromArgb(245,88,49,255),
            Color.FromArgb(217,230,41,255),
            Color.FromArgb(230,23,85,255),
            Color.FromArgb(74,129,217,255),
            Color.FromArgb(156,42,42,255),
            Color.FromArgb(52,69,125,255),
            Color.FromArgb(189,250,97,255),
            Color.FromArgb(126,74,158,255),
            Color.FromArgb(255,145,105,255)
        };
        #endregion

        #region EtoBrick and EtoExpander

        /// <summary>
        /// GroupBoxHeaderFont and etoBrickExpanded_Font are static fields without readonly, so an
        /// assignment anywhere replaces them for every later reader.
        /// </summary>
        public static Font GroupBoxHeaderFont = new Font(CONTENT_FONT, CONTENT_FONT_HEIGHT);
        /// <summary>
        /// An alpha of 200 out of 255 makes this black label text about 78% opaque.
        /// </summary>
        public static readonly Color etoBrickExpanded_LabelTextColor = Color.FromArgb(0, 0, 0, 200);
        public static Font etoBrickExpanded_Font = new Font("sans serif", 4f);
        public const int button_FlatEnabled_Size = 20;
        public const int button_FlatDisabled_Size = 15;
        public const double etoBrickExpanded_LabelTextHeight = 10;
        public const double etoBrickExpanded_ButtonTextHeight = 4;

        #endregion
        public static bool switcher { get; set; } = false;

        /// <summary>
        /// Initialize styles for the planner
        /// </summary>
        public static void InitializeStyles()
        {
            // modals
            Eto.Style.Add<Button>(modals_Button, button =>
            {
                // Buttons styled modals_Button get the shared height of 22 and the white
                // background.
                button.Height = button_Height;
                button.BackgroundColor = layout_Background;
            });

            // Header Dropdowns (Project & Profile Management)
            Eto.Style.Add<Button>(HEADERBUTTON_STYLE, button =>
            {
                button.Size = new Size(20, 20);
                button.BackgroundColor = button_BackgroundEnabled;
            });

            // This uses the same key as the Button handler above, but Eto picks the handler by
            // control type. A plain Button and an EtoDrawableIconButton styled HEADERBUTTON_STYLE
            // therefore each get their own settings, both at 20 by 20.
            Eto.Style.Add<EtoDrawableIconButton>(HEADERBUTTON_STYLE, button =>
            {
                button.Size = new Size(20, 20);
                button.ButtonColor = button_BackgroundEnabled;
                button.CornerRadius = 5;
                button.ImageOffset = 2.5f;
            });

            // Slider
            Eto.Style.Add<Slider>(null, slider =>
            {
                // Registered with a null key, so every Slider gets a 0 to 100 range; with
                // TickFrequency equal to that span, ticks can fall only at 0 and 100.
                slider.MinValue = 0;
                slider.MaxValue = 100;
                slider.TickFrequency = 100; //make sure we don't have tickmarks
                slider.SnapToTick = false;
            });

            // GroupBox
            Eto.Style.Add<GroupBox>(GROUPBOX_STYLE, group =>
            {
                group.Bounds.Inflate(new Size(2, 2));
            });

            /// Header Label Style
            Eto.Style.Add<Label>(HEADERTEXT_STYLE, label =>
            {
                label.TextAlignment = TextAlignment.Left;
                label.VerticalAlignment = VerticalAlignment.Center;
                // A new Font object is built each time the handler runs, so every styled label
                // gets its own instance at the 12-point header size.
                label.Font = new Font(CONTENT_FONT, HEADER_FONT_HEIGHT);
            });

            /// StackLayout Style
            Eto.Style.Add<StackLayout>(APESTACKPANEL_STYLE, stack =>
            {
                stack.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                stack.Padding = CONTENT_PADDING;
                // The stack spacing reuses font_BrickGroupHeight, so changing that value also
                // changes the gap between stacked items and the expander icon size below.
                stack.Spacing = font_BrickGroupHeight;
            });

            /// Button Style
            Eto.Style.Add<Button>(APEBUTTON_STYLE, button =>
            {
                button.Font = new Font(CONTENT_FONT, BUTTON_FONT_HEIGHT);
                button.Height = button_Height;
            });


            Eto.Style.Add<EtoExpanderIcon>(APEBRICKEXPANDERICON_STYLE, icon =>
            {
                // The icon is square at 10 by 10, taken from font_BrickGroupHeight.
                icon.Size = new Size(font_BrickGroupHeight, font_BrickGroupHeight);
            });

            /// Table Layout Style
            Eto.Style.Add<TableLayout>(APETABLELAYOUT_STYLE, table =>
            {
                // This gives 4 of padding below and none on the other sides, with 5 between rows
                // and none between columns.
                table.Padding = CONTENT_PADDING;
                table.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                table.Spacing = new Size(0, 5);
            });

            Eto.Style.Add<TableLayout>(HEADERLAYOUT_STYLE, table =>
            { 
                // The header table gets 10 of padding left and right, 5 top and bottom, and 5
                // between cells both ways.
                table.Padding = HEADER_PADDING;
                table.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                table.Spacing = new Size(5, 5);
            });


            /// Label Style
            Eto.Style.Add<Label>(APELABEL_STYLE, label =>
            {
                label.Font = new Font(CONTENT_FONT, CONTENT_FONT_HEIGHT);
                label.VerticalAlignment = VerticalAlignment.Center;
                // With no wrapping, ApeLabel text stays on one line, whereas the metadata and
                // brick header labels below wrap at word boundaries.
                label.Wrap = WrapMode.None;
            });

            /// Label Style
            Eto.Style.Add<Label>(APEMETADATALABEL_STYLE, label =>
            {
                label.Font = new Font(CONTENT_FONT, CONTENT_FONT_HEIGHT + 1);
                label.VerticalAlignment = VerticalAlignment.Center;
                label.Wrap = WrapMode.Word;
            });

            Eto.Style.Add<Label>(APEBRICK_HEADER_STYLE, label =>
            {
                label.Font = new Font(CONTENT_FONT, CONTENT_FONT_HEIGHT);
                label.VerticalAlignment = VerticalAlignment.Center;
                label.Wrap = WrapMode.Word;
            });


            // This applies only to NumericMaskedTextBox<double>; a masked box for another numeric
            // type is a different type and does not pick up this handler.
            Eto.Style.Add<NumericMaskedTextBox<double>>(APENUMBERBOX_STYLE, box =>
            {
                box.TextAlignment = TextAlignment.Left;
                box.Font = new Font(CONTENT_FONT, CONTENT_FONT_HEIGHT);
            });

            /// 
            /// BricksContainer
            /// 
            Eto.Style.Add<Expander>(APEBRICKCONTAINER_STYLE, expander =>
            {
                expander.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                expander.Padding = BRICKS_PADDING;
            });

            // APEBRICKCONTAINER_STYLE is registered for both Expander and TableLayout, with the
            // same background and padding.
            Eto.Style.Add<TableLayout>(APEBRICKCONTAINER_STYLE, table =>
            {
                table.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                table.Padding = BRICKS_PADDING;
            });

            // With a null key, every EtoExpander gets these settings without having to set a
            // style.
            Eto.Style.Add<EtoExpander>(null, expander =>
            {
                expander.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                expander.Padding = BRICKS_PADDING;
            });

            // No background is set here, so a brick header table keeps the background it would
            // have without this style.
            Eto.Style.Add<TableLayout>(APEBRICKHEADER_STYLE, table =>
            {
                table.Padding = CONTENT_PADDING;
                table.Spacing = new Size(5, 5);
            });

            Eto.Style.Add<TableLayout>(APEBRICKCOLLECTION_STYLE, table =>
            {
                table.Padding = new Padding(2,2,2,0);
                table.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                table.Spacing = new Size(0, 2);
            });

            // This has the same padding and spacing as APEBRICKCOLLECTION_STYLE; only the
            // background changes to the darker gray (120), so switching between the two keys
            // changes only the color.
            Eto.Style.Add<TableLayout>(APEBRICKCOLLECTION_EDITINGDISABLED_STYLE, table =>
            {
                table.Padding = new Padding(2, 2, 2, 0);
                table.BackgroundColor = EDITING_DISABLED_COLOR;
                table.Spacing = new Size(0, 2);
            });

            Eto.Style.Add<TableLayout>(layout_BrickWarningMessages, table =>
            {
                table.Padding = new Padding(4);
                // This color is written inline rather than taken from a named field, and it has
                // the same value as layout_BrickGroupSplitterColor (245, 245, 245).
                table.BackgroundColor = Eto.Drawing.Color.FromArgb(245, 245, 245, 255);
                table.Spacing = new Size(2, 2);
            });
            /// 
            /// ScrollableContainer
            /// 
            Eto.Style.Add<Scrollable>(null, scrollable =>
            {
                // With a null key, every Scrollable loses its border.
                scrollable.Border = BorderType.None;
            });

            /// <summary>
            /// Splitter for header in brickGroup
            /// </summary>
            Eto.Style.Add<Splitter>(layout_BrickGroup, groupSplitter =>
            {
                groupSplitter.BackgroundColor = layout_BrickGroupSplitterColor;
                groupSplitter.Orientation = Orientation.Horizontal;
                groupSplitter.SplitterWidth = 1;
                // Panel1 keeps its size when the splitter is resized and Panel2 absorbs the
                // change, while the 1-wide divider uses the light splitter color.
                groupSplitter.FixedPanel = SplitterFixedPanel.Panel1;
            });

            /// <summary>
            /// List of bricks in a brickGroup
            /// </summary>
            Eto.Style.Add<TableLayout>(layout_BrickGroupList, tableGroup =>
            {
                tableGroup.Padding = new Padding(2, 2, 2, 2);
                tableGroup.BackgroundColor = layout_BrickGroupBackground;
                tableGroup.Spacing = new Size(0, 2);
            });

            /// <summary>
            /// Brick Group Header
            /// </summary>
            Eto.Style.Add<Label>(layout_BrickGroupHeader, labelGroupHeader =>
            {
                labelGroupHeader.TextAlignment = Eto.Forms.TextAlignment.Left;
                labelGroupHeader.VerticalAlignment = Eto.Forms.VerticalAlignment.Center;
                // The label shares the single font_GroupHeader instance at 10 points instead of
                // building a new Font, and its text is colored dark gray (90).
                labelGroupHeader.Font = font_GroupHeader;
                labelGroupHeader.TextColor = font_BrickHeaderColor;
            });

            /// Grid TextBox Style
            Eto.Style.Add<TextBox>(APEGRID_TEXTBOX_STYLE, tb =>
            {
                tb.ShowBorder = false;
                // The text box has no border, and its content is selected when it gains focus.
                tb.AutoSelectMode = AutoSelectMode.OnFocus;
            });

            /// Header DropDown Style
            Eto.Style.Add<DropDown>(HEADERDROPDOWN_STYLE, DropDown =>
            {
                // Header dropdowns drop their border, use the content background and take the
                // 12-point header font.
                DropDown.ShowBorder = false;
                DropDown.BackgroundColor = CONTENT_BACKGROUNDCOLOR;
                DropDown.Font = new Font(CONTENT_FONT, HEADER_FONT_HEIGHT);
            });
        }
    }
}
