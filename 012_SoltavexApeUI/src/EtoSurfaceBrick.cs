/*
 * Edits a list of Rhino Breps in one of two ways: as a brick bound to a SurfacePickerBinder, or as
 * a quick-edit panel tied to one document object. The binder constructor copies the binder's
 * value, area, planarity and expanded state into the brick. It then builds either a single-pick
 * layout or, when the binder allows multiple picks, a list layout whose button runs a
 * multi-selection. In binder mode, each change of Value is written back to the binder, the
 * adapter's definition is modified and the views redraw. The quick-edit constructor instead
 * replaces the document object with the new first Brep inside an undo record, and adds
 * bounding-box and array tools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino;
using Rhino.DocObjects;

using Eto.Drawing;
using Eto.Forms;

using Soltavex.Ape.RhinoUtils;

using ApeCommon.Adapters;
using ApeCommon.Data.Tables;

using Rhino.FileIO;
using Eto.Forms.ThemedControls;
using Rhino.Collections;
using System.Security.Policy;
using System.Linq.Expressions;
using Soltavex.Ape.Core.Elements.UIAdapters;
using System.Security.Cryptography;

using static Soltavex.Ape.UI.UIStyles;
using static Soltavex.Ape.UI.GeometryOps;

namespace Soltavex.Ape.UI
{
    public class EtoSurfaceBrick : EtoBrickBase<List<Brep>>
    {
        private string tempArea;
        private string tempIsPlanar;

        /// <summary>
        /// Area and IsPlanar hold display strings measured from the first Brep only. Their setters
        /// raise PropertyChanged so listeners can follow.
        /// </summary>
        public string Area
        {
            get { return tempArea; }
            set { tempArea = value; OnPropertyChanged(nameof(Area)); }
        }

        public string IsPlanar
        {
            get { return tempIsPlanar; }
            set { tempIsPlanar = value; OnPropertyChanged(nameof(IsPlanar)); }
        }

        /// <summary>
        /// Holds the bounding-box computation mode chosen from BBoxComputeModeCollection in the
        /// quick-edit panel; GenerateMinBBox receives it when the button is clicked.
        /// </summary>
        private int tempBBoxComputationIndex { get; set; }
        public int BBoxComputationIndex
        {
            get { return tempBBoxComputationIndex; }
            set { tempBBoxComputationIndex = value; OnPropertyChanged(nameof(BBoxComputationIndex)); }
        }
        /// <summary>
        /// Returns null when the adapter or its list is null, when the index is not below the
        /// binder count, or when the entry is not a SurfacePickerBinder. The binder constructor
        /// dereferences it straight away.
        /// </summary>
        public SurfacePickerBinder Binder
        {
            get
            {
                int l = BinderIndex;
                int? e = Adapter?.ControlBinders?.Count;
                if (!(l < e)) return null;

                return Adapter?.ControlBinders[BinderIndex] as SurfacePickerBinder;
            }
        }

        /// <summary>
        /// These three lists run in parallel: index 0 is area and index 1 is planarity. They pair
        /// each property with its label text and its name, so their order must match.
        /// </summary>
        private List<System.Reflection.PropertyInfo> sharedProperties { get; } = new List<System.Reflection.PropertyInfo>()
        {
            typeof(EtoSurfaceBrick).GetProperty(nameof(EtoSurfaceBrick.Area)),
            typeof(EtoSurfaceBrick).GetProperty(nameof(EtoSurfaceBrick.IsPlanar))
        };
        private List<string> sharedPropertyLabelNames { get; } = new List<string>()
        {
            PromptMessages.etoPropSurfaceArea,
            PromptMessages.etoPropSurfaceIsPlanar
        };
        private List<string> sharedPropertyNames { get; } = new List<string>()
        {
            "Area",
            "IsPlanar"
        };
        public EtoSurfaceBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;

            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickSurface);
            SetProperties();
            // SetProperties reads Binder.Value[0] and its first face, so the binder's value list
            // must hold at least one Brep or construction throws here.
            SetHeader(this, Binder, GetObjectClick);

            if (!Binder.PickMultiple)
            {
                Content = GetBrickBorderLayout(GetLayout());
            }
            else
            {
                // In multi-pick mode the header button made above is replaced by a new one, and
                // MultiSelect is attached to that new button's first child.
                HeaderButton = new ApeEtoCustomButton($"{PromptMessages.etoListInput_PickSurfs}");
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            // Only a change of Value is pushed to the binder. The cast assumes the adapter also
            // implements IRhinoUIAdapter; if it does not, the cast throws when the handler runs.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    IRhinoUIAdapter _uiAdapter = (IRhinoUIAdapter)Adapter;
                    ApeDefinitionTable.Modify(Adapter, _uiAdapter.UpdateAllInstances, true);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        void MultiSelect(object sender, MouseEventArgs e)
        {
            // A null or empty selection leaves Value and the list strings unchanged.
            List<ObjRef> objRefs = GHGetMultipleObjects(ObjectType.Surface);
            if (objRefs != null && objRefs.Count > 0)
            {
                List<Brep> obj = new List<Brep>();
                foreach (ObjRef objRef in objRefs)
                {
                    // Only single-face Breps are kept. Multi-face picks are skipped without a
                    // message, while a single face with an invalid underlying surface logs an
                    // error. For example, picking three objects where one has two faces gives a
                    // Value of two Breps.
                    if (objRef.Brep().Faces.Count == 1)
                    {
                        if (objRef.Brep().Faces[0].UnderlyingSurface().IsValid)
                            obj.Add(objRef.Brep().Faces[0].Brep);
                        else
                            RhinoApp.WriteLine(PromptMessages.etoErrors_NotSurface);
                    }
                }
                // Value is set even when every pick was filtered out, which gives an empty list.
                // The list strings are rebuilt from the same filtered Breps.
                Value = obj;
                ListDataStore = UIStringOperations.GetSurfaceListStrings(obj);
            }
        }

        /// <summary>
        /// The quick-edit constructor sets no adapter, so Binder evaluates to null here. The panel
        /// works only from the given Breps and the document object found by ID.
        /// </summary>
        public EtoSurfaceBrick(List<Brep> surfaces, Guid ID)
        {
            currentValue = surfaces;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);

            // Area is rounded to UIStyles.etoPanelRounding digits and stored as text, and
            // planarity is taken from the first face. Both read only the first Brep.
            tempArea = Math.Round(AreaMassProperties.Compute(Value[0]).Area, UIStyles.etoPanelRounding).ToString();
            tempIsPlanar = Value[0].Faces[0].IsPlanar().ToString();

            Content = GetQuickEditLayout();

            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    // An invalid first Brep is reported on the command line, and the document
                    // object is left as it was.
                    if (Value[0].IsValid)
                    {
                        // The replace and the reselect share one undo record. The finally block
                        // closes it, refocuses the main window and redraws, even when the replace
                        // throws and the empty catch absorbs the exception.
                        uint undoId = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Non-Planar Object");
                        try
                        {
                            RhinoObject rObj = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);
                            RhinoDoc.ActiveDoc.Objects.Replace(new ObjRef(rObj), Value[0]);
                            RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID, true);
                        }
                        catch
                        { }
                        finally
                        {
                            RhinoDoc.ActiveDoc.EndUndoRecord(undoId);
                            RhinoApp.SetFocusToMainWindow();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                    else
                        RhinoApp.WriteLine("Entered invalid value.");
                }
            };

            ApplyBrickStyles(this);
        }

        /// <summary>
        /// Everything is read from the binder, so its value list needs at least one Brep with at
        /// least one face.
        /// </summary>
        public void SetProperties()
        {
            currentValue = Binder.Value;
            tempArea = Math.Round(AreaMassProperties.Compute(Binder.Value[0]).Area, UIStyles.etoPanelRounding).ToString();
            tempIsPlanar = Binder.Value[0].Faces[0].IsPlanar().ToString();
            ListDataStore = UIStringOperations.GetSurfaceListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        Control GetLayout()
        {
            // The row count is the number of public properties on the type plus two, which leaves
            // room beyond the two shared property rows.
            TableLayout brickLayout = new TableLayout(2, typeof(EtoSurfaceBrick).GetProperties().Length + 2);
            InitializeBrickLayout(brickLayout, Expander, HeaderButton);
            List<string> shared = new List<string> { Area, IsPlanar };
            // Labels and inputs come back as parallel lists built from the label texts, the
            // current strings and the property names.
            GetBrickLayoutDisplayComponentLists(this, sharedPropertyLabelNames, shared, sharedPropertyNames, out List<Control> labels, out List<Control> inputs);
            ExpandCollapseLayout(IsBrickExpanded, brickLayout, labels, inputs);

            // Re-runs ExpandCollapseLayout with the expander's new Value to show or hide the
            // property rows.
            Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(Expander.Value, brickLayout,
                        labels, inputs);
                }
            };

            return brickLayout;
        }

        Control GetQuickEditLayout()
        {
            StackLayout expander = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            TableLayout propertyTable = new TableLayout(2, GetType().GetProperties().Length + 1);
            propertyTable.SetColumnScale(0, true);
            propertyTable.SetColumnScale(1, true);
            List<string> shared = new List<string> { Area, IsPlanar };
            GetBrickLayoutDisplayComponentLists(this, sharedPropertyLabelNames, shared, sharedPropertyNames, out List<Control> propertyLabels, out List<Control> propertyInputs);
            ExpandLayout(propertyTable, propertyLabels, propertyInputs, 0);

            // The function table holds one row that pairs the mode label with the value list and a
            // blank label with the bounding-box button.
            TableLayout funcTable = new TableLayout(2, 12);
            funcTable.SetColumnScale(0, true);
            funcTable.SetColumnScale(1, true);
            List<Control> controls = new List<Control>();
            List<Control> inputsA = new List<Control>();
            ApeEtoCustomLabelExpanded BBoxLabel = new ApeEtoCustomLabelExpanded("Computation Mode");
            // The value list writes the chosen index through the BBoxComputationIndex property,
            // which is found by name through reflection, so renaming that property makes the
            // lookup return null.
            ApeEtoCustomValueList BBoxInputs = new ApeEtoCustomValueList(this, GetType().GetProperty("BBoxComputationIndex"),
                    EtoUIProperties.BBoxComputeModeCollection, BBoxComputationIndex);
            ApeEtoCustomButton grabBBox =
                    new ApeEtoCustomButton("Try Get Minimal BBox");
                grabBBox.Children.ToList()[0].MouseDown += (o, e) =>
                {
                    // Value[0] and the mode index are read at click time, so the latest geometry
                    // and the latest mode are used.
                    GenerateMinBBox(o, e, Value[0], BBoxComputationIndex);
                };
            controls.AddRange(new List<Control>() { BBoxLabel, BBoxInputs });
            inputsA.AddRange(new List<Control>() { new Label(), grabBBox });
            ExpandLayout(funcTable, controls, inputsA, 0);

            expander.Items.Add(GetTitledBrickBorderLayout(propertyTable, "Properties"));
            expander.Items.Add(GetTitledBrickBorderLayout(funcTable, "Functions"));
            // The transform group gets the object ID and the document object captured in the
            // constructor.
            expander.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));
            return expander;
        }

        void GetObjectClick(object sender, EventArgs e)
        {
            // A single pick replaces the whole value list with one element, the first face's Brep.
            // A null pick logs a no-selection message.
            ObjRef objRef = GetGenericObject(ObjectType.Surface);
            if (objRef != null)
            {
                if (objRef.Geometry() is Brep obj)
                {
                    if (obj.Faces[0].UnderlyingSurface().IsValid)
                        Value = new List<Brep>() { obj.Faces[0].Brep };
                    else
                        RhinoApp.WriteLine(PromptMessages.etoErrors_NotSurface);
                }
            }
            else
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }
    }
}
