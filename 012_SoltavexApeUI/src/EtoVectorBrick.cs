/*
 * Edits a list of Rhino vectors stored in a VectorPickerBinder on the UI adapter, shown as a
 * collapsible Eto panel brick. In single-pick mode the brick shows a coordinate text box and a
 * length box; in multi-pick mode it shows a list layout filled from ListDataStore. Editing
 * VectorCoordinate or VectorLength rebuilds Value. A change to Value writes back to the binder,
 * modifies the definition table, refreshes both text properties and redraws the active view.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using Eto.Forms;
using Rhino;
using Rhino.Input;
using Rhino.UI;
using Rhino.Geometry;
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.RhinoUtils;

namespace Soltavex.Ape.UI
{
    public class EtoVectorBrick : EtoBrickBase<List<Vector3d>>
    {
        /// <summary>
        /// Returns null when the adapter or its binder list is missing, when the index is out of
        /// range, or when the binder is not a VectorPickerBinder; the members below dereference it
        /// without checks.
        /// </summary>
        public VectorPickerBinder Binder => (Adapter?.ControlBinders?.Count > BinderIndex) ? Adapter?.ControlBinders[BinderIndex] as VectorPickerBinder : null;

        private double tempVectorLength;
        private string tempVectorCoordinate;

        public double VectorLength
        {
            get => tempVectorLength;

            set
            {
                // Equal values raise no notification and trigger no update, so writing back the
                // same rounded length does not rebuild Value.
                if (tempVectorLength != value)
                {
                    tempVectorLength = value;
                    OnPropertyChanged("VectorLength");
                    // While RefreshProperties holds SuspendUpdate, the setter only notifies and
                    // does not push the value back into Value.
                    if (!SuspendUpdate)
                        UpdateLength(tempVectorLength);
                }
            }
        }
        public string VectorCoordinate
        {
            get => tempVectorCoordinate;

            set
            {
                if (tempVectorCoordinate != value)
                {
                    tempVectorCoordinate = value;
                    OnPropertyChanged("VectorCoordinate");
                    if (!SuspendUpdate)
                        UpdateCoordinate(tempVectorCoordinate);
                }
            }
        }

        public EtoVectorBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoSetVector);
            // This runs before the PropertyChanged handler below is attached, so loading the
            // binder's value here does not write back or touch the definition table. It also reads
            // Binder.Value[0], so the binder must hold at least one vector.
            SetProperties();
            SetHeader(this, Binder, getObjectClick);
            if (!Binder.PickMultiple)
                Content = GetBrickBorderLayout(GetLayout());
            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickVector);
                // The replacement header's first child opens the multi-pick prompt on mouse down.
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    var doc = ((IRhinoUIAdapter)Adapter).UpdateAllInstances;
                    ApeDefinitionTable.Modify(Adapter, doc, true);
                    // Re-derives the coordinate string and length from the binder's first vector,
                    // which was just set from Value.
                    RefreshProperties();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        private void MultiSelect(object sender, MouseEventArgs e)
        {
            var geomList = GeometryOps.GHGetVectorList();
            // A multi-pick needs at least one vector; a null result only prints the no-selection
            // message and leaves Value unchanged.
            if (geomList != null && geomList.Count > 0)
            {
                var vectorList = new List<Vector3d>();
                // Invalid vectors are dropped, so Value can end up shorter than the pick, or
                // empty.
                foreach (var vector in geomList)
                    if (vector.IsValid)
                        vectorList.Add(vector);
                Value = vectorList;
                ListDataStore = UIStringOperations.GetVectorCoordinateStrings(vectorList);
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        public void SetProperties()
        {
            Value = Binder.Value;
            VectorCoordinate = UIStringOperations.GetCoordinateString(new Point3d(Binder.Value[0]));
            // Rounded to UIStyles.etoPanelRounding decimal places, so the length box shows the
            // same precision that RefreshProperties writes later.
            VectorLength = Math.Round(Binder.Value[0].Length, UIStyles.etoPanelRounding);
            ListDataStore = UIStringOperations.GetVectorCoordinateStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        private Control GetLayout()
        {
            // The table has two columns, label and input, and one row for each public property of
            // this class plus two.
            var thisLayout = new TableLayout(2, typeof(EtoVectorBrick).GetProperties().Length + 2);
            Control layout = thisLayout;

            InitializeBrickLayout(thisLayout, Expander, HeaderButton);

            if (!Binder.PickMultiple)
            {
                var labels = new List<Control>();
                var inputs = new List<Control>();
                AddCoordinateTextBoxes(labels, inputs, this, new List<string>() { PromptMessages.etoSetVector }, new List<string>() { VectorCoordinate }, new List<PropertyInfo> { GetType().GetProperty("VectorCoordinate") }, Binder.ReadOnly);
                AddNumericTextBoxes(labels, inputs, this, new List<string>() { PromptMessages.etoPropVectorLength }, new List<PropertyInfo> { GetType().GetProperty("VectorLength") }, Binder.ReadOnly);

                // Toggle labels and inputs with Expander status - layout.Rows is not binded, collection will be 'Not found'
                ExpandCollapseLayout(IsBrickExpanded, thisLayout, labels, inputs);
                // Re-applies the toggle on each later expand or collapse, keeping the same label
                // and input lists.
                Expander.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "Value")
                        ExpandCollapseLayout(Expander.Value, thisLayout, labels, inputs);
                };
                layout = thisLayout;
            }

            return layout;
        }

        private void getObjectClick(object sender, EventArgs e)
        {
            var geomList = GeometryOps.GHInputGetVector();
            // Only the first returned vector is checked and used. An invalid result prints the
            // no-selection message and leaves Value unchanged.
            if (geomList[0].IsValid)
            {
                Value = new List<Vector3d>() { geomList[0] };
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        private void UpdateCoordinate(string coordinate)
        {
            var listVec = GeometryOps.stringToVectors(new List<string> { coordinate });
            // Whatever list the parser returns replaces the whole Value.
            Value = listVec;
        }

        private void UpdateLength(double length)
        {
            // Starts from the binder's current first vector. The result becomes a one-element
            // list, so any other vectors are discarded.
            var newVec = Binder.Value[0].SetLength(length, false);
            Value = new List<Vector3d>() { newVec };

        }

        public void RefreshProperties()
        {
            // The flag stops the two setters from calling UpdateCoordinate or UpdateLength, which
            // would otherwise assign Value again and loop back into this method.
            SuspendUpdate = true;
            VectorCoordinate = UIStringOperations.GetCoordinateString(new Point3d(Binder.Value[0]));
            VectorLength = Math.Round(Binder.Value[0].Length, UIStyles.etoPanelRounding);
            SuspendUpdate = false;
        }
    }
}
