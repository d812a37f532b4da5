/*
 * Builds a panel that shows nine profile tool buttons inside a titled group box. Each button is
 * wired to the handler at the same index in the supplied list. The buttons sit in a two-row table
 * that reflows whenever its size changes. When the table is wider than the threshold, all buttons
 * share the first row. When it is narrower, the first four stay on the first row and the other
 * five move to the second row. The group box title and padding are styled through the panel's
 * Styles.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape.UIStatic
{
    public class ApePanelToolbar : Panel
    {
        public ApePanelToolbar(string toolbarTitle, int threshold, List<EventHandler> handlers)
        {
            // Each button takes the handler at its own position, 0 through 8, so the list needs at
            // least nine entries; fewer makes the indexer throw ArgumentOutOfRangeException.
            List<Control> apeButtons = new List<Control>() {
                new ApeEtoToolbarButton("Create Profile Section", UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_CreateProfile.ico"), handlers[0]),
                new ApeEtoToolbarButton("Rename Profile Section", UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_RenameProfile.ico"), handlers[1]),
                new ApeEtoToolbarButton("Extrude Profile Section", UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_ExtrudeProfile.ico"), handlers[2]),
                new ApeEtoToolbarButton("Start Edit Features Mode", UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_EditMode.ico"), handlers[3]),
                new ApeEtoToolbarButton("Add Holes to Profile Extrusion", UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_AddHoles.ico"), handlers[4]),
                new ApeEtoToolbarButton(PromptMessages.panelHeaderButtonDynamicEditing, UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_DynamicEdit.ico"), handlers[5]),
                new ApeEtoToolbarButton(PromptMessages.profileTool_Commands_Subtract, UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_Subtract.ico"), handlers[6]),
                new ApeEtoToolbarButton(PromptMessages.profileTool_Commands_ConvertExtrusion, UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_ConvertExtrusion.ico"), handlers[7]),
                new ApeEtoToolbarButton(PromptMessages.profileTool_Commands_ExtractProfile, UIGeneralAssemblyMethods.GetEmbeddedIconEto("profileTool_ExtractProfile.ico"), handlers[8])
            };

            GroupBox profileTools = new GroupBox();
            // A split index of 4 means that in the narrow layout four buttons stay on the first
            // row and five go to the second.
            profileTools.Content = GetResponsiveLayoutDoubleRow(apeButtons, 4, threshold);
            profileTools.Text = toolbarTitle;

            Content = profileTools;
            // Sets the title color, a bold 11-point content font and the same top and bottom
            // padding for the group box.
            Styles.Add<GroupBox>(null, group =>
            {
                group.TextColor = Color.FromArgb(54, 169, 224, 255);
                group.Font = new Font(UIStyles.CONTENT_FONT, 11, FontStyle.Bold, FontDecoration.None);
                group.Padding = new Padding(0, EtoUIProperties.RowCellTopPadding, 0, EtoUIProperties.RowCellTopPadding);
            });

        }

        /// <summary>
        /// Creates a table with one column per control and two rows. It starts with every control
        /// in row 0, every column scaling, and row 1 not scaling. It then attaches a SizeChanged
        /// handler that re-places the controls around the threshold. The split index must not
        /// exceed controls.Count, or GetRange throws.
        /// </summary>
        public TableLayout GetResponsiveLayoutDoubleRow(List<Control> controls, int splitIndex, int widthThreshhold)
        {
            TableLayout layout = new TableLayout(controls.Count, 2);

            for (int i = 0; i < controls.Count; i++)
            {
                Control control = controls[i];

                layout.Add(control, new Point(i, 0));
                layout.SetColumnScale(i, true);
            }

            layout.SetRowScale(0, true);
            layout.SetRowScale(1, false);

            layout.SizeChanged += (object o, EventArgs e) =>
            {
                // Size changes that arrive before the layout is loaded are ignored.
                if (!layout.Loaded)
                {
                    return;
                }

                // Example with 9 controls and split 4: firstHalf holds 0 to 3, secondHalf holds 4
                // to 8, half is 4 and rows is 5. In each pass i places firstHalf[i] at column i of
                // row 0, empties column i+4 of row 0, and puts secondHalf[i] at column i of row 1.
                // Columns 0 to 4 end up scaling and columns 5 to 8 do not.
                if (layout.ClientSize.Width < widthThreshhold)
                {
                    List<Control> firstHalf = controls.GetRange(0, splitIndex);
                    List<Control> secondHalf = controls.GetRange(splitIndex, controls.Count - splitIndex);

                    int half = firstHalf.Count;

                    int rows = Math.Max(firstHalf.Count, secondHalf.Count);

                    for (int i = 0; i < rows; i++)
                    {
                        if (i < firstHalf.Count)
                        {
                            Control control = firstHalf[i];

                            layout.Add(control, new Point(i, 0));
                        }

                        // Column i is set to scale even when i is past the end of the first half.
                        // This keeps the scaling for row-1 columns such as column 4, which an
                        // earlier pass had set to not scale as i+half.
                        layout.SetColumnScale(i, true);

                        // Every item of the second half is moved to the second row, even when it
                        // holds more items than the first half.
                        if (i < secondHalf.Count)
                        {
                            // Empties the row-0 cell that the wide layout used for this
                            // second-half control before that control is placed in row 1.
                            layout.Add(null, new Point(i + half, 0));

                            Control control2 = secondHalf[i];

                            layout.Add(control2, new Point(i, 1));
                            layout.SetColumnScale(i + half, false);
                        }

                    }

                    // Once the second row holds controls, it scales with the first.
                    layout.SetRowScale(1, true);
                }
                else
                {
                    // This extra check means a width exactly equal to the threshold matches
                    // neither branch, and the current arrangement is kept.
                    if (layout.ClientSize.Width > widthThreshhold)
                    {
                        // Puts every control back at its own column in row 0 and makes row 1
                        // non-scaling again, as in the starting layout.
                        for (int i = 0; i < controls.Count; i++)
                        {
                            Control control = controls[i];

                            layout.Add(control, new Point(i, 0));
                            layout.SetColumnScale(i, true);
                        }

                        layout.SetRowScale(0, true);
                        layout.SetRowScale(1, false);
                    }
                }
            };

            return layout;
        }


    }
}
