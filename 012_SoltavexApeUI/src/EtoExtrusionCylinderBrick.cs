/*
 * Shows an editing panel for a cylinder stored as a Rhino extrusion and writes edits back to the
 * active document. This constructor reads solidity, path length, the finite cylinder and its
 * radius, and takes the cap flags from a shared singleton. Assigning Value replaces the document
 * object inside an undo record and records the new id and object. The cap setters and buttons
 * instead rebuild a pipe extrusion from Cylinder, Radius and the cap flags, and swap it into the
 * document through ReplaceCylinder.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class EtoExtrusionCylinderBrick : EtoExtrusionBrick
    {
        public EtoExtrusionCylinderBrick(List<Extrusion> extrusions, Guid ID) : base(extrusions, ID)
        {
            // The cap flags come from the singleton, meaning the last choice stored there, not
            // from the caps the extrusion actually has.
            _capBottom = RhiObjVMSingleton.GetInstance().vanillaCylinder_CapBottom;
            _capTop = RhiObjVMSingleton.GetInstance().vanillaCylinder_CapTop;

            currentValue = extrusions;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            // The solid flag is kept as text, "True" or "False", for a display-only row.
            _isClosed = Value[0].IsSolid.ToString();
            // The height is the length of the extrusion path. For example, a path from (0,0,0) to
            // (0,0,10) gives 10.
            _extrusionHeight = Value[0].PathLineCurve().GetLength();
            Cylinder c = new Cylinder();
            // A tolerance of 0.0 asks for an exact cylinder match. The result is not checked, so
            // on failure c keeps the value it was created with.
            Value[0].TryGetFiniteCylinder(out c, 0.0);
            _cylinder = c;
            // This reads the Cylinder property just set from c.
            _radius = Cylinder.Radius;

            // On each new valid Value, the old object is deleted and the extrusion is re-added
            // with the copied attributes and selected. RhinoObjID and RhinoObj then move to the
            // new object, so later edits act on it. The finally block closes the undo record even
            // when a step throws.
            PropertyChanged += (o, e) => {
                if (e.PropertyName == "Value")
                {
                    if (Value[0].IsValid)
                    {
                        uint undoRecord = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Extrusion Object");
                        try
                        {
                            ObjectAttributes atts = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();
                            RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                            Guid newGUID = RhinoDoc.ActiveDoc.Objects.AddExtrusion(Value[0], atts);
                            RhinoDoc.ActiveDoc.Objects.Select(newGUID, true);
                            RhinoObjID = newGUID;
                            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(newGUID);

                        }
                        catch { }
                        finally
                        {
                            RhinoDoc.ActiveDoc.EndUndoRecord(undoRecord);
                            RhinoApp.SetFocusToMainWindow();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                    else
                    {
                        RhinoApp.WriteLine("Entered invalid value.");
                    }
                }
            };

            Content = GetLayout();
            ApplyBrickStyles(this);
        }

        private double _radius;
        private Cylinder _cylinder;
        /// <summary>
        /// The setter only stores and notifies. A new radius changes the geometry only on the next
        /// CreatePipe or cap action.
        /// </summary>
        public double Radius
        {
            get => _radius;
            set
            {
                if (value != _radius)
                {
                    _radius = value;
                    OnPropertyChanged("Radius");
                }
            }
        }
        public Cylinder Cylinder
        {
            get => _cylinder;
            set
            {
                _cylinder = value;
                OnPropertyChanged("Cylinder");
            }
        }

        private bool _capBottom;
        private bool _capTop;

        /// <summary>
        /// There is no equality check, so every assignment writes the singleton and, unless
        /// SuspendUpdate is set, rebuilds and replaces the object.
        /// </summary>
        public bool CapBottom
        {
            get => _capBottom;
            set
            {
                _capBottom = value;
                OnPropertyChanged("CapBottom");
                RhiObjVMSingleton.GetInstance().vanillaCylinder_CapBottom = value;
                if (!SuspendUpdate) { CreatePipe(); }
            }
        }

        public bool CapTop
        {
            get => _capTop;
            set
            {
                _capTop = value;
                OnPropertyChanged("CapTop");
                RhiObjVMSingleton.GetInstance().vanillaCylinder_CapTop = value;
                if (!SuspendUpdate) { CreatePipe(); }
            }
        }

        private Control GetLayout()
        {
            StackLayout stack = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            TableLayout quickEditLayout = new TableLayout(2, 6);
            quickEditLayout.SetColumnScale(0, true);
            quickEditLayout.SetColumnScale(1, true);

            List<Control> label, content;
            // The IsClosed row shows the text read in the constructor. The numeric rows are bound
            // by property name through reflection.
            GetBrickLayoutDisplayComponentLists(this, new List<string> { PromptMessages.etoPropBrepIsClosed }, new List<string> { IsClosed }, new List<string> { "IsClosed" }, out label, out content);
            AddNumericTextBoxes(label, content, this, new List<string> { "ExtrusionHeight", "Radius" }, new List<PropertyInfo> { GetType().GetProperty("ExtrusionHeight"), GetType().GetProperty("Radius") }, false);
            
            ExpandLayout(quickEditLayout, label, content, 0);            

            TableLayout functionLayout = new TableLayout(2, 12);
            functionLayout.SetColumnScale(0, true);
            functionLayout.SetColumnScale(1, true);
            List<Control> functionLabel = new List<Control>();
            List<Control> functionContent = new List<Control>();

            ApeEtoCustomButton profileCurveButton = new ApeEtoCustomButton("Get Profile Curve");
            // Each button's handler is attached to its first child control, and each action runs
            // inside WrapInUndo.
            profileCurveButton.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Get Profile Curve", () => GetProfile()); };

            ApeEtoCustomButton addAxis = new ApeEtoCustomButton("Add Axis");
            addAxis.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Add Axis", () => AddAxis()); };

            ApeEtoCustomButton newPipeButton = new ApeEtoCustomButton("Create Pipe");
            newPipeButton.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Create Pipe", () => CreatePipe()); };

            ApeEtoCustomButton capTopButton = new ApeEtoCustomButton("Cap Top");
            capTopButton.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Cap Top", () => CapExtrusionTop()); };

            ApeEtoCustomButton capBottomButton = new ApeEtoCustomButton("Cap Bottom");
            capBottomButton.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Cap Bottom", () => CapExtrusionBottom()); };

            functionLabel.AddRange(new List<Control> { profileCurveButton, capTopButton, newPipeButton });
            // The empty Label keeps the right-hand list the same length as the left-hand one, so
            // the last row has a blank cell beside Create Pipe.
            functionContent.AddRange(new List<Control> { addAxis, capBottomButton, new Label() });
            ExpandLayout(functionLayout, functionLabel, functionContent, 0);

            stack.Items.Add(new StackLayoutItem(GetTitledBrickBorderLayout(quickEditLayout, "Properties")));
            stack.Items.Add(new StackLayoutItem(GetTitledBrickBorderLayout(functionLayout, "Functions")));
            stack.Items.Add(new StackLayoutItem(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform")));
            return stack;
        }

        private void CapExtrusionTop()
        {
            try
            {
                // Only the top cap follows CapTop; the bottom is always left open. For example,
                // with both flags true, only the top is capped.
                Extrusion ext = Extrusion.CreatePipeExtrusion(Cylinder, Radius, CapTop, false);
                ReplaceCylinder(ext);
            }
            catch { }
        }
        private void CapExtrusionBottom()
        {
            try
            {
                // Mirror of CapExtrusionTop: only the bottom follows CapBottom and the top is
                // always left open.
                Extrusion ext = Extrusion.CreatePipeExtrusion(Cylinder, Radius, false, CapBottom);
                ReplaceCylinder(ext);
            }
            catch { }
        }

        private void CreatePipe()
        {
            try
            {
                // Both caps follow their flags. Any exception is swallowed, so the document keeps
                // the old extrusion.
                Extrusion ext = Extrusion.CreatePipeExtrusion(Cylinder, Radius, CapTop, CapBottom);
                ReplaceCylinder(ext);
            }
            catch { }
        }

        /// <summary>
        /// Rereads the document object by id and assigns it to Value, which sends it through the
        /// Value handler. If the object is not an Extrusion, ext is null.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            RhinoObj.Attributes.Duplicate();
            Extrusion ext = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as Extrusion;
            Value = new List<Extrusion> { ext };
        }

        /// <summary>
        /// Replaces the object directly rather than through Value, so Value still
        /// holds the old geometry afterwards.
        /// </summary>
        private void ReplaceCylinder(Extrusion newExt)
        {
            if (newExt.IsValid)
            {
                // The attributes are copied before the delete, so the new object gets the old
                // layer, name and other settings.
                var attributes = RhinoObj.Attributes.Duplicate();
                RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                Guid newGUID = RhinoDoc.ActiveDoc.Objects.AddExtrusion(newExt, attributes);
                RhinoDoc.ActiveDoc.Objects.Select(newGUID, true);
                // Tracking the new id lets the next rebuild delete this object rather than the one
                // already removed.
                RhinoObjID = newGUID;
                RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(newGUID);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            else
            {
                // On invalid geometry only the current object ends up selected, and the document
                // is left unchanged.
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID, true);
                RhinoApp.WriteLine("Entered invalid value.");
            }
        }
        /// <summary>
        /// Follows the same steps as the constructor's Value handler, except that RhinoObjID and
        /// RhinoObj keep the id and object that were deleted.
        /// </summary>
        void OnValuePropertyChanged(object o, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                if (Value[0].IsValid)
                {
                    uint undoRecord = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Extrusion Object");
                    try
                    {
                        ObjectAttributes atts = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();
                        RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                        Guid newGUID = RhinoDoc.ActiveDoc.Objects.AddExtrusion(Value[0], atts);
                        RhinoDoc.ActiveDoc.Objects.Select(newGUID, true);
                    }
                    catch { }
                    finally
                    {
                        RhinoDoc.ActiveDoc.EndUndoRecord(undoRecord);
                        RhinoApp.SetFocusToMainWindow();
                        RhinoDoc.ActiveDoc.Views.Redraw();
                    }
                }
                else
                {
                    RhinoApp.WriteLine("Entered invalid value.");
                }
            }
        }
    }
}
