/*
 * Builds one brick collection per selected object and lets the multi selection drop down switch
 * which one is shown. The constructor walks the objects in order and appends to the drop down
 * names, the adapter list, the status list and the collection list on every pass, so one index
 * points to the same object in all four. Each object's status decides which warnings appear and
 * whether bricks are built at all. After the loop, the first object's collection is shown and its
 * adapter is handed to the panel. Changing the drop down selection swaps both.
 */
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Data;

using Eto.Drawing;
using Eto.Forms;

using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.UIAdapters;

using Soltavex.Ape.RhinoUtils;
using Soltavex.Ape.UI;
using Soltavex.Ape.UIStatic.Bricks;

using Serilog;

using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape
{
    /// <summary>
    /// Represents the middle bricks of the Ape window for a selection of several objects,
    /// one brick collection per object, chosen through the multi selection drop down.
    /// </summary>
    public class ApePanelMiddleMultiple : ApePanelMiddleBase
    {
        ApePanel apePanel {  get; set; }
        /// <summary>
        /// Indexed like the drop down items, and every entry ends in an empty spacer row.
        /// </summary>
        List<Control> blockBricks { get; set; } = new List<Control>();
        List<AdapterStatus> adapterStatuses { get; set; } = new List<AdapterStatus>();
        List<IUIAdapter> selectedAdapters { get; set; } = new List<IUIAdapter>();

        public ApePanelMiddleMultiple(List<ApeDocObject> apeDocObjs, ApePanel panel, bool solverPaused)
        {
            apePanel = panel;
            List<string> DataDropDown = new List<string> { };
            foreach(var obj in apeDocObjs)
            {
                var adapter = obj.UIAdapter;
                DataDropDown.Add(obj.Definition.GetInstanceDefinition().Name);
                selectedAdapters.Add(adapter);
                AdapterStatus adpterStatus = new AdapterStatus(obj, panel.solverPaused);
                adapterStatuses.Add(adpterStatus);
                TableLayout Bricks = new TableLayout
                {
                    Style = "ApeBrickCollection",
                    Width = 300,
                };
                var contentProviders = GetContentProviders(adapter).ToList();
                this.ExpandContentHeight = true;
                ExpandContentWidth = true;
                Border = BorderType.None;
                ScrollSize = new Size(250, -1);

                // Without edit permission, the warning is followed by the bricks built read-only,
                // and this collection is added to blockBricks like the others.
                if (!adpterStatus.Permission.EditAllowed)
                {
                    Bricks.Rows.Add(GetPermissionWarning(adpterStatus.Permission));
                    AddBricks(Bricks, contentProviders, adapter, BricksNew, !adpterStatus.Permission.EditAllowed);
                    Bricks.Rows.Add(null);
                    blockBricks.Add(Bricks);

                    continue;
                }

                // When scripts are flagged and also never allowed, this object gets only the
                // warning and no bricks.
                if (adpterStatus.WarningScriptsNeverAllow && adpterStatus.WarningScripts)
                    Bricks.Rows.Add(GetScriptsNotAllowedWarning(WarningScriptsBinder, panel));
                else
                {
                    if (adpterStatus.WarningScripts && WarningScriptsBinder != null)
                        Bricks.Rows.Add(GetScriptsWarning(WarningScriptsBinder, panel));
                    if (adpterStatus.WarningPlugins && adpterStatus.MissingPlugins.Count > 0)
                        Bricks.Rows.Add(GetPlugingsWarning(adpterStatus.MissingPlugins));
                    // A wrong scale also replaces the bricks with its warning, but any script and
                    // plugin warnings added above stay in the collection.
                    if (adpterStatus.WarningWrongScale)
                        Bricks.Rows.Add(GetScaleWarning());
                    else
                    {
                        if (solverPaused)
                        {
                            // MiddleBorder is shared by all objects, so the whole panel takes the
                            // disabled-solver colour once any object reaches this branch.
                            MiddleBorder.BackgroundColor = UIStyles.layout_DisabledSolver;
                            adpterStatus.SolverPaused = true;
                        }
                        if (adpterStatus.WarningInput)
                            Bricks.Rows.Add(GetInputWarning(adpterStatus.WarningInputMessage, panel));
                        AddBricks(Bricks, contentProviders, adapter, BricksNew, false);

                        // Only GHElementAdapter instances get a metadata brick, and MetaDataBrick
                        // keeps the last one built.
                        if (adapter is GHElementAdapter gHElementAdapter)
                        {
                            MetaDataBrick = new ApeMetaDataBrickNew(gHElementAdapter.ReferencedObject);
                            Bricks.Rows.Add(MetaDataBrick);
                        }
                    }
                }
                // The empty last row takes the spare height, which keeps the bricks packed at the
                // top.
                Bricks.Rows.Add(null);
                blockBricks.Add(Bricks);
            }
            // Index 0 of the lists is read below, so at least one object is required.
            apePanel.MultiSelectionDropDown.SelectedIndex = 0;
            apePanel.MultiSelectionDropDown.DataStore = DataDropDown;
            apePanel.ElemAdapter = selectedAdapters[0];
            TableLayout masterLayout = new TableLayout(1, 1);
            // Cell 0,0 holds the collection on show, and adding another control to that cell
            // replaces it.
            masterLayout.Add(blockBricks[0], 0, 0);
            masterLayout.SetRowScale(0, true);
            masterLayout.Tag = selectedAdapters[0].PauseUpdate;
            apePanel.MultiSelectionDropDown.SelectedIndexChanged += (o, e) => 
            {
                // Layout is suspended while the cell content and the panel's adapter both switch
                // to the chosen index. The lists are parallel, so picking item 2 shows
                // blockBricks[2] and selects selectedAdapters[2].
                masterLayout.SuspendLayout();
                masterLayout.Add(blockBricks[apePanel.MultiSelectionDropDown.SelectedIndex], 0, 0);
                apePanel.ElemAdapter = selectedAdapters[apePanel.MultiSelectionDropDown.SelectedIndex];
                masterLayout.ResumeLayout();
            };
            MiddleBorder.Rows.Add(masterLayout);
            this.Content = MiddleBorder;
        }
    }
}
