/*
 * Builds the collapsible Eto panel for one clearance-hole feature and keeps it in step with the
 * ClearanceHoleBinder found at BinderIndex in the adapter's ControlBinders. The constructor copies
 * the binder's values into the brick, builds the expander header, then the table of diameter,
 * depth and through-all inputs. Only after that does it subscribe UpdateBinder. From then on,
 * property changes on the brick are routed by name back into the binder. Geometry edits also go
 * through ApeDefinitionTable.Modify.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements.Features;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI.Bricks.Features;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class EtoFeatBrickClearanceHole : EtoFeatBrickBase
    {
        #region Properties

        public DrillSetBinder SetBinder { get; set; }

        public ClearanceHole ClearanceHole { get; set; }

        /// <summary>
        /// Yields null when BinderIndex is at or past the end of ControlBinders, or when the binder
        /// there is not a ClearanceHoleBinder. SetProperties, SetHeader, GetLayout and UpdateBinder
        /// all dereference it, so the constructor needs a valid index of that type.
        /// </summary>
        internal ClearanceHoleBinder ClearanceHoleBinder =>
            BinderIndex < Adapter.ControlBinders.Count ? Adapter.ControlBinders[BinderIndex] as ClearanceHoleBinder : null;

        #endregion

        #region Constructor

        public EtoFeatBrickClearanceHole(IUIAdapter elemadapter, int binderIndex)
        {
            this.Adapter = elemadapter;
            this.BinderIndex = binderIndex;
            SetProperties();

            // The header must exist before GetLayout runs, because GetLayout places brick.Expander
            // in the table and hooks its PropertyChanged.
            SetHeader(this);

            Content = GetBrickBorderLayout(GetLayout(this));
            // Subscribed last, so copying the binder's values in SetProperties does not write them
            // back or call ApeDefinitionTable.Modify.
            PropertyChanged += UpdateBinder;
        }

        public void SetProperties()
        {
            diameterTextBox.Value = ClearanceHoleBinder.Value.Diameter;
            Diameter = ClearanceHoleBinder.Value.Diameter;
            Depth = ClearanceHoleBinder.Value.Depth;
            ThroughAll = ClearanceHoleBinder.Value.ThroughAll;
            IsBrickExpanded = ClearanceHoleBinder.Expanded;
        }

        private void SetHeader(EtoFeatBrickClearanceHole brick)
        {
            brick.Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(brick.ClearanceHoleBinder.Name), brick.ClearanceHoleBinder.Expanded);
            brick.Expander.Bind(e => e.Value, brick, e => e.IsBrickExpanded);
        }

        public EtoFeatBrickClearanceHole(DrillSetBinder binderSet)
        {
        }

        #endregion

        #region Methods

        private TableLayout GetLayout(EtoFeatBrickClearanceHole brick)
        {
            TableLayout brickLayout = new TableLayout(2, 7);

            // The read-only flag disables the diameter box here and the through-all check below,
            // and it is also passed on to AddNumericTextBoxes.
            if (brick.ClearanceHoleBinder.ReadOnly)
            {
                brick.diameterTextBox.Enabled = false;
            }

            InitializeBrickLayout(brickLayout, brick.Expander, brick.diameterTextBox);
            List<Control> labels = brick.ExpandedLabels;
            List<Control> inputs = brick.ExpandedInputs;

            // The prompt list and the PropertyInfo list are paired by position. Each property is
            // looked up by name on the brick's runtime type; here there is one pair, for Depth.
            brick.AddNumericTextBoxes(
                labels,
                inputs,
                brick,
                new List<string>
                {
                    PromptMessages.profileTool_General_Depth
                },
                new List<PropertyInfo>
                {
                    brick.GetType().GetProperty(nameof(Depth)),
                },
                brick.ClearanceHoleBinder.ReadOnly);

            // inputs[0] is disabled while ThroughAll is on, both here at build time and in the
            // check box handler below.
            if (brick.ThroughAll)
            {
                inputs[0].Enabled = false;
            }

            ApeEtoCustomLabelExpanded throughLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_Through);
            ApeEtoCustomCheckBox throughCheck = new ApeEtoCustomCheckBox(brick.ThroughAll);
            // Only changes to the check box's Value are handled. Setting brick.ThroughAll is what
            // UpdateBinder later matches by name to store it in the binder.
            throughCheck.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "Value")
                {
                    if (throughCheck.Value)
                    {
                        brick.ThroughAll = true;
                        inputs[0].Enabled = false;
                    }
                    else if (!throughCheck.Value)
                    {
                        brick.ThroughAll = false;
                        inputs[0].Enabled = true;
                    }
                }
            };

            if (brick.ClearanceHoleBinder.ReadOnly)
            {
                throughCheck.Enabled = false;
            }

            labels.Add(throughLabel);
            inputs.Add(throughCheck);

            // Initial check and event logic
            ExpandCollapseLayout(brick.IsBrickExpanded, brickLayout, labels, inputs);
            // The rows are shown expanded or collapsed now from IsBrickExpanded, then again each
            // time the expander's Value changes.
            brick.Expander.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(brick.Expander.Value, brickLayout, labels, inputs);
                }
            };
            return brickLayout;
        }

        public void UpdateBinder(object o, PropertyChangedEventArgs e)
        {
            // The cast runs before the switch, so it happens for every property name. It throws
            // InvalidCastException if Adapter does not implement IRhinoUIAdapter.
            IRhinoUIAdapter adapter = (IRhinoUIAdapter)Adapter;
            switch (e.PropertyName)
            {
                case nameof(Diameter):

                    ClearanceHoleBinder.Diameter = Diameter;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                case nameof(Depth):

                    ClearanceHoleBinder.Depth = Depth;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                case nameof(ThroughAll):

                    ClearanceHoleBinder.ThroughAll = ThroughAll;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                // Expanded state is only stored in the binder and skips ApeDefinitionTable.Modify.
                // Property names not listed in this switch are ignored.
                case nameof(IsBrickExpanded):

                    ClearanceHoleBinder.Expanded = IsBrickExpanded;
                    break;
            }
        }

        #endregion
    }
}
