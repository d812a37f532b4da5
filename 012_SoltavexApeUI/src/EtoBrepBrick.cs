/*
 * Shows a list of Rhino breps as an Eto brick, with face count, solid flag and naked-edge count
 * taken from the first brep. One constructor ties the brick to a picker binder in an adapter:
 * picks from the Rhino document set Value, and a Value change is written to the binder and the
 * definition table, then the display strings and viewports are refreshed. The other constructor
 * edits an existing document object by ID and, on a Value change, swaps that object for the new
 * first brep inside one undo record. That edit layout also offers bounding-box functions and an
 * array group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core;
using Soltavex.Ape.RhinoUtils;
using Rhino.Input.Custom;

namespace Soltavex.Ape.UI
{
    public class EtoBrepBrick : EtoBrickBase<List<Rhino.Geometry.Brep>>
    {
        /// <summary>
        /// Backing strings for the three display properties; writing them directly, as
        /// SetProperties and the quick-edit constructor do, raises no PropertyChanged.
        /// </summary>
        string tempBrepFaceCount;
        string tempBrepIsClosed;
        string tempBrepNakedEdgeCount;
        public string BrepFaceCount
        {
            set
            {
                tempBrepFaceCount = value;
                OnPropertyChanged(nameof(BrepFaceCount));
            }
            get { return tempBrepFaceCount; }
        }
        public string BrepIsClosed
        {
            set
            {
                tempBrepIsClosed = value;
                OnPropertyChanged(nameof(BrepIsClosed));
            }
            get { return tempBrepIsClosed; }
        }
        public string BrepNakedEdgeCount
        {
            set
            {
                tempBrepNakedEdgeCount = value;
                OnPropertyChanged(nameof(BrepNakedEdgeCount));
            }
            get { return tempBrepNakedEdgeCount; }
        }
        /// <summary>
        /// The quick-edit value list finds this property by name through reflection, so renaming it
        /// breaks that lookup.
        /// </summary>
        int tempBBoxComputationIndex { set; get; }
        public int BBoxComputationIndex
        {
            get { return tempBBoxComputationIndex; }
            set
            {
                tempBBoxComputationIndex = value;
                OnPropertyChanged(nameof(BBoxComputationIndex));
            }
        }
        /// <summary>
        /// Null when the adapter or its binder list is missing or BinderIndex is out of range; for
        /// example, index 3 with three binders gives null, because the lifted comparison is false.
        /// </summary>
        public BrepPickerBinder Binder
        {
            get
            {
                if (BinderIndex < Adapter?.ControlBinders?.Count)
                    return Adapter?.ControlBinders[BinderIndex] as BrepPickerBinder;

                else return null;
            }
        }
        /// <summary>
        /// Matched by index with sharedPropertyNames and with the display values built in GetLayout
        /// and GetQuickEditLayout, so all three must keep the same order.
        /// </summary>
        List<string> sharedPropertyLabelNames { get; } = new List<string>() 
        { 
            PromptMessages.etoPropBrepFaceCount,
            PromptMessages.etoPropBrepIsClosed,
            PromptMessages.etoPropBrepNakedEdgeCount
        };
        List<string> sharedPropertyNames { get; } = new List<string>()
        {
            nameof(BrepFaceCount), 
            nameof(BrepIsClosed),
            nameof(BrepNakedEdgeCount)           
        };
        /// <summary>
        /// SetProperties runs before the header and layout are built because both read the display
        /// strings; it reads Binder.Value[0], so the binder needs a non-empty brep list.
        /// </summary>
        public EtoBrepBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;

            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickBrep);
            SetProperties();
            SetHeader(this, this.Binder, GetObjectClick);

            // Multiple picking swaps the header button for a list-pick button whose first child
            // opens MultiSelect, and shows a list layout instead of the property table.
            if (this.Binder.PickMultiple == false)
                Content = GetBrickBorderLayout(GetLayout(this));
            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickBreps);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            // A Value change pushes the value and the expanded state to the binder before the
            // definition table is modified with the adapter's UpdateAllInstances callback, so that
            // callback sees the new breps.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(Value))
                {
                    Binder.Value = this.Value;
                    Binder.Expanded = this.IsBrickExpanded;
                    var UIAdapter = (IRhinoUIAdapter)Adapter;
                    ApeDefinitionTable.Modify(Adapter, UIAdapter.UpdateAllInstances, true);
                    // RefreshProperties sets the three display properties, which raise their own
                    // PropertyChanged.
                    RefreshProperties();
                    Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        /// <summary>
        /// Keeps only valid breps: if 3 are picked and 1 is invalid, Value holds 2 and the list
        /// strings are rebuilt from those 2.
        /// </summary>
        void MultiSelect(object sender, MouseEventArgs e)
        {
            var breps = GeometryOps.GHGetMultipleObjects(Rhino.DocObjects.ObjectType.Brep);
            var listBreps = new List<Rhino.Geometry.Brep>();
            // Invalid breps are dropped, so the stored list can be shorter than the selection, and
            // nothing is stored if none are valid.
            if (breps != null && breps.Count > 0)
            {
                foreach (var item in breps)
                {
                    if (item.Brep().IsValid)
                        listBreps.Add(item.Brep());
                }
                if (listBreps.Count > 0)
                {
                    Value = listBreps;
                    ListDataStore = UIStringOperations.GetBrepListStrings(listBreps);
                }
                else Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }

            else Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }

        /// <summary>
        /// Reads the binder's stored state into the fields at construction; the display strings
        /// come from the first brep only, and the naked-edge count includes both outer and inner
        /// naked edges.
        /// </summary>
        public void SetProperties()
        {
            currentValue = Binder.Value;
            tempBrepFaceCount = Binder.Value[0].Faces.Count().ToString();
            tempBrepIsClosed = Binder.Value[0].IsSolid.ToString();
            tempBrepNakedEdgeCount = Binder.Value[0].DuplicateNakedEdgeCurves(true,true).Count().ToString();
            ListDataStore = UIStringOperations.GetBrepListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        /// <summary>
        /// Quick-edit form with no adapter or binder; the brick is tied to a document object
        /// through RhinoObjID.
        /// </summary>
        public EtoBrepBrick(List<Rhino.Geometry.Brep> breps, Guid ID)
        {
            currentValue = breps;
            RhinoObjID = ID;
            RhinoObj = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(ID);
            tempBrepFaceCount = Value[0].Faces.Count().ToString();
            tempBrepIsClosed = Value[0].IsSolid.ToString();
            tempBrepNakedEdgeCount = Value[0].DuplicateNakedEdgeCurves(true, true).Count().ToString();

            Content = GetQuickEditLayout();

            PropertyChanged += (o, e) =>
            {          
                if (e.PropertyName == nameof(Value))
                {                    
                    // Only Value[0] is written back, and only when it is valid; any other breps in
                    // the list are ignored.
                    if(Value[0].IsValid == true)
                    {
                        // The delete and add share one undo record, so one undo restores the old
                        // object; the finally block closes the record even when the swallowed
                        // catch is hit.
                        uint sn = Rhino.RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Brep Object");                       

                        try
                        {
                            // Attributes are duplicated before the delete, since the old object
                            // can no longer be read afterwards; the new brep keeps its layer and
                            // other attributes.
                            var attributes = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();
                            Rhino.RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                            Guid crvID = Rhino.RhinoDoc.ActiveDoc.Objects.AddBrep(Value[0], attributes);
                            Rhino.RhinoDoc.ActiveDoc.Objects.Select(crvID);
                            // Storing the new ID lets the next edit delete the object just added
                            // rather than the one already removed.
                            RhinoObjID = crvID;
                        }
                        catch
                        { }
                        finally
                        {
                            Rhino.RhinoDoc.ActiveDoc.EndUndoRecord(sn);
                            Rhino.RhinoApp.SetFocusToMainWindow();
                            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }                                   
                }
            };
            ApplyBrickStyles(this);
        }

        Control GetLayout(EtoBrepBrick brick)
        {
            // Rows are sized from the count of public properties on EtoBrepBrick plus two, which
            // leaves room for the header and the three display rows.
            var brickLayout = new TableLayout(2, typeof(EtoBrepBrick).GetProperties().Length + 2);
            InitializeBrickLayout(brickLayout, brick.Expander, brick.HeaderButton);

            // Current display values, in the same order as sharedPropertyNames.
            var displayLabelNames = new List<string>()
            { 
                brick.BrepFaceCount,
                brick.BrepIsClosed,
                brick.BrepNakedEdgeCount
            };

            GetBrickLayoutDisplayComponentLists(
                brick,
                sharedPropertyLabelNames,
                displayLabelNames,
                sharedPropertyNames,                 
                out var labels,
                out var inputs);

            if (!brick.IsBrickExpanded)
                CollapseLayout(brickLayout, labels.Count);

            else
                ExpandLayout(brickLayout, labels, inputs);

            // The captured labels and inputs are reused on every toggle, so expanding again shows
            // the same controls rather than rebuilt ones.
            brick.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(Value))
                {
                    if (brick.Expander.Value)
                        ExpandLayout(brickLayout, labels, inputs);

                    else CollapseLayout(brickLayout, labels.Count);
                }
            };

            return brickLayout;
        }

        /// <summary>
        /// A single pick is wrapped in a one-element list; setting Value then runs the binder
        /// update in the constructor's handler.
        /// </summary>
        void GetObjectClick(object sender, MouseEventArgs e)
        {
            var breps = GeometryOps.GetGenericObject(Rhino.DocObjects.ObjectType.Brep);
            if (breps != null)
                Value = new List<Rhino.Geometry.Brep>() { breps.Brep()};

            else Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);


        }
        /// <summary>
        /// Unlike SetProperties, this goes through the setters so that controls bound to these
        /// properties update.
        /// </summary>
        public void RefreshProperties()
        {
            BrepFaceCount = Value[0].Faces.Count().ToString();
            BrepIsClosed = Value[0].IsSolid.ToString();
            BrepNakedEdgeCount = Value[0].DuplicateNakedEdgeCurves(true,true).Count().ToString();
        }

        Control GetQuickEditLayout()
        {
            var layout = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Orientation = Orientation.Vertical
            };

            // Both columns scale, so labels and inputs share the width evenly.
            var propertyTable = new TableLayout(2, 6);
            propertyTable.SetColumnScale(0, true);
            propertyTable.SetColumnScale(1, true);
            GetBrickLayoutDisplayComponentLists(
                this,
                sharedPropertyLabelNames,

                new List<string>()
                {
                    BrepFaceCount,
                    BrepIsClosed,
                    BrepNakedEdgeCount
                },
                sharedPropertyNames,
                out var propLabels,
                out var propInputs);

            ExpandLayout(propertyTable, propLabels, propInputs);

            var functionTable = new TableLayout(2, 12);
            functionTable.SetColumnScale(0, true);
            functionTable.SetColumnScale(1, true);
            var functionLabels = new List<Control>();
            var functionInputs = new List<Control>();

            var bboxSetting = new ApeEtoCustomLabelExpanded("Computation Mode");
            // The value list reads the current index and writes the user's choice back into
            // BBoxComputationIndex through the reflected property.
            var bboxModeValueList = new ApeEtoCustomValueList(
                this,
                GetType().GetProperty(nameof(BBoxComputationIndex)),
                EtoUIProperties.BBoxComputeModeCollection,
                BBoxComputationIndex);

            var minBboxButton = new ApeEtoCustomButton("Try Get Minimal BBox");
            // Value[0] and BBoxComputationIndex are read when the button is clicked, so the mode
            // chosen last and the current brep are used.
            minBboxButton.Children.ToList()[0].MouseDown += (o,e)=>
            { GenerateMinBBox(o, e,Value[0],BBoxComputationIndex); };

            functionLabels.AddRange(
                new List<Control>()
                {
                    bboxSetting,
                    bboxModeValueList
                });
            // Paired by index with functionLabels; the empty Label fills the input cell next to
            // the mode caption, leaving the button beside the value list.
            functionInputs.AddRange(
                new List<Control>()
                {
                    new Label(), 
                    minBboxButton
                });
            
            ExpandLayout(functionTable, functionLabels, functionInputs);

            layout.Items.Add(GetTitledBrickBorderLayout(propertyTable, "Properties"));
            layout.Items.Add(GetTitledBrickBorderLayout(functionTable, "Functions"));
            // The array group gets the object ID and RhinoObj from construction; a later edit
            // changes RhinoObjID but not RhinoObj.
            layout.Items.Add(GetTitledBrickBorderLayout(
                new EtoCreateArrayGroup(RhinoObjID, RhinoObj),
                "Transform"));

            return layout;
        }
    }
}
