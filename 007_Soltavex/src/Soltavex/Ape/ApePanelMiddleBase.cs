/*
 * Builds the scrollable middle area of the Ape panel from a UI adapter: GetContentProviders turns
 * each of the adapter's control binders into an Eto bridge through GetEtoBridge, and sorts the
 * bridges into named groups with "Properties" first. AddBricks then lays those groups into a
 * TableLayout, either as one group brick or as separate bricks, and appends the expandable bricks
 * to a shared list that ChangeExpandedStateForAll later walks. The Get...Warning methods each
 * build a small self-contained warning block whose buttons call back into the ApePanel to reset,
 * authorize, clear or rebuild its layout. The static CreateHeaderEto and CreateFooter build the
 * panel's header toolbar and its footer, whose grid switches between a wide and a narrow
 * arrangement as its width crosses 300.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.UI;
using Soltavex.Ape.UIStatic.Bricks;
using Rhino;
using Rhino.UI;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using ApeCommon.Adapters;
using ApeCommon.Elements;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Soltavex.Ape.Data;
using Serilog;
using TestProfile.UI.Bridges;
using Newtonsoft.Json;
using ApeCommon.Permission;


namespace Soltavex.Ape
{
    /// <summary>
    /// Scrollable container whose content holds the bricks; the methods below fill it and change
    /// its look but keep no state other than the brick list and the script binder.
    /// </summary>
    public class ApePanelMiddleBase : Scrollable
    {
        /// <summary>
        /// Bricks that ChangeExpandedStateForAll opens or closes together. Nothing here clears it,
        /// so whoever rebuilds the layout must reset it, or old bricks stay in the count.
        /// </summary>
        internal List<IEtoApeBrick> BricksNew = new List<IEtoApeBrick>();
        public TableLayout MiddleBorder { get; set; } = new TableLayout();
        /// <summary>
        /// Set by GetContentProviders to the last GHScriptAuthenticationBinder among the adapter's
        /// binders. It is never reset here, so an adapter without such a binder leaves the earlier
        /// value in place.
        /// </summary>
        public GHScriptAuthenticationBinder WarningScriptsBinder { get; set; }
        public ApeMetaDataBrickNew MetaDataBrick { get; set; }

        /// <summary>
        /// Returns bridges grouped by ControlGroup, with the "Properties" group first and the rest
        /// in key order. Bridges are built eagerly in the loop; the grouping and ordering are a
        /// deferred LINQ query that runs again each time the result is enumerated, but that never
        /// rebuilds a bridge.
        /// </summary>
        internal IEnumerable<IGrouping<string, IEtoBridge>> GetContentProviders(IUIAdapter adapter)
        {
            // Create all control bridges for the adapter's binders
            List<IEtoBridge> bridges = new List<IEtoBridge>();
            // The loop index is the binder's position in ControlBinders and is handed to the
            // bridge. It stays correct even when an earlier binder failed, because failures are
            // skipped rather than removed.
            for (int i = 0; i < adapter.ControlBinders.Count; i++)
            {
                // A binder that throws while its bridge is being built is reported on the Rhino
                // command line and skipped, so one faulty binder does not hide the others.
                try
                {
                    IControlBinder binder = adapter.ControlBinders[i];
                    IEtoBridge bridge = ApePanelMiddleBase.GetEtoBridge(binder, adapter, i);
                    bridges.Add(bridge);

                    // This check runs only after the bridge was created, so a script binder whose
                    // bridge constructor throws is not recorded in WarningScriptsBinder.
                    if (binder is GHScriptAuthenticationBinder)
                    {
                        WarningScriptsBinder = (GHScriptAuthenticationBinder)binder;
                    }
                    
                }
                catch (Exception ex)
                {
                    RhinoApp.WriteLine(ex.Message);
                    continue;
                }
            }

            // GetEtoBridge returns null for binder types it does not know, and those are dropped
            // here. Sort key 0 puts "Properties" first, and ThenBy orders the rest by name.
            // Example: keys "Warnings", "", "Properties", "Size" come out as "Properties", "",
            // "Size", "Warnings", because the empty string sorts before any other text.
            var groupedByColor = bridges.Where(bridge => bridge != null)
                .GroupBy(bridge => bridge.ControlGroup)
                .OrderBy(colorGroup => colorGroup.Key == "Properties" ? 0 : 1).ThenBy(colorGroup => colorGroup.Key);


            return groupedByColor;
        }

        /// <summary>
        /// Opens or closes all the bricks that are present
        /// </summary>
        public void ChangeExpandedStateForAll()
        {
            // Guard for a null list. An empty list gets past it and passes the check below (0 <=
            // 0), and then the loop simply does nothing.
            if (BricksNew == null)
            {
                return;
            }

            bool closeAll = false;

            // Majority rule. If at most half of the bricks are expanded, every brick is set to
            // true, otherwise every brick is set to false. Example: with 4 bricks and 2 expanded,
            // 2 <= 2.0 sets all to true; with 3 expanded, 3 > 2.0 sets all to false.
            if (BricksNew.Where(b => b.IsBrickExpanded).Count() <= (double)BricksNew.Count / 2)
            {
                closeAll = true;
            }

            foreach (IEtoApeBrick brick in BricksNew)
            {
                // The brick's own flag and its expander's Value are both written, so the stored
                // state and the visible expander stay in step.
                brick.IsBrickExpanded = closeAll;
                brick.Expander.Value = closeAll;
            }
        }

        /// <summary>
        /// Because of the inversion, a call with true gives the layout_DisabledSolver background
        /// and a call with false gives CONTENT_BACKGROUNDCOLOR. Both branches of the type check
        /// assign the same colours, so only the argument decides the result. Content must already
        /// be set, since it is dereferenced without a check.
        /// </summary>
        public void ToggleEditingEnabled(bool solverEnabled)
        {
            // Invert the bool so we can quickly set the background colors below.
            solverEnabled = !solverEnabled;

            // Find the main layout / content with all of the brick and their ControlBinder's bridge contents.
            Control contentAndBricks = this.Content;

            // Set the background color to make it clear that the solver is or is not enabled.
            if (this is ApePanelMiddleMultiple)
            {
                if (solverEnabled) 
                {
                    contentAndBricks.BackgroundColor = UIStyles.CONTENT_BACKGROUNDCOLOR;
                }
                else
                {
                    contentAndBricks.BackgroundColor = UIStyles.layout_DisabledSolver;
                }
            }
            else
            {
                if (solverEnabled)
                {
                    contentAndBricks.BackgroundColor = UIStyles.CONTENT_BACKGROUNDCOLOR;
                }
                else
                {
                    contentAndBricks.BackgroundColor = UIStyles.layout_DisabledSolver;
                }
            }
        }

        /// <summary>
        /// Add the adapter's provided bricks to the provided panel/layout.
        /// </summary>
        internal static void AddBricks(TableLayout middle, List<IGrouping<string, IEtoBridge>> groupData, IUIAdapter adapter, List<IEtoApeBrick> bricksNew, bool permissionMode)
        {
            // Group colours come from this palette and repeat in a cycle. The palette must not be
            // empty, or the modulo below divides by zero.
            var colors = UIStyles.brickGroupEtoColors;
            int n = 0;
            for (int i = 0; i < groupData.Count; i++)
            {
                IGrouping<string, IEtoBridge> colorGroup = groupData[i];
                // The colour slot follows the group's position in groupData, so ungrouped and
                // "Warnings" groups also use up a slot. Example: with a palette of 3 colours, the
                // group at index 4 gets colours[1].
                n = i % UIStyles.brickGroupEtoColors.Count;

                List<IEtoBridge> providers = colorGroup.ToList();
                string GroupName = colorGroup.Key;

                // Create a brick for the color group or for each provider
                if (GroupName != "" && GroupName != "Warnings")
                {
                    ApeBrickGroup brickGroup = new ApeBrickGroup(providers, GroupName, colors[n], bricksNew);
                    if (permissionMode)
                    {
                        brickGroup.Enabled = false;
                    }
                    middle.Rows.Add(brickGroup);
                }
                else
                {
                    // Create one brick per provider and add it directly to the final layout.
                    foreach (IEtoBridge provider in providers)
                    {
                        adapter = provider.Adapter;

                        // Only controls that are IEtoApeBrick are added to the layout and to
                        // bricksNew. A non-null control of another type is not placed, but it is
                        // still disabled below in permission mode.
                        if (provider.EtoControl is IEtoApeBrick iEtoBrick)
                        {
                            bricksNew.Add(iEtoBrick);
                            middle.Rows.Add(provider.EtoControl);

                        }
                        
                        // A null control has already failed the pattern match above, so nothing
                        // was added for it. It is logged here and skipped before the permission
                        // step.
                        if (provider.EtoControl == null)
                        {
                            Log.Error($"Eto control of bridge {provider.ControlName} was {provider.EtoControl} and not an EtoBrickBase!");
                            continue;
                        }
                        else if (permissionMode)
                        {
                            provider.EtoControl.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two nested tables: the inner one carries the warning style and the label, and the outer
        /// one supplies the disabled-solver background and 5-pixel padding. The later warning
        /// builders follow the same pattern.
        /// </summary>
        internal Control GetLicenseWarning()
        {
            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            string text = PromptMessages.etoPanelWarnings_LicenseMissing;

            // Registers a handler for every Label with no style name in this layout, giving it a
            // transparent background so the outer table's colour shows behind the text.
            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = "ApeLabel",
                Font = UIStyles.contentFont,
                Wrap = WrapMode.Word
            };

            layout.Rows.Add(warningBrickLabel);


            TableLayout warningLayout = new TableLayout()
            {
                BackgroundColor = UIStyles.layout_DisabledSolver,
                Padding = new Padding(5)
            };

            warningLayout.Rows.Add(layout);

            return warningLayout;
        }

        /// <summary>
        /// Shows inputMessage with a button that restores the element's defaults. The click handler
        /// captures panel, so it acts on that panel's current ElemAdapter and selected block at
        /// click time.
        /// </summary>
        internal Control GetInputWarning(string inputMessage, ApePanel panel)
        {

            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            string text = inputMessage;

            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            // The fixed width of 300 gives word wrapping a line length; without a width, the label
            // would size to its text and not wrap.
            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = "ApeLabel",
                Font = UIStyles.contentFont,
                Width = 300,
                Wrap = WrapMode.Word
            };

            Button button = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoResetDefault, false);
            button.Click += (o, e) =>
            {
                // The element is reset first and the layout rebuilt afterwards, so the rebuilt
                // panel shows the reset values. The list built in between is not passed anywhere
                // here.
                ApeDefinitionTable.ResetElement(panel.ElemAdapter);

                // Select the block
                var objectToSelect = new List<RhinoObject>();
                objectToSelect.Add(panel.selectedBlock);

                panel.CreateEtoLayout();

            };
            
            StackLayout stackLayout = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(button, false)
                    {
                        Expand = true
                    }
                }
            };

            layout.Rows.Add(warningBrickLabel);
            layout.Rows.Add(stackLayout);


            TableLayout warningLayout = new TableLayout()
            {
                BackgroundColor = UIStyles.layout_DisabledSolver,
                Padding = new Padding(5)
            };

            warningLayout.Rows.Add(layout);

            return warningLayout;
        }

        /// <summary>
        /// Unlike the other builders, this one returns the styled inner layout without the padded
        /// disabled-solver wrapper.
        /// </summary>
        internal Control GetScriptsWarning(GHScriptAuthenticationBinder binder, ApePanel panel)
        {

            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            string text = PromptMessages.etoPanelWarnings_Scripts;

            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = "ApeLabel",
                Font = UIStyles.contentFont,
                Width = 300,
                Wrap = WrapMode.Word
            };

            Button button = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPanelWarnings_ScriptsRun, false);
            // The button acts only when the binder's ConcerningObject is a GHElement. It
            // authenticates that element by Id and then rebuilds the panel so the warning can be
            // replaced by the element's controls.
            button.Click += (o, e) =>
            {
                // Authorize this script
                GHElement element = binder.ConcerningObject as GHElement;
                if (element != null)
                {
                    SoltavexApePlugIn.AuthenticateGHScriptElement(element.Id);

                    // Select the block
                    var objectToSelect = new List<RhinoObject>();
                    objectToSelect.Add(panel.selectedBlock);
                    panel.CreateEtoLayout();
                }
            };

            Button buttonAbort = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPanelWarnings_ScriptsAbort, false);
            buttonAbort.Click += (o, e) =>
            {
                // Abort clears the whole panel rather than rebuilding it.
                panel.ClearAll();
            };

            StackLayout stackLayout = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(button, false)
                    {
                        Expand = true
                    },
                    CommonComponents.apeButtonSplitter,
                    new StackLayoutItem(buttonAbort, false)
                    {
                        Expand = true
                    }
                }
            };

            layout.Rows.Add(warningBrickLabel);
            layout.Rows.Add(stackLayout);

            return layout;
        }

        /// <summary>
        /// Shown when the scripting policy is set to never run scripts. Its one button opens the
        /// options page so the policy can be changed.
        /// </summary>
        internal Control GetScriptsNotAllowedWarning(GHScriptAuthenticationBinder binder, ApePanel panel)
        {

            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            string text = PromptMessages.etoPanelWarnings_ScriptsPolicyNever;

            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = "ApeLabel",
                Font = UIStyles.contentFont,
                Width = 300,
                Wrap = WrapMode.Word
            };

            Button button = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPanelWarnings_ChangeThirdPartyScriptsSettings, false);
            button.Click += (o, e) =>
            {
                // Nothing happens unless the binder concerns a GHElement.
                if (binder.ConcerningObject is GHElement element)
                {
                    // Open settings
                    RhinoApp.RunScript("_OptionsPage AdaptiveParts Enter", false);

                    // Once the panel is closed, check if the setting is allowed, and if so, reload the panel
                    if (ApePlugInConfigSettings.ScriptingPolicy == ApeScriptingPolicy.AlwaysAsk)
                    {
                        // Select the block
                        var objectToSelect = new List<RhinoObject>();
                        objectToSelect.Add(panel.selectedBlock);
                        panel.CreateEtoLayout();
                    }
                }
            };

            StackLayout stackLayout = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(button, false)
                    {
                        Expand = true
                    }
                }
            };

            layout.Rows.Add(warningBrickLabel);
            layout.Rows.Add(stackLayout);


            TableLayout warningLayout = new TableLayout()
            {
                BackgroundColor = UIStyles.layout_DisabledSolver,
                Padding = new Padding(5)
            };

            warningLayout.Rows.Add(layout);

            return warningLayout;
        }

        /// <summary>
        /// Lists each plugin name under a header. An empty list produces just the header.
        /// </summary>
        internal Control GetPlugingsWarning(List<string> plugins)
        {

            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            string text = PromptMessages.panel_Warning_Plugins_Header;

            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = "ApeLabel",
                Font = UIStyles.contentFont,
                Width = 300,
                Wrap = WrapMode.Word
            };

            layout.Rows.Add(warningBrickLabel);

            // A null row is added after the header and after every plugin name, so the entries are
            // separated the same way.
            layout.Rows.Add(null);

            foreach (string plugin in plugins)
            {
                Label pluginNameLabel = new Label
                {
                    Text = plugin,
                    Style = "ApeLabel",
                    Font = UIStyles.contentFont,
                };

                layout.Rows.Add(pluginNameLabel);
                layout.Rows.Add(null);
            }

            TableLayout warningLayout = new TableLayout()
            {
                BackgroundColor = UIStyles.layout_DisabledSolver,
                Padding = new Padding(5)
            };

            warningLayout.Rows.Add(layout);

            return warningLayout;
        }

        internal Control GetScaleWarning()
        {

            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            string text = PromptMessages.etoPanelWarnings_Rescale;

            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = "ApeLabel",
                Font = UIStyles.contentFont,
                Width = 300,
                Wrap = WrapMode.Word
            };

            // The rescale button runs _apeScaleToUnits with echo off. The confirmation line is
            // written whatever the command's outcome.
            Button button = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPanelWarnings_RescaleUpdate, false);
            button.Click += (o, e) =>
            {
                RhinoApp.RunScript("_apeScaleToUnits ", false);
                RhinoApp.WriteLine("Adaptive Parts Element has been rescaled.");
            };

            StackLayout stackLayout = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(button, false)
                    {
                        Expand = true
                    }
                }
            };

            layout.Rows.Add(warningBrickLabel);
            layout.Rows.Add(stackLayout);


            TableLayout warningLayout = new TableLayout()
            {
                BackgroundColor = UIStyles.layout_DisabledSolver,
                Padding = new Padding(5)
            };

            warningLayout.Rows.Add(layout);

            return warningLayout;
        }

        /// <summary>
        /// The title and description depend on permission.Unauthorized. The "more info" button,
        /// which lists the detailed errors, appears only when the user is not unauthorized.
        /// </summary>
        internal Control GetPermissionWarning(IEditPermissions permission)
        {

            TableLayout layout = new TableLayout()
            {
                Style = UIStyles.layout_BrickWarningMessages
            };

            // The messages are read once, when the warning is built, and the click handler
            // captures them. The dialog therefore shows them as they were at build time.
            List<string> errorMessages = permission.GetErrorMessages();

            string text = permission.Unauthorized ? PromptMessages.panel_Warning_Permission_Unauthorized : PromptMessages.panel_Warning_Permission_Header;

            layout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
            });

            // The title uses a fixed 12-point sans-serif font, while the description below uses
            // contentFont.
            Font smallerFont = new Font("sans-serif", 12, FontStyle.None, FontDecoration.None);

            Label warningBrickLabel = new Label
            {
                Text = text,
                Style = UIStyles.layout_BrickGroupHeader,
                Font = smallerFont
            };
            layout.Rows.Add(warningBrickLabel);

            Label warningBrickDescriptionLabel = new Label
            {
                Text = permission.Unauthorized ? "" : PromptMessages.panel_Warning_Permission_Description,
                Style = UIStyles.layout_BrickGroupHeader,
                Font = UIStyles.contentFont,
                Width = 300,
                Wrap = WrapMode.Word
            };
            layout.Rows.Add(warningBrickDescriptionLabel);

            layout.Rows.Add(null);

            if (!permission.Unauthorized)
            {
                Button moreButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.panel_Warning_Permission_MoreInfo, false);
                moreButton.Click += (o, e) =>
                {

                    var panelWarning = new PanelWarning(errorMessages);

                    panelWarning.ShowModal(RhinoEtoApp.MainWindow);
                };

                layout.Rows.Add(moreButton);
            }

            layout.Rows.Add(null);

            TableLayout warningLayout = new TableLayout()
            {
                BackgroundColor = UIStyles.layout_DisabledSolver,
                Padding = new Padding(5)
            };

            warningLayout.Rows.Add(layout);

            return warningLayout;
        }

        /// <summary>
        /// Creates the header for the Ape panel
        /// </summary>
        public static TableLayout CreateHeaderEto(ApePanel panel, bool NoSelection, bool solverPaused, bool multiple, out Label apeBlockTitle, out Eto.Forms.Button licenseButton)
        {
            licenseButton = null;
            string licenseText = "";

            // The ref argument is never read or written. The function sets the captured
            // licenseText directly from the plug-in's current license mode, which is why calling
            // it later refreshes the text.
            void getLicenseText(ref string license)
            {
                licenseText = GetButtonNameFromLicenseMode(SoltavexApePlugIn.ApeLicense.Mode);
            }

            EtoDrawableIconButton LibraryButton = new EtoDrawableIconButton()
            {
                Image = UIGeneralAssemblyMethods.GetEmbeddedImageEto("etoIcons_Option.png"),
                ToolTip = PromptMessages.panelHeaderButtonSettings,
                Style = "HeaderButton"
            };

            LibraryButton.Command = panel.OpenOptionsPageCommand;

            EtoDrawableIconButton settingsButton = new EtoDrawableIconButton()
            {
                Icon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_Options.ico"),
                ToolTip = PromptMessages.panelHeaderButtonSettings,
                Style = "HeaderButton"
            };

            settingsButton.Command = panel.OpenOptionsPageCommand;

            EtoDrawableIconButton solverButton = new EtoDrawableIconButton()
            {
                Image = UIGeneralAssemblyMethods.GetEmbeddedImageEto("etoIcons_dynamicEdit.png"),
                ToolTip = PromptMessages.panelHeaderButtonSolver,
                Style = "HeaderButton"
            };

            solverButton.Command = panel.ToggleDynamicEditCommand;

            EtoDrawableIconButton editButton = new EtoDrawableIconButton()
            {
                Icon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_Edit.ico"),
                ToolTip = PromptMessages.panelHeaderButtonDynamicEditing,
                Style = "HeaderButton"
            };
            
            editButton.Command = panel.ToggleDynamicEditCommand;

            EtoDrawableIconToggleButton enableComputeButton = new EtoDrawableIconToggleButton()
            {
                Icon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_Solver.ico"),
                DisabledIcon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_SolverDisabled.ico"),
                CheckedIcon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_Solver.ico"),
                UncheckedIcon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_SolverDisabled.ico"),
                ToolTip = PromptMessages.panelHeaderButtonSolver,
                Style = "HeaderButton"
            };

            enableComputeButton.Command = panel.ToggleSolverStatusCommand;

            EtoDrawableIconButton expanderButton = new EtoDrawableIconButton()
            {
                Image = UIGeneralAssemblyMethods.GetEmbeddedImageEto("etoIcons_Maximize.png"),
                ToolTip = PromptMessages.panelHeaderButtonExpand,
                Style = "HeaderButton"
            };
            
            expanderButton.Command = panel.ToggleExpandStateCommand;

            EtoDrawableIconButton editBricksButton = new EtoDrawableIconButton()
            {
                Icon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_Expander.ico"),
                DisabledIcon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_ExpanderDisabled.ico"),
                ToolTip = PromptMessages.panelHeaderButtonExpand,
                Style = "HeaderButton"
            };

            editBricksButton.Command = panel.ToggleExpandStateCommand;

            EtoDrawableIconButton GeneralHighlightButton = new EtoDrawableIconButton()
            {
                Icon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_Highlight.ico"),
                DisabledIcon = UIGeneralAssemblyMethods.GetEmbeddedIconEto("etoIco_HighlightDisabled.ico"),
                ToolTip = PromptMessages.panelHeaderButtonHighlight,
                Style = "HeaderButton"
            };

            GeneralHighlightButton.Command = panel.HighlightObjectCommand;

            EtoDrawableIconButton exportPartButton = new EtoDrawableIconButton()
            {
                Image = UIGeneralAssemblyMethods.GetEmbeddedImageEto("etoIcons_ExpanderCollapsed.png"),
                ToolTip = "Save A.P.E. Part file",
                Style = "HeaderButton"
            };

            exportPartButton.Command = panel.ExportPartFileCommand;

            // Only these six buttons are placed in the toolbar row; the other buttons built above
            // are configured but not added here.
            StackLayout buttonsLayout = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    settingsButton,
                    editButton,
                    enableComputeButton,
                    editBricksButton,
                    GeneralHighlightButton,
                    exportPartButton,
                },
                Spacing = 5
            };

            // With nothing selected, only the element-specific buttons are disabled: compute,
            // expand and highlight. Settings, edit and export stay usable.
            if (NoSelection)
            {
                enableComputeButton.Enabled = false;
                expanderButton.Enabled = false;
                editBricksButton.Enabled = false;
                GeneralHighlightButton.Enabled = false;
            }
            
            // A paused solver shows the compute toggle unchecked; otherwise its Checked state is
            // left untouched here.
            if (solverPaused)
            {
                enableComputeButton.Checked = false;
            }

            getLicenseText(ref licenseText);

            Button _licenseButton = new Button()
            {
                Text = licenseText,
                Style = "ApeButton",
                Enabled = true
            };

            // ShowModal blocks until the license dialog closes, so the text is re-read afterwards
            // and the button shows any license mode picked in the dialog.
            _licenseButton.Click += (o, e) =>
            {
                RunningMode mode = new RunningMode();

                mode.ShowModal(RhinoEtoApp.MainWindow);
                mode.BringToFront();

                getLicenseText(ref licenseText);
                _licenseButton.Text = licenseText;
            };

            licenseButton = _licenseButton;

            // The toolbar cell scales to take the spare width, and the license button keeps its
            // natural size at the right.
            TableLayout optionsLayout = new TableLayout()
            {
                Rows =
                {
                    new TableRow(
                        new TableCell(buttonsLayout, true),
                        new TableCell(_licenseButton, false)
                    )
                }
            };

            // Placeholder title; the caller gets this label through the out parameter and can
            // replace its text.
            apeBlockTitle = new Label() { Text = "GH_Element", Style = "HeadersTitleText" };
            DynamicLayout panelName = new DynamicLayout();
            panelName.Add(apeBlockTitle);
            panelName.Padding = new Padding(10, 3, 8, 3);



            // One column and three rows. Row 1 shows the block title for a single selection, or
            // the panel's multi-selection drop-down when multiple is true.
            TableLayout header = new TableLayout(1, 3);
            header.Padding = new Padding(10, 10, 10, 0);
            header.Spacing = new Size(10, 10);
            header.Add(optionsLayout, 0, 0);
            if (!multiple)
            {
                header.Add(panelName, 0, 1);
            }
            else
            {
                header.Add(panel.MultiSelectionDropDown, 0, 1);
            }

            header.Add(null, 0, 2);

            return header;
        }

        /// <summary>
        /// Maps a license mode to its button caption. Any mode not listed falls back to the same
        /// caption as NoLicense.
        /// </summary>
        public static string GetButtonNameFromLicenseMode(LicenseMode mode)
        {
            switch (mode)
            {
                case LicenseMode.NoLicense:
                    return PromptMessages.panelLicenseSelection_Free;
                case LicenseMode.Trial:
                    return PromptMessages.panelLicenseSelection_Trial;
                case LicenseMode.Beta:
                    return PromptMessages.panelLicenseSelection_Beta;
                case LicenseMode.Designer:
                    return PromptMessages.panelLicenseSelection_Designer;
                case LicenseMode.Creator:
                    return PromptMessages.panelLicenseSelection_Creator;
                case LicenseMode.Corporate:
                    return PromptMessages.panelLicenseSelection_Corporate;
                case LicenseMode.Educational:
                    return PromptMessages.panelLicenseSelection_Educational;
                case LicenseMode.Internal:
                    return PromptMessages.panelLicenseSelection_Internal;
                default:
                    return PromptMessages.panelLicenseSelection_Free;
            }
        }

        /// <summary>
        /// Returns the appropriate Eto Bridge for the given binder
        /// </summary>
        public static IEtoBridge GetEtoBridge(IControlBinder binder, IUIAdapter adapter, int binderIndex)
        {
            // Stays null when no binder type matches, and also when binder is null, since every
            // type test fails on null. GetContentProviders drops those null results.
            IEtoBridge bridge = null;

            // Tests run in order and the first match wins, so a binder type derived from one
            // tested earlier gets the earlier bridge. The constructors differ in argument order,
            // some taking the index first and others the adapter first, so check each when adding
            // a case.
            if (binder is SliderBinder)
            {
                bridge = new BridgeSlider(binderIndex, adapter);
            }
            else if (binder is PointPickerBinder)
            {
                bridge = new BridgePoint(adapter, binderIndex);
            }
            else if (binder is VectorPickerBinder)
            {
                bridge = new BridgeVector(adapter, binderIndex);
            }
            else if (binder is LinePickerBinder)
            {
                bridge = new BridgeLine(adapter, binderIndex);
            }
            else if (binder is ColorPickerBinder)
            {
                bridge = new BridgeColorNew(adapter, binderIndex);
            }
            else if (binder is CurvePickerBinder)
            {
                bridge = new BridgeCurve(adapter, binderIndex);
            }
            else if (binder is MeshPickerBinder)
            {
                bridge = new BridgeMesh(adapter, binderIndex);
            }
            else if (binder is DropDownListBinder)
            {
                bridge = new BridgeValueList(binderIndex, adapter);
            }
            else if (binder is BooleanToggleBinder)
            {
                bridge = new BridgeBooleanToggle(binderIndex, adapter);
            }
            else if (binder is TextboxBinder)
            {
                bridge = new BridgeText(binderIndex, adapter);
            }
            else if (binder is PathPickerBinder)
            {
                bridge = new BridgeFilePath(binderIndex, adapter);
            }
            else if (binder is CirclePickerBinder)
            {
                bridge = new BridgeCircle(adapter, binderIndex);
            }
            else if (binder is RectanglePickerBinder)
            {
                bridge = new BridgeRectangle(adapter, binderIndex);
            }
            else if (binder is BrepPickerBinder)
            {
                bridge = new BridgeBrep(adapter, binderIndex);
            }
            else if (binder is PlanePickerBinder)
            {
                bridge = new BridgePlane(adapter, binderIndex);
            }
            else if (binder is SurfacePickerBinder)
            {
                bridge = new BridgeSurface(adapter, binderIndex);
            }
            else if (binder is BoxPickerBinder)
            {
                bridge = new BridgeBox(adapter, binderIndex);
            }
            else if (binder is SparkBinder)
            {
                bridge = new BridgeSpark(binderIndex, adapter);
            }
            else if (binder is BlockInstancePickerBinder)
            {
                bridge = new BridgePickBlock(binderIndex, adapter);
            }
            else if (binder is ClearanceHoleBinder)
            {
                bridge = new BridgeFeaturesClearanceHole(adapter, binderIndex);
            }
            else if (binder is CountersunkHoleBinder)
            {
                bridge = new BridgeFeaturesCountersunkHole(adapter, binderIndex);
            }
            else if (binder is SteppedHoleBinder)
            {
                bridge = new BridgeFeaturesSteppedHole(adapter, binderIndex);
            }
            else if (binder is DrillSetBinder)
            {
                bridge = new BridgeFeaturesDrillSet(adapter, binderIndex);
            }

            return bridge;
        }

        /// <summary>
        /// Create Footer explaining the scale and unit-system of the APE definition.
        /// </summary>
        /// <returns>Returns the Footer Layout</returns>
        public static Control CreateFooter(IUIAdapter adapter, bool enabled, List<ApeDocObject> selectedBlocks)
        {
            ToggleButton showPlaneButton = new ToggleButton()
            {
                Text = PromptMessages.panelFooterPlaneText,
                ToolTip = PromptMessages.panelFooterPlaneTooltip,
                Style = "ApeButton"
            };

            // The ApePanel for the plug-in's current document is looked up on each change rather
            // than captured, so the toggle always acts on that document's panel.
            showPlaneButton.CheckedChanged += (o, e) =>
            {
                var panel = Panels.GetPanel<ApePanel>(SoltavexApePlugIn.Doc);
                {
                    if (showPlaneButton.Checked)
                    {
                        panel.ShowBlockPlane();
                    }
                    else
                    {
                        panel.HideBlockPlane();
                    }
                }
            };

            // VERSION
            Label versionLabel = new Label() { Text = "ver. " + SoltavexApePlugIn.Instance.Version, Style = "ApeLabel" };


            // FOOTER VISUAL LAYOUT
            Control coordinateBox = new TextBox() { Text = "0, 0, 0", Enabled = false };
            // Both boxes are disabled and hold fixed text; nothing in this method updates them.
            Control unitsBox = new TextBox() { Text = PromptMessages.panelFooterUnits_mm, Enabled = false };

            Label instanceTitleLabel = new Label()
            {
                Text = PromptMessages.etoPanelLabels_InstanceHandling,
                Style = "ApeLabel",
                Font = new Font(UIStyles.CONTENT_FONT, 8f, FontStyle.None, FontDecoration.None)
            };

            CheckBox Checkbox = new CheckBox()
            {
                Text = PromptMessages.etoPanelLabels_UpdateAll,
                Font = new Font(UIStyles.CONTENT_FONT, 8f, FontStyle.None, FontDecoration.None)
            };

            // With more than one selected block, the update-all option is forced off and locked.
            // With one block or none, it mirrors the adapter's UpdateAllInstances when the adapter
            // is an IRhinoUIAdapter, and otherwise keeps the checkbox default.
            if (selectedBlocks.Count > 1)
            {
                Checkbox.Checked = false;
                Checkbox.Enabled = false;
            }
            else
            {
                Checkbox.Enabled = true;

                // Set the Checkbox accordingly with adapter settings
                var adapterIsRhinoUI = adapter as IRhinoUIAdapter;
                if (adapterIsRhinoUI != null)
                {
                    if (adapterIsRhinoUI.UpdateAllInstances)
                    {
                        Checkbox.Checked = true;
                    }
                    else
                    {
                        Checkbox.Checked = false;
                    }
                }
            }

            // The handler is attached only after the initial Checked value is set, so that setup
            // does not write back to the adapter. The cast assumes Checked is never null.
            Checkbox.CheckedChanged += (o, e) =>
            {
                var adapterIsRhinoUI = adapter as IRhinoUIAdapter;
                if (adapterIsRhinoUI != null)
                {
                    adapterIsRhinoUI.UpdateAllInstances = (bool)Checkbox.Checked;
                }
            };

            // Wide arrangement: row 0 holds the label and checkbox, row 1 holds the plane button,
            // coordinates, units and version, and row 2 stays empty and unscaled.
            TableLayout layout = new TableLayout(4, 3);
            layout.Spacing = new Size(2, 2);

            // TOP ROW
            layout.Add(instanceTitleLabel, new Point(0, 0));
            layout.Add(Checkbox, new Point(1, 0));
            layout.Add(null, new Point(2, 0));
            layout.Add(null, new Point(3, 0));

            // MIDDLE ROW
            layout.Add(showPlaneButton, new Point(0, 1));
            layout.Add(coordinateBox, new Point(1, 1));
            layout.Add(unitsBox, new Point(2, 1));
            layout.Add(versionLabel, new Point(3, 1));

            // TABLE LAYOUT SCALING

            for (int i = 0; i < 4; i++)
            {
                layout.SetColumnScale(i, true);
            }

            layout.SetRowScale(0, true);
            layout.SetRowScale(1, true);
            layout.SetRowScale(2, false);
            // Tag records the current arrangement, true for wide and false for narrow. The handler
            // uses it so each rearrangement runs once per threshold crossing, not on every resize.
            layout.Tag = true;

            layout.SizeChanged += (sender, e) =>
            {
                // Size events from any other sender, or from before the layout is loaded, are
                // ignored.
                if (!(sender is TableLayout))
                {
                    return;
                }

                if (!layout.Loaded)
                {
                    return;
                }

                // Width changed over the threshold, and is horizontal, then move things around.
                if (layout.ClientSize.Width < 300 && (bool)layout.Tag)
                {
                    // SuspendLayout and ResumeLayout group all the cell changes into a single
                    // relayout.
                    layout.SuspendLayout();

                    // TOP ROW
                    layout.Add(Checkbox, 1, 0);

                    // MIDDLE ROW
                    layout.Add(showPlaneButton, 0, 1);
                    layout.Add(coordinateBox, 1, 1);

                    // BOTTOM ROW
                    layout.Add(unitsBox, 0, 2);
                    layout.Add(versionLabel, 1, 2);

                    // EMPTY
                    layout.Add(null, 2, 0);
                    layout.Add(null, 3, 0);
                    layout.Add(null, 2, 1);
                    layout.Add(null, 3, 1);

                    // TABLE LAYOUT SCALING
                    layout.Tag = false;
                    layout.SetColumnScale(2, false);
                    layout.SetColumnScale(3, false);

                    layout.SetRowScale(2, true);
                    layout.ResumeLayout();
                    var p = layout.FindParent<Splitter>(null);
                }
                else if (layout.ClientSize.Width > 300 && !(bool)layout.Tag)
                {
                    // Widening above 300 while narrow puts units and version back into row 1,
                    // columns 2 and 3, empties row 2 and restores the column and row scaling of
                    // the wide arrangement.
                    layout.SuspendLayout();

                    // TOP ROW
                    layout.Add(Checkbox, 1, 0);
                    layout.Add(null, 2, 0);
                    layout.Add(null, 3, 0);

                    // MIDDLE ROW
                    layout.Add(showPlaneButton, 0, 1);
                    layout.Add(coordinateBox, 1, 1);

                    // BOTTOM ROW
                    layout.Add(unitsBox, 2, 1);
                    layout.Add(versionLabel, 3, 1);

                    // EMPTY
                    layout.Add(null, 0, 2);
                    layout.Add(null, 1, 2);

                    // TABLE LAYOUT SCALING
                    layout.SetColumnScale(2, true);
                    layout.SetColumnScale(3, true);

                    layout.SetRowScale(2, false);

                    layout.ResumeLayout();

                    var p = layout.FindParent<Splitter>(null);

                    // Remember that I changed the config so we don't double-add the controls.
                    layout.Tag = true;
                }
            };



            return layout;
        }
    }
}
