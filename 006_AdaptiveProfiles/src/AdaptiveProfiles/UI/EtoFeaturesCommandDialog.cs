/*
 * Eto panel that edits the hole parameters used when placing holes on a profile. Each property
 * setter stores the value, copies it into the caller's SharedFeatureParams, saves it to the
 * persistent settings and raises a change notification. This way the bound controls, the hole
 * placement code and later runs all see the same value. The constructor must assign the settings
 * and shared parameters before seeding the properties, since every setter writes to both. The
 * layout is a two-column grid of label/editor rows, and rows 4 and 5 are swapped to match the
 * chosen hole type.
 */
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using AdaptiveProfiles.Commands;

namespace AdaptiveProfiles.UI
{
    public class EtoFeaturesCommandDialog : EtoBrickBase<int>
    {
        /// <summary>
        /// The caller's parameter object; setters write into it directly, so the caller sees each
        /// edit without reading this panel.
        /// </summary>
        protected SharedFeatureParams SharedFeatureParams { get; set; }

        private double _holeDiameter;
        public double HoleDiameter
        {
            get { return _holeDiameter; }
            set
            {

                // Assigning an equal value does nothing, so it neither saves nor notifies; with
                // the field starting at 0, a shared Diameter of 0 is not written to settings by
                // the constructor.
                if (_holeDiameter != value)
                {
                    _holeDiameter = value;

                    SharedFeatureParams.Diameter = value;

                    // Saved on every change, not only when the dialog is confirmed.
                    persistentSettings.SetDouble(persistentSettings.keyPT_Diameter, value);
                    OnPropertyChanged("HoleDiameter");
                }
            }
        }

        private double _holeDepth;
        public double HoleDepth
        {
            get { return _holeDepth; }
            set
            {

                if (_holeDepth != value)
                {
                    _holeDepth = value;

                    SharedFeatureParams.Depth = value;

                    persistentSettings.SetDouble(persistentSettings.keyPT_Depth, value);
                    OnPropertyChanged("HoleDepth");
                }
            }
        }

        /// <summary>
        /// Starts false, so seeding HoleThroughAll with false in the constructor is skipped by the
        /// equality check.
        /// </summary>
        private bool _throughAll;
        public bool HoleThroughAll
        {
            get { return _throughAll; }
            set
            {

                if (_throughAll != value)
                {
                    _throughAll = value;

                    SharedFeatureParams.ThroughAll = value;

                    persistentSettings.SetBool(persistentSettings.keyPT_Through, value);
                    OnPropertyChanged("HoleThroughAll");
                }
            }
        }

        private double _holeHeadDiameter;
        public double HoleHeadDiameter
        {
            get { return _holeHeadDiameter; }
            set
            {
                if (_holeHeadDiameter != value)
                {
                    _holeHeadDiameter = value;

                    SharedFeatureParams.HeadDiameter = value;

                    persistentSettings.SetDouble(persistentSettings.keyPT_HeadDiameter, value);
                    OnPropertyChanged("HoleHeadDiameter");
                }
            }
        }

        private double _holeSinkAngle;
        public double HoleSinkAngle
        {
            get { return _holeSinkAngle; }
            set
            {
                if (_holeSinkAngle != value)
                {
                    _holeSinkAngle = value;

                    SharedFeatureParams.SinkAngle = value;

                    persistentSettings.SetDouble(persistentSettings.keyPT_SinkAngle, value);
                    OnPropertyChanged("HoleSinkAngle");
                }
            }
        }

        private double _holeBoreDepth;
        public double HoleBoreDepth
        {
            get { return _holeBoreDepth; }
            set
            {
                if (_holeBoreDepth != value)
                {
                    _holeBoreDepth = value;

                    SharedFeatureParams.BoreDepth = value;

                    persistentSettings.SetDouble(persistentSettings.keyPT_BoreDepth, value);
                    OnPropertyChanged("HoleBoreDepth");
                }
            }
        }

        /// <summary>
        /// Index into dropItems: 0 clearance, 1 countersunk, 2 stepped; the same numbering decides
        /// which rows GetLayout shows.
        /// </summary>
        private int _holeType;
        public int HoleType
        {
            get { return _holeType; }
            set
            {
                // Because the field starts at 0, seeding a clearance hole (index 0) runs neither
                // the switch nor the save.
                if (_holeType != value)
                {
                    _holeType = value;

                    // Any other index stores the int but leaves SharedFeatureParams.HoleType
                    // unchanged. The setting keeps the HoleType value, as the commands read it.
                    switch (_holeType)
                    {
                        case 0:
                            SharedFeatureParams.HoleType = ApeCommon.Elements.Features.HoleType.ClearanceHole;
                            break;
                        case 1:
                            SharedFeatureParams.HoleType = ApeCommon.Elements.Features.HoleType.CountersunkHole;
                            break;
                        case 2:
                            SharedFeatureParams.HoleType = ApeCommon.Elements.Features.HoleType.SteppedHole;
                            break;
                    }

                    persistentSettings.SetInt(persistentSettings.keyPT_HoleType, (int)SharedFeatureParams.HoleType);
                    OnPropertyChanged("HoleType");
                }
            }
        }

