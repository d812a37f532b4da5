/*
 * Expandable brick that edits the settings of a stepped hole: diameter, depth, a through-all flag,
 * head diameter and bore depth. The constructor loads the values from the SteppedHoleBinder at
 * BinderIndex in the adapter's ControlBinders and builds the header and the two-column layout.
 * Only then does it subscribe UpdateBinder to PropertyChanged. After that, each edit raises
 * PropertyChanged, and UpdateBinder writes the value into the binder. For geometric values it also
 * calls ApeDefinitionTable.Modify with the adapter's UpdateAllInstances.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements.Features;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI.Bricks.Features;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class EtoFeatBrickSteppedHole : EtoFeatBrickBase
    {
        private double tempHeadDiameter;
        private double tempBoreDepth;

        public double HeadDiameter
        {
            get
            {
                return tempHeadDiameter;
            }
            set
            {
                // Raising only on an actual change keeps a repeated value from reaching
                // UpdateBinder and Modify.
                if (tempHeadDiameter != value)
                {
                    tempHeadDiameter = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public double BoreDepth
        {
            get
            {
                return tempBoreDepth;
            }
            set
            {
                if (tempBoreDepth != value)
                {
                    tempBoreDepth = value;
                    this.OnPropertyChanged();
                }
            }
        }

        // Variables
        public SteppedHoleBinder SteppedHoleBinder 
        { 
            get 
            {
                // An index past the end gives null, and so does a binder of another type through
                // the as cast. SetProperties, SetHeader and GetLayout use the result directly, so
                // a SteppedHoleBinder must exist at BinderIndex.
                if (BinderIndex < Adapter.ControlBinders.Count)
                {
                    return Adapter.ControlBinders[BinderIndex] as SteppedHoleBinder;
                }

                return null;
            } 
        }

        public DrillSetBinder SetBinder { get; set; }

        protected SteppedHole SteppedHole { get; set; }

        // Constructors
        public EtoFeatBrickSteppedHole(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;

            // Loaded before PropertyChanged is subscribed, so filling the fields does not write
            // them back to the binder or call Modify.
            SetProperties();
            

            // The header must exist before GetLayout, which places brick.Expander in the layout
            // and listens to its Value.
            SetHeader(this);

            Content = GetBrickBorderLayout(GetLayout(this));

            this.PropertyChanged += UpdateBinder;
        }

        public void SetProperties()
        {
            // The diameter box and the Diameter property both take the stored diameter.
            diameterTextBox.Value = SteppedHoleBinder.Value.Diameter;
            this.Diameter = SteppedHoleBinder.Value.Diameter;
            
            this.Depth = SteppedHoleBinder.Value.Depth;
            this.ThroughAll = SteppedHoleBinder.Value.ThroughAll;
            this.HeadDiameter = SteppedHoleBinder.Value.HeadDiameter;
            this.BoreDepth = SteppedHoleBinder.Value.BoreDepth;
            this.IsBrickExpanded = SteppedHoleBinder.Expanded;
        }

        private void SetHeader(EtoFeatBrickSteppedHole brick)
        {
            brick.Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(brick.SteppedHoleBinder.Name), brick.SteppedHoleBinder.Expanded);
            // Two-way: toggling the expander sets IsBrickExpanded, which UpdateBinder stores as
            // the binder's Expanded flag, and the brick's loaded value gives the expander its
            // initial state.
            brick.Expander.Bind<bool>("Value", brick, "IsBrickExpanded", DualBindingMode.TwoWay);
        }

        public EtoFeatBrickSteppedHole(DrillSetBinder binderSet)
        {
        }

        private TableLayout GetLayout(EtoFeatBrickSteppedHole brick)
        {
            TableLayout brickLayout = new TableLayout(2, 7);

            // Read only mode

            if (brick.SteppedHoleBinder.ReadOnly) brick.diameterTextBox.Enabled = false;

            InitializeBrickLayout(brickLayout, brick.Expander, brick.diameterTextBox);
            List<Control> labels = brick.ExpandedLabels;
            List<Control> inputs = brick.ExpandedInputs;

            // Listed in the same order as the prompt strings below, so each property lines up with
            // its label text when both lists go to AddNumericTextBoxes.
            List<PropertyInfo> properties = new List<PropertyInfo>()
                {
                    brick.GetType().GetProperty("Depth"),
                    brick.GetType().GetProperty("HeadDiameter"),
                    brick.GetType().GetProperty("BoreDepth"),
                };
            List<string> namesAndSuffixes = new List<string>()
                {
                    PromptMessages.profileTool_General_Depth,
                    PromptMessages.profileTool_General_HeadDiameter,
                    PromptMessages.profileTool_Stepped_BoreDepth,
                };

            brick.AddNumericTextBoxes(labels, inputs, brick, namesAndSuffixes, properties, brick.SteppedHoleBinder.ReadOnly);

            // A through-all hole starts with inputs[0] disabled; the check box handler below keeps
            // it in step with later toggles.
            if (brick.ThroughAll) inputs[0].Enabled = false;

            // Set labels and input fields
            ApeEtoCustomLabelExpanded throughLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_Through);
            ApeEtoCustomCheckBox throughCheck = new ApeEtoCustomCheckBox(brick.ThroughAll);

            throughCheck.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    // Setting brick.ThroughAll raises PropertyChanged, so UpdateBinder stores the
                    // flag in the binder and calls Modify.
                    if (throughCheck.Value == true)
                    {
                        brick.ThroughAll = true;
                        inputs[0].Enabled = false;
                    }
                    else if (throughCheck.Value == false)
                    {
                        brick.ThroughAll = false;
                        inputs[0].Enabled = true;
                    }
                }
            };

            // Read-only binders also lock the check box, matching the diameter box above.
            if (brick.SteppedHoleBinder.ReadOnly) throughCheck.Enabled = false;

            //Order is important 
            labels.Add(throughLabel); 
            inputs.Add(throughCheck);

            // Shows or hides the label and input rows according to the stored expanded state; the
            // handler below repeats this each time the expander's Value changes.
            ExpandCollapseLayout(brick.IsBrickExpanded, brickLayout, labels, inputs);

            brick.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(brick.Expander.Value, brickLayout, labels, inputs);
                }
            };

            // Return the brick layout with the inputs and headers relevant to the type of profile input.
            return brickLayout;
        }

        // Binders
        public void UpdateBinder(object o, PropertyChangedEventArgs e)
        {
            // Adapter must implement IRhinoUIAdapter: the cast runs for every change, so any other
            // adapter throws InvalidCastException here.
            var rhinoAdapter = (IRhinoUIAdapter)Adapter;
            switch (e.PropertyName)
            {
                case "ThroughAll":
                    SteppedHoleBinder.ThroughAll = this.ThroughAll;
                    // Each geometric change goes into the binder first, then Modify is called with
                    // UpdateAllInstances and true.
                    ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
                    break;

                case "Depth":
                    SteppedHoleBinder.Depth = this.Depth;
                    ApeDefinitionTable.Modify(Adapter, (rhinoAdapter).UpdateAllInstances, true); break;


                case "Diameter":
                    SteppedHoleBinder.Diameter = Diameter;
                    ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
                    break;

                case "HeadDiameter":
                    SteppedHoleBinder.HeadDiameter = HeadDiameter;
                    ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
                    break;
                
                case "BoreDepth":
                    SteppedHoleBinder.BoreDepth = BoreDepth; 
                    ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
                    break;

                case "IsBrickExpanded":
                    // Expanded state is stored in the binder without a call to Modify; property
                    // names not listed in this switch are ignored.
                    SteppedHoleBinder.Expanded = this.IsBrickExpanded;
                    break;
            }
        }


    }
}
