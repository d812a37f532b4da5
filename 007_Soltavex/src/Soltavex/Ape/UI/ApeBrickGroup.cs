using Serilog;
using Eto.Forms;
using Eto.Drawing;
using System.Collections.Generic;
using Soltavex.Ape.UIStatic;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Brick with a side color bar to represent its group
    /// </summary>
    public class ApeBrickGroup : Panel
    {
        /// <summary>
        /// Initial group constructor
        /// </summary>
        /// <param name="bridges">Content of group as list of eto bridges</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="groupColor">Color used for the group color bar</param>
        internal ApeBrickGroup(List<IEtoBridge> bridges, string groupName, Color groupColor, List<IEtoApeBrick> bricksNew)
        {
            var splitter = new Splitter
            {
                Style = UIStyles.layout_BrickGroup
            };
            // Side colored bar
            var sideColorPanel = new TableLayout()
            {
                Enabled = false,
                BackgroundColor = groupColor,
                Width = 5,
                Height = -1
            };
            // The splitter and colour bar are built but never assigned to Content, so in this form
            // the group shows only the GroupBox and not the side bar.
            splitter.Panel1 = sideColorPanel;

            // The label returned here is discarded; the GroupBox caption shows the group name
            // instead.
            UIGeneralAssemblyMethods.GetGroupLabel(groupName, false);

            var brickGroupList = new TableLayout()
            {
                Style = UIStyles.layout_BrickGroupList
            };

            var groupControl = new GroupBox() { Text = groupName };

            brickGroupList.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Eto.Drawing.Colors.Transparent;
            });

            // These styles are registered on this panel and apply to every GroupBox and
            // TableLayout inside it, including the nested brick tables.
            Styles.Add<GroupBox>(null, group =>
            {
                group.TextColor = Color.FromArgb(54, 169, 224, 255);
                group.Font = new Font(UIStyles.CONTENT_FONT, 11, FontStyle.Bold);
            });

            Styles.Add<TableLayout>(null, table =>
            {
                table.BackgroundColor = Eto.Drawing.Colors.Transparent;
                table.Padding = new Padding(0);
            });

            // A height of -1 leaves the height automatic while the width stays fixed at 300.
            brickGroupList.Size = new Size(300, -1);
            brickGroupList.Padding = new Padding(1, 0, 1, 0);
            foreach (var bridge in bridges)
            {
                // Adding these specific brick to the static list "BricksNew".
                IEtoApeBrick apeBrickNew = bridge.EtoControl as IEtoApeBrick;
                if (apeBrickNew != null)
                {
                    bricksNew.Add(apeBrickNew);
                    brickGroupList.Rows.Add(bridge.EtoControl);
                }

                // A null control is only logged; such a bridge was already left out above because
                // the cast produced null.
                if (bridge.EtoControl == null)
                    Log.Error($"Eto control of bridge {bridge.ControlName} in group {groupName} was {bridge.EtoControl} and not an EtoBrickBase!");
            }
            groupControl.Content = brickGroupList;
            Content = groupControl;
        }


        /// <summary>
        /// Constructor to create expander with custom group header
        /// </summary>
        /// <param name="groupName">Name of the group</param>
        /// <param name="groupColor">Color used for the group color bar</param>
        /// <param name="expanderList">UI list of expanders</param>
        internal ApeBrickGroup(string groupName, Color groupColor, List<IEtoApeBrick> expanderList)
        {
            var splitter = new Splitter()
            {
                Style = UIStyles.layout_BrickGroup
            };

            var sideColorPanel = new TableLayout()
            {
                Enabled = false,
                BackgroundColor = groupColor,
                Width = 5,
                Height = -1
            };

            splitter.Panel1 = sideColorPanel;

            var groupLabel = UIGeneralAssemblyMethods.GetGroupLabel(groupName, false);

            var brickGroupList = new TableLayout()
            {
                Style = UIStyles.layout_BrickGroupList
            };
            brickGroupList.Size = new Size(300, -1);
            brickGroupList.Rows.Add(groupLabel);
            foreach (var expander in expanderList)
            {
                // An item that is not a Control becomes null and is added as an empty row.
                brickGroupList.Rows.Add(expander as Control);
            }

            splitter.Panel2 = brickGroupList;

            BackgroundColor = EtoUIProperties.BrickBackgroundColor;
            Content = splitter;
        }
    }
}