        /// <summary>
        /// Assigned first in the constructor; every property setter writes through it.
        /// </summary>
        private apePTPersistentSettings persistentSettings { get; set; }
        /// <summary>
        /// Order must match the index mapping in HoleType and GetHoleType, as the dropdown's
        /// selected index is bound straight to HoleType.
        /// </summary>
        private List<string> dropItems { get; } = new List<string>
        {
            PromptMessages.profileTool_Popup_DropdownType_Clearance,
            PromptMessages.profileTool_Popup_DropdownType_Countersunk,
            PromptMessages.profileTool_Popup_DropdownType_Stepped

        };

        /// <summary>
        /// Seeds each property from the shared parameters through the setters, then builds the
        /// layout, which needs HoleType set to choose its initial rows.
        /// </summary>
        public EtoFeaturesCommandDialog(apePTPersistentSettings settings, ApeEtoCustomButton okButton, ApeEtoCustomButton cancelButton, SharedFeatureParams sharedFeatureParams)
        {
            persistentSettings = settings;
            SharedFeatureParams = sharedFeatureParams;

            HoleDiameter = SharedFeatureParams.Diameter;
            HoleDepth = SharedFeatureParams.Depth;
            HoleThroughAll = SharedFeatureParams.ThroughAll;
            HoleHeadDiameter = SharedFeatureParams.HeadDiameter;
            HoleSinkAngle = SharedFeatureParams.SinkAngle;
            HoleBoreDepth = SharedFeatureParams.BoreDepth;
            HoleType = GetHoleType(SharedFeatureParams.HoleType);

            Content = GetLayout(okButton, cancelButton);
        }

        private Control GetLayout(ApeEtoCustomButton okButton, ApeEtoCustomButton cancelButton)
        {
            // Two columns; the row count is the number of public properties on this type plus two,
            // and rows 0 to 6 are filled below.
            TableLayout masterLayout = new TableLayout(2, typeof(EtoFeaturesCommandDialog).GetProperties().Length + 2);

            ApeEtoCustomLabelExpanded typeLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Popup_DropdownType);
            // Bound through reflection to HoleType, so choosing an entry sets the property and its
            // setter updates the shared parameters and settings.
            ApeEtoCustomValueList typeDropDown = new ApeEtoCustomValueList(this, GetType().GetProperty("HoleType"), dropItems, HoleType);

            // The value list's first child is taken as its DropDown, whose selection event swaps
            // rows 4 and 5 further down; it must be a DropDown for that hookup to work.
            DropDown typeDrop = typeDropDown.Children.ToList()[0] as DropDown;

