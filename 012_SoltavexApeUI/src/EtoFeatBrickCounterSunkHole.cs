/*
 * Builds the collapsible Eto panel for one countersunk-hole feature and mirrors it into the
 * CountersunkHoleBinder at BinderIndex in the adapter's ControlBinders. The constructor loads
 * diameter, depth, through-all, head diameter, sink angle and expanded state from the binder. It
 * then builds the header and the input table, and attaches UpdateBinder last. After that, each
 * named property change is written into the binder. Geometry changes are also passed to
 * ApeDefinitionTable.Modify together with the adapter's UpdateAllInstances.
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
    public class EtoFeatBrickCounterSunkHole : EtoFeatBrickBase
    {
        #region Fields

        /// <summary>
        /// Brick-side copies of the head diameter and sink angle; UpdateBinder moves them into
        /// CountersunkBinder when they change.
        /// </summary>
        private double tempHeadDiameter;
        private double tempSinkAngle;

        #endregion

        #region Properties

        /// <summary>
        /// PropertyChanged is raised only when the value differs by exact double comparison. Typing
        /// the same number again causes no binder write and no Modify call.
        /// </summary>
        public double HeadDiameter
        {
            get => tempHeadDiameter;
            set
            {
                if (tempHeadDiameter != value)
                {
                    tempHeadDiameter = value;
                    OnPropertyChanged(nameof(HeadDiameter));
                }
            }
        }

        public double SinkAngle
        {
            get => tempSinkAngle;
            set
            {
                if (tempSinkAngle != value)
                {
                    tempSinkAngle = value;
                    OnPropertyChanged(nameof(SinkAngle));
                }
            }
        }

        /// <summary>
        /// Null when BinderIndex is out of range or the binder there is another type.
        /// SetProperties, SetHeader, GetLayout and UpdateBinder dereference it directly, so a valid
        /// countersunk binder index is a precondition.
        /// </summary>
        public CountersunkHoleBinder CountersunkBinder =>
            BinderIndex < Adapter.ControlBinders.Count ? Adapter.ControlBinders[BinderIndex] as CountersunkHoleBinder : null;

        public DrillSetBinder SetBinder { get; set; }

        protected CountersunkHole CountersunkHole { get; set; }

        #endregion

        #region Constructor

        public EtoFeatBrickCounterSunkHole(IUIAdapter elemadapter, int binderIndex)
        {
            this.Adapter = elemadapter;
            this.BinderIndex = binderIndex;
            // Runs before UpdateBinder is subscribed, so loading these values raises
            // PropertyChanged with no listener that writes back to the binder.
            SetProperties();

            // Must come before GetLayout, which adds brick.Expander to the table and listens to
            // its Value.
            SetHeader(this);

            Content = GetBrickBorderLayout(GetLayout(this));
            PropertyChanged += UpdateBinder;
        }

        public void SetProperties()
        {
            diameterTextBox.Value = CountersunkBinder.Value.Diameter;
            Diameter = CountersunkBinder.Value.Diameter;
            Depth = CountersunkBinder.Value.Depth;
            ThroughAll = CountersunkBinder.Value.ThroughAll;
            HeadDiameter = CountersunkBinder.Value.HeadDiameter;
            SinkAngle = CountersunkBinder.Value.SinkAngle;
            IsBrickExpanded = CountersunkBinder.Expanded;
        }

        private void SetHeader(EtoFeatBrickCounterSunkHole brick)
        {
            brick.Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(brick.CountersunkBinder.Name), brick.CountersunkBinder.Expanded);
            brick.Expander.Bind(e => e.Value, brick, e => e.IsBrickExpanded);
        }

        public EtoFeatBrickCounterSunkHole(DrillSetBinder binderSet)
        {
        }

        #endregion

        #region Methods

        private TableLayout GetLayout(EtoFeatBrickCounterSunkHole brick)
        {
            TableLayout brickLayout = new TableLayout(2, 7);

            // A read-only binder disables the diameter box here and the through-all check later,
            // and the same flag goes to AddNumericTextBoxes.
            if (brick.CountersunkBinder.ReadOnly)
            {
                brick.diameterTextBox.Enabled = false;
            }

            InitializeBrickLayout(brickLayout, brick.Expander, brick.diameterTextBox);
            List<Control> labels = brick.ExpandedLabels;
            List<Control> inputs = brick.ExpandedInputs;

            // Three prompts and three properties, matched by index: Depth, HeadDiameter and
            // SinkAngle. Each property is found by name on the runtime type, so renaming one
            // breaks only its lookup.
            brick.AddNumericTextBoxes(
                labels,
                inputs,
                brick,
                new List<string>
                {
                    PromptMessages.profileTool_General_Depth,
                    PromptMessages.profileTool_General_HeadDiameter,
                    PromptMessages.profileTool_CounterSunk_SinkAngle,
                },
                new List<PropertyInfo>
                {
                    brick.GetType().GetProperty(nameof(Depth)),
                    brick.GetType().GetProperty(nameof(HeadDiameter)),
                    brick.GetType().GetProperty(nameof(SinkAngle)),
                },
                brick.CountersunkBinder.ReadOnly);

            // inputs[0] is disabled whenever ThroughAll is set, here at build time and again from
            // the check box handler.
            if (brick.ThroughAll)
            {
                inputs[0].Enabled = false;
            }

            ApeEtoCustomLabelExpanded throughLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_Through);
            ApeEtoCustomCheckBox throughCheck = new ApeEtoCustomCheckBox(brick.ThroughAll);
            // Reacts only to the check box's Value. It sets brick.ThroughAll, which UpdateBinder
            // picks up by name, and toggles inputs[0] to match.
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

            if (brick.CountersunkBinder.ReadOnly)
            {
                throughCheck.Enabled = false;
            }

            // The through-all pair is appended after the numeric rows, so it is the last entry
            // passed to ExpandCollapseLayout.
            labels.Add(throughLabel);
            inputs.Add(throughCheck);

            // Initial check and event logic
            ExpandCollapseLayout(brick.IsBrickExpanded, brickLayout, labels, inputs);
            // The first call above applies the stored expanded state; this handler reapplies it
            // each time the expander's Value changes.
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
            // Cast before the switch, so every property name, including IsBrickExpanded, needs an
            // Adapter that implements IRhinoUIAdapter.
            IRhinoUIAdapter adapter = (IRhinoUIAdapter)Adapter;
            switch (e.PropertyName)
            {
                case nameof(Diameter):

                    CountersunkBinder.Diameter = Diameter;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                case nameof(Depth):

                    CountersunkBinder.Depth = Depth;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                case nameof(ThroughAll):

                    CountersunkBinder.ThroughAll = ThroughAll;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                // HeadDiameter and SinkAngle follow the same pattern as the other geometry values:
                // write into the binder, then call ApeDefinitionTable.Modify.
                case nameof(HeadDiameter):

                    CountersunkBinder.HeadDiameter = HeadDiameter;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                case nameof(SinkAngle):

                    CountersunkBinder.SinkAngle = SinkAngle;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances);
                    break;

                // Expanded state is saved in the binder without a Modify call; unlisted property
                // names fall through the switch with no effect.
                case nameof(IsBrickExpanded):
                    CountersunkBinder.Expanded = IsBrickExpanded;
                    break;
            }
        }

        #endregion
    }

}
