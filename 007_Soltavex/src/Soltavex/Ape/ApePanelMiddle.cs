/*
 * Builds the scrollable middle panel for one document object. It reads the object's UI adapter,
 * asks AdapterStatus which warnings and permissions apply, then fills one TableLayout with
 * warnings, bricks and, for a GHElementAdapter, a metadata brick, and finally wraps it in
 * MiddleBorder as the panel's content.
 */
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.UI;
using Soltavex.Ape.UIStatic.Bricks;

namespace Soltavex.Ape
{
    public class ApePanelMiddle : ApePanelMiddleBase
    {

        public ApePanelMiddle(ApeCommon.Data.ApeDocObject apeObj, ApePanel panel, bool solverPaused)
        {
            var primaryLayout = new TableLayout()
            {
                Style = "ApeBrickCollection",
                Width = 300,
            };
            ExpandContentWidth = true;
            ExpandContentHeight = true;
            Border = BorderType.None;
            ScrollSize = new Size(250, -1);

            var adapter = apeObj.UIAdapter;
            var adapterUtils = new AdapterStatus(apeObj, panel.solverPaused);

            var contentProviders = GetContentProviders(adapter).ToList();


            // A non-null permission that forbids editing takes priority over every other check, so
            // script, plugin, scale and input warnings are never shown in that case; a null
            // Permission falls through to the else branch.
            if (adapterUtils.Permission != null && !adapterUtils.Permission.EditAllowed)
            {
                primaryLayout.Rows.Add(GetPermissionWarning(adapterUtils.Permission));
                // The last argument is always true on this branch, because EditAllowed is false
                // here.
                AddBricks(primaryLayout, contentProviders, adapter, BricksNew, !adapterUtils.Permission.EditAllowed);
                primaryLayout.Rows.Add(null);

                MiddleBorder.Rows.Add(primaryLayout);
            }
            else
            {
                // Warning for disallowed scripts.
                if (adapterUtils.WarningScriptsNeverAllow && adapterUtils.WarningScripts)
                {
                    // When scripts are never allowed, this warning replaces everything else: no
                    // bricks and no other warnings are added, only the closing null row.
                    primaryLayout.Rows.Add(GetScriptsNotAllowedWarning(WarningScriptsBinder, panel));
                }
                // Warning for required scripts
                else
                {
                    if (adapterUtils.WarningScripts && WarningScriptsBinder != null)
                    {
                        primaryLayout.Rows.Add(GetScriptsWarning(WarningScriptsBinder, panel));
                    }

                    if (adapterUtils.WarningPlugins && adapterUtils.MissingPlugins.Count > 0)
                    {
                        primaryLayout.Rows.Add(GetPlugingsWarning(adapterUtils.MissingPlugins));
                    }

                    // A wrong scale shows its warning and stops there, so the input warning, the
                    // bricks and the metadata brick are left out, although the plugin warning
                    // above may still appear.
                    if (adapterUtils.WarningWrongScale)
                    {
                        primaryLayout.Rows.Add(GetScaleWarning());
                    }
                    else
                    {
                        // This checks the constructor parameter, while AdapterStatus was built
                        // from panel.solverPaused, so the flag is copied onto adapterUtils here
                        // alongside greying the border.
                        if (solverPaused)
                        {
                            MiddleBorder.BackgroundColor = UIStyles.layout_DisabledSolver;
                            adapterUtils.SolverPaused = true;
                        }

                        if (adapterUtils.WarningInput)
                        {
                            primaryLayout.Rows.Add(GetInputWarning(adapterUtils.WarningInputMessage, panel));
                        }


                        AddBricks(primaryLayout, contentProviders, adapter, BricksNew, false);

                        //Used for GH bricks to get Name, Custom Name, Nickname, Metadata
                        if (adapter != null)
                        {
                            GHElementAdapter ghAdapter = adapter as GHElementAdapter;
                            if (ghAdapter != null)
                            {
                                MetaDataBrick = new ApeMetaDataBrickNew(ghAdapter.ReferencedObject);
                                primaryLayout.Rows.Add(MetaDataBrick);
                            }
                        }
                    }
                }

                // The trailing null row takes up the spare height, so the rows above stay packed
                // at the top.
                primaryLayout.Rows.Add(null);
                MiddleBorder.Rows.Add(primaryLayout);
            }
            Content = MiddleBorder;
        }
    }


}