            ApeEtoCustomLabelExpanded diameterLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_Diameter);
            // Each numeric box is bound to its property by PropertyInfo, so edits pass through the
            // setter and are saved at once.
            ApeEtoCustomNumericTBBound diameterTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("HoleDiameter"));

            ApeEtoCustomLabelExpanded depthLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_Depth);
            ApeEtoCustomNumericTBBound depthTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("HoleDepth"));

            ApeEtoCustomLabelExpanded headDiameterLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_HeadDiameter);
            // The head diameter controls serve both the countersunk and stepped layouts, always in
            // row 4.
            ApeEtoCustomNumericTBBound headDiameterTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("HoleHeadDiameter"));
            ApeEtoCustomLabelExpanded sinkAngleLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_CounterSunk_SinkAngle);
            ApeEtoCustomNumericTBBound sinkAngleTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("HoleSinkAngle"));
            ApeEtoCustomLabelExpanded boreDepthLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_Stepped_BoreDepth);
            ApeEtoCustomNumericTBBound boreDepthTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("HoleBoreDepth"));

            ApeEtoCustomLabelExpanded throughLabel = new ApeEtoCustomLabelExpanded(PromptMessages.profileTool_General_Through);
            ApeEtoCustomCheckBox throughCheckBox = new ApeEtoCustomCheckBox(HoleThroughAll);

            // Two-way binding by name keeps the box and HoleThroughAll in step; the property's
            // change notification updates the box.
            throughCheckBox.Bind<bool>("Value", this, "HoleThroughAll", DualBindingMode.TwoWay);
            
            // Fixed rows: 0 type, 1 diameter, 2 depth, 3 through-all, 4 and 5 left empty for
            // type-specific fields, 6 the buttons with Cancel on the left and OK on the right.
            masterLayout.Add(typeLabel, new Point(0, 0));
            masterLayout.Add(typeDropDown, new Point(1, 0));
            masterLayout.Add(diameterLabel, new Point(0, 1));
            masterLayout.Add(diameterTextBox, new Point(1, 1));
            masterLayout.Add(depthLabel, new Point(0, 2));
            masterLayout.Add(depthTextBox, new Point(1, 2));
            masterLayout.Add(throughLabel, new Point(0, 3));
            masterLayout.Add(throughCheckBox, new Point(1, 3));
            masterLayout.Add(null, new Point(0, 4));
            masterLayout.Add(null, new Point(1, 4));
            masterLayout.Add(null, new Point(0, 5));
            masterLayout.Add(null, new Point(1, 5));
            masterLayout.Add(cancelButton, new Point(0, 6));
            masterLayout.Add(okButton, new Point(1, 6));

            // Both columns and all seven rows share extra space equally.
            masterLayout.SetColumnScale(0, true);
            masterLayout.SetColumnScale(1, true);
            masterLayout.SetRowScale(0, true);
            masterLayout.SetRowScale(1, true);
            masterLayout.SetRowScale(2, true);
            masterLayout.SetRowScale(3, true);
            masterLayout.SetRowScale(4, true);
            masterLayout.SetRowScale(5, true);
            masterLayout.SetRowScale(6, true);

            // Index 1 (countersunk) fills rows 4 and 5 with head diameter and sink angle.
            if (HoleType == 1)
            {
                masterLayout.Add(headDiameterLabel, new Point(0, 4));
                masterLayout.Add(headDiameterTextBox, new Point(1, 4));

                masterLayout.Add(sinkAngleLabel, new Point(0, 5));
                masterLayout.Add(sinkAngleTextBox, new Point(1, 5));

                masterLayout.SetRowScale(4, true);
                masterLayout.SetRowScale(5, true);
            }

            // Index 2 (stepped) uses head diameter and bore depth instead; index 0 leaves both
            // rows empty.
            if (HoleType == 2)
            {
                masterLayout.Add(headDiameterLabel, new Point(0, 4));
                masterLayout.Add(headDiameterTextBox, new Point(1, 4));

                masterLayout.Add(boreDepthLabel, new Point(0, 5));
                masterLayout.Add(boreDepthTextBox, new Point(1, 5));

                masterLayout.SetRowScale(4, true);
                masterLayout.SetRowScale(5, true);
            }

            // Rows 4 and 5 are cleared with null first. Going from stepped to clearance therefore
            // leaves them empty, and going from countersunk to stepped replaces sink angle with
            // bore depth. Suspend and Resume batch these changes into one relayout. The handler
            // reads the dropdown's index, not HoleType.
            typeDrop.SelectedIndexChanged += (o, e) =>
            {
                masterLayout.SuspendLayout();

                masterLayout.Add(null, new Point(0, 4));
                masterLayout.Add(null, new Point(1, 4));

                masterLayout.Add(null, new Point(0, 5));
                masterLayout.Add(null, new Point(1, 5));

                if (typeDrop.SelectedIndex == 1)
                {
                    masterLayout.Add(headDiameterLabel, new Point(0, 4));
                    masterLayout.Add(headDiameterTextBox, new Point(1, 4));

                    masterLayout.Add(sinkAngleLabel, new Point(0, 5));
                    masterLayout.Add(sinkAngleTextBox, new Point(1, 5));
                }

                if (typeDrop.SelectedIndex == 2)
                {
                    masterLayout.Add(headDiameterLabel, new Point(0, 4));
                    masterLayout.Add(headDiameterTextBox, new Point(1, 4));

                    masterLayout.Add(boreDepthLabel, new Point(0, 5));
                    masterLayout.Add(boreDepthTextBox, new Point(1, 5));
                }

                masterLayout.ResumeLayout();
            };

            return masterLayout;
        }

        /// <summary>
        /// Inverse of the mapping in the HoleType setter; the default of 0 covers any enum value
        /// not listed.
        /// </summary>
        private int GetHoleType(ApeCommon.Elements.Features.HoleType holeType)
        {
            int typeInt = 0;
            switch (holeType)
            {
                case ApeCommon.Elements.Features.HoleType.ClearanceHole:
                    typeInt = 0;
                    break;
                case ApeCommon.Elements.Features.HoleType.CountersunkHole:
                    typeInt = 1;
                    break;
                case ApeCommon.Elements.Features.HoleType.SteppedHole:
                    typeInt = 2;
                    break;
            }

            return typeInt;
        }
    }
}
