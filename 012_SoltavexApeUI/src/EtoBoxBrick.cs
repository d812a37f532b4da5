/*
 * An Eto panel brick that shows and edits a Rhino Box, built in one of two modes. The adapter
 * constructor mirrors the box list of a BoxPickerBinder. On a "Value" change it writes the value
 * back to that binder, modifies the definition table and reloads the width, depth and height
 * fields. The boxes-and-id constructor builds a quick-edit panel for one document object, and on a
 * "Value" change it swaps that object for the new box inside an undo record. Editing a dimension
 * rebuilds the first box around its center in its own plane, and SuspendUpdate keeps field reloads
 * from starting another rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino;
using Soltavex.Ape.RhinoUtils;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Serilog;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;

namespace Soltavex.Ape.UI
{
    public class EtoBoxBrick : EtoBrickBase<List<Box>>
    {
        /// <summary>
        /// Constructors, SetProperties and RefreshProperties write these backing fields directly,
        /// bypassing the setters, so loading values never rebuilds the box.
        /// </summary>
        private double tempWidth;
        private double tempDepth;
        private double tempHeight;
        private string tempVolume;
        private double tempOffsetValue;

        /// <summary>
        /// The properties are looked up by name, so renaming one makes GetProperty return null.
        /// Their order must match the width, depth and height label lists in GetLayout and
        /// GetQuickEditLayout.
        /// </summary>
        private List<PropertyInfo> sharedProperties { get; } = new List<PropertyInfo>()
        {
            typeof(EtoBoxBrick).GetProperty("BrickWidth"),
            typeof(EtoBoxBrick).GetProperty("BrickDepth"),
            typeof(EtoBoxBrick).GetProperty("BrickHeight"),
        };

        #region public values

        public double BrickWidth
        {
            get => tempWidth;
            set
            {
                // An equal value is ignored, so writing back the same number raises no
                // notification and causes no rebuild.
                if (tempWidth != value)
                {
                    tempWidth = value;
                    OnPropertyChanged("BrickWidth");
                    // While SuspendUpdate is set, the field and notification still change but the
                    // box is left as it is.
                    if (!SuspendUpdate)
                        UpdateBoxWidth(tempWidth);
                }
            }
        }

        public double BrickDepth
        {
            get => tempDepth;
            set
            {
                if (tempDepth != value)
                {
                    tempDepth = value;
                    OnPropertyChanged("BrickDepth");
                    if (!SuspendUpdate)
                        UpdateBoxDepth(tempDepth);
                }
            }
        }

        public double BrickHeight
        {
            get => tempHeight;
            set
            {
                if (tempHeight != value)
                {
                    tempHeight = value;
                    OnPropertyChanged("BrickHeight");
                    if (!SuspendUpdate)
                        UpdateBoxHeight(tempHeight);
                }
            }
        }

        /// <summary>
        /// Volume is display text only: it has no equality check and never rebuilds the box.
        /// </summary>
        public string Volume
        {
            get => tempVolume;
            set
            {
                tempVolume = value;
                OnPropertyChanged("Volume");
            }
        }

        /// <summary>
        /// Offset reads this amount when its button is pressed; setting it changes no geometry.
        /// </summary>
        public double OffsetValue
        {
            get => tempOffsetValue;
            set
            {
                tempOffsetValue = value;
                OnPropertyChanged("OffsetValue");
            }
        }

        #endregion
        /// <summary>
        /// If Adapter or ControlBinders is null, the lifted comparison is false and the result is
        /// null. It is also null when the index is out of range or the entry is not a
        /// BoxPickerBinder.
        /// </summary>
        public BoxPickerBinder Binder => BinderIndex < Adapter?.ControlBinders?.Count
            ? Adapter?.ControlBinders[BinderIndex] as BoxPickerBinder
            : null;


        /// <summary>
        /// Adapter and BinderIndex must be set before SetProperties, because Binder is resolved
        /// from them. SetProperties also indexes Binder.Value[0], so the binder must already hold
        /// at least one box.
        /// </summary>
        public EtoBoxBrick(IUIAdapter uiAdapter, int binderIndex)
        {
            #region set content
            Adapter = uiAdapter;
            BinderIndex = binderIndex;
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickBox);

            SetProperties();
            SetHeader(this, Binder, getObjectClick);

            // Single pick shows numeric dimension fields. Multi pick replaces the header button
            // after SetHeader and hooks MultiSelect to the new button's first child control.
            if (!Binder.PickMultiple)
            {
                Content = GetBrickBorderLayout(GetLayout(Binder.ReadOnly));
            }

            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickBox);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            #endregion

            // The binder is updated before RefreshProperties runs, because RefreshProperties reads
            // its dimensions from Binder.Value rather than from Value.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    var u = (IRhinoUIAdapter)Adapter;
                    ApeDefinitionTable.Modify(Adapter, u.UpdateAllInstances, true);
                    RefreshProperties();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        /// <summary>
        /// Invalid boxes are dropped with a message. For example, three picked boxes with one
        /// invalid leave Value and the list strings holding two.
        /// </summary>
        private void MultiSelect(object sender, MouseEventArgs eventArgs)
        {
            var boxes = GeometryOps.GHGetBoxList();
            List<Box> validBoxes = new List<Box>();
            // No returned box is reported as no selection.
            if (boxes != null && boxes.Count > 0)
            {
                for (int i = 0; i < boxes.Count; i++)
                {
                    Box box = boxes[i];
                    if (box.IsValid)
                        validBoxes.Add(box);
                    else
                        RhinoApp.WriteLine(PromptMessages.etoErrors_invalidBox);
                }

                Value = validBoxes;
                ListDataStore = UIStringOperations.GetBoxesListStrings(validBoxes);
            }
            else
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }



        /// <summary>
        /// Value is assigned before the change handler is attached, so building the panel does not
        /// replace the document object. Value must contain at least one box.
        /// </summary>
        public EtoBoxBrick(List<Box> boxes, Guid ID)
        {
            Value = boxes;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            tempWidth = Math.Round(Value[0].X.Length, UIStyles.etoPanelRounding);
            tempDepth = Math.Round(Value[0].Y.Length, UIStyles.etoPanelRounding);
            tempHeight = Math.Round(Value[0].Z.Length, UIStyles.etoPanelRounding);
            tempVolume = Math.Round(Value[0].Volume, UIStyles.etoPanelRounding).ToString();

            Content = GetQuickEditLayout();

            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    // Only the first box is used. The current object's attributes are copied, the
                    // object is deleted and the new box is added with those attributes. RhinoObjID
                    // and RhinoObj then point to the new object.
                    if (Value[0].IsValid)
                    {
                        var undo = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Box Object");
                        try
                        {
                            var att = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();

                            RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                            var id = RhinoDoc.ActiveDoc.Objects.AddBox(Value[0], att);
                            RhinoObjID = id;
                            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(id);
                            RhinoDoc.ActiveDoc.Objects.Select(id, true);
                        }
                        catch { }
                        finally
                        {
                            RhinoDoc.ActiveDoc.EndUndoRecord(undo);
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
        /// Dimensions are rounded to etoPanelRounding digits. With two digits, for example, an X
        /// length of 12.3456 shows as 12.35.
        /// </summary>
        public void SetProperties()
        {
            Value = Binder.Value;
            tempWidth = Math.Round(Binder.Value[0].X.Length, UIStyles.etoPanelRounding);
            tempDepth = Math.Round(Binder.Value[0].Y.Length, UIStyles.etoPanelRounding);
            tempHeight = Math.Round(Binder.Value[0].Z.Length, UIStyles.etoPanelRounding);
            ListDataStore = UIStringOperations.GetBoxesListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        private Control GetLayout(bool readOnly)
        {
            // The row count comes from every public property of the type, inherited ones included,
            // plus two.
            var brickLayout = new TableLayout(2, typeof(EtoBoxBrick).GetProperties().Length + 2);
            InitializeBrickLayout(brickLayout, Expander, HeaderButton);


            var labels = new List<Control>();
            var inputs = new List<Control>();

            var valueProperties = sharedProperties;
            List<string> labelNames = new List<string>()
            {
                PromptMessages.etoPropBoxWidth,
                PromptMessages.etoPropBoxDepth,
                PromptMessages.etoPropBoxHeight
            };

            AddNumericTextBoxes(labels, inputs, this, labelNames, valueProperties, readOnly);

            // The layout starts in the binder's saved expand state. Later changes of Expander's
            // Value re-run the same expand or collapse on the same control lists.
            ExpandCollapseLayout(IsBrickExpanded, brickLayout, labels, inputs);

            Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                    ExpandCollapseLayout(Expander.Value, brickLayout, labels, inputs);
            };

            return brickLayout;
        }

        /// <summary>
        /// The panel has three titled sections. Properties shows the volume and editable
        /// dimensions, Functions holds the offset field and helper buttons, and Transform holds an
        /// array group bound to the current document object.
        /// </summary>
        private Control GetQuickEditLayout()
        {
            var mainBorder = new StackLayout() { Orientation = Orientation.Vertical };
            mainBorder.Width = -1;
            mainBorder.HorizontalContentAlignment = HorizontalAlignment.Stretch;

            var propertyLayout = new TableLayout(2, 6);
            propertyLayout.SetColumnScale(0, true);
            propertyLayout.SetColumnScale(1, true);
            // The volume entry is made first, so it comes before the three dimension fields.
            GetBrickLayoutDisplayComponentLists(this, new List<string>() { PromptMessages.etoPropMeshVolume }, new List<string>() { Volume }, new List<string>() { "Volume" }, out List<Control> labels, out List<Control> inputs);

            var labelNames = new List<string>()
            {
                PromptMessages.etoPropBoxWidth,
                PromptMessages.etoPropBoxDepth,
                PromptMessages.etoPropBoxHeight
            };

            AddNumericTextBoxes(labels, inputs, this, labelNames, sharedProperties, false);

            ExpandLayout(propertyLayout, labels, inputs, 0);

            var functionLayout = new TableLayout(2, 12);
            functionLayout.SetColumnScale(0, true);
            functionLayout.SetColumnScale(1, true);
            var offsetProp = new List<PropertyInfo>() { GetType().GetProperty("OffsetValue") };
            var offsetlabelNames = new List<string>()
            {
                "Offset Box Object"
            };

            var offsetLabels = new List<Control>();
            var offsetTextBoxes = new List<Control>();

            AddNumericTextBoxes(offsetLabels, offsetTextBoxes, this, offsetlabelNames, offsetProp, false);

            ApeEtoCustomButton dubBorderButton = new ApeEtoCustomButton("Dub Border");
            dubBorderButton.Children.ToList()[0].MouseDown += DubBorder;

            ApeEtoCustomButton addCenterButton = new ApeEtoCustomButton("Add CenterPoint");
            addCenterButton.Children.ToList()[0].MouseDown += AddCenter;

            ApeEtoCustomButton offsetButton = new ApeEtoCustomButton("Offset Box Object");
            offsetButton.Children.ToList()[0].MouseDown += Offset;

            // Labels and inputs are extended together so the lists stay the same length. The Dub
            // Border entry is paired with null, and Add CenterPoint is paired with the Offset
            // button.
            offsetLabels.AddRange(new List<Control>() { dubBorderButton, addCenterButton });
            offsetTextBoxes.AddRange(new List<Control>() { null, offsetButton });

            ExpandLayout(functionLayout, offsetLabels, offsetTextBoxes, 0);

            mainBorder.Items.Add(GetTitledBrickBorderLayout(propertyLayout, "Properties"));
            mainBorder.Items.Add(GetTitledBrickBorderLayout(functionLayout, "Functions"));
            // The array group receives the object id and object as they stand now. A later
            // replacement of the object does not reach it.
            mainBorder.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return mainBorder;
        }


        /// <summary>
        /// A default Box is not valid, so a pick that throws leaves box invalid. Value then stays
        /// unchanged.
        /// </summary>
        private void getObjectClick(object sender, EventArgs e)
        {
            Box box = new Box();
            try
            {
                box = GeometryOps.GHInputGetBox()[0];
            }
            catch
            {
                Log.Error(PromptMessages.etoErrors_NoSelectionGetGeometry);
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
            if (box.IsValid)
                Value = new List<Box>() { box };
            else
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }

        #region update values

        /// <summary>
        /// Binder must be non-null here. The three notifications make the bound text boxes reload
        /// without rebuilding the box.
        /// </summary>
        public void RefreshProperties()
        {
            SuspendUpdate = true;
            tempWidth = Math.Round(Binder.Value[0].X.Length, UIStyles.etoPanelRounding);
            tempDepth = Math.Round(Binder.Value[0].Y.Length, UIStyles.etoPanelRounding);
            tempHeight = Math.Round(Binder.Value[0].Z.Length, UIStyles.etoPanelRounding);
            OnPropertyChanged("BrickWidth");
            OnPropertyChanged("BrickDepth");
            OnPropertyChanged("BrickHeight");
            SuspendUpdate = false;
        }

        /// <summary>
        /// The box comes from the binder when there is one, otherwise from Value. Moving the plane
        /// origin to the center and using symmetric intervals keeps the center and orientation. For
        /// example, width 10 gives the interval -5 to 5, while depth and height keep their current
        /// lengths.
        /// </summary>
        private void UpdateBoxWidth(double width)
        {
            try
            {
                var box = Binder != null ? Binder.Value[0] : Value[0];
                var plane = box.Plane;
                var center = box.Center;
                plane.Origin = center;
                var depth = box.Y.Length;
                var Height = box.Z.Length;
                Box rebuiltBox = new Box(plane, new Interval(-width / 2, width / 2), new Interval(-depth / 2, depth / 2), new Interval(-Height / 2, Height / 2));
                Value = new List<Box>() { rebuiltBox };
            }
            catch { }
        }

        /// <summary>
        /// Same rebuild as UpdateBoxWidth, with only the Y interval replaced.
        /// </summary>
        private void UpdateBoxDepth(double depth)
        {
            try
            {
                var box = Binder != null ? Binder.Value[0] : Value[0];
                var plane = box.Plane;
                var center = box.Center;
                plane.Origin = center;
                var width = box.X.Length;
                var Height = box.Z.Length;
                Box rebuiltBox = new Box(plane, new Interval(-width / 2, width / 2), new Interval(-depth / 2, depth / 2), new Interval(-Height / 2, Height / 2));
                Value = new List<Box>() { rebuiltBox };
            }
            catch { }
        }

        /// <summary>
        /// Same rebuild as UpdateBoxWidth, with only the Z interval replaced.
        /// </summary>
        private void UpdateBoxHeight(double height)
        {
            try
            {
                var box = Binder != null ? Binder.Value[0] : Value[0];
                var plane = box.Plane;
                var center = box.Center;
                plane.Origin = center;
                var width = box.X.Length;
                var depth = box.Y.Length;
                Box rebuiltBox = new Box(plane, new Interval(-width / 2, width / 2), new Interval(-depth / 2, depth / 2), new Interval(-height / 2, height / 2));
                Value = new List<Box>() { rebuiltBox };
            }
            catch { }
        }

        /// <summary>
        /// The object's geometry is boxed in the current first box's plane, so the result keeps
        /// that orientation and replaces Value.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            var geo = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry;
            geo.GetBoundingBox(Value[0].Plane, out Box rebuiltBox);
            Value = new List<Box>() { rebuiltBox };
        }

        #endregion
        /// <summary>
        /// Each edge curve of the first box's Brep is added as a separate curve object, all under
        /// one undo record.
        /// </summary>
        private void DubBorder(object o, System.EventArgs e)
        {
            var undo = RhinoDoc.ActiveDoc.BeginUndoRecord("Dub Border");
            try
            {
                foreach (var ed in Value[0].ToBrep().Edges)
                    RhinoDoc.ActiveDoc.Objects.AddCurve(ed.EdgeCurve);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(undo);
            }
            // Focus goes back to the main window even if adding the curves failed.
            RhinoApp.SetFocusToMainWindow();
        }

        /// <summary>
        /// Adds the first box's center as a point object inside its own undo record.
        /// </summary>
        private void AddCenter(object o, System.EventArgs e)
        {
            var undo = RhinoDoc.ActiveDoc.BeginUndoRecord("Add CenterPoint");
            try
            {
                var pt = Value[0].Center;
                RhinoDoc.ActiveDoc.Objects.AddPoint(pt);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(undo);
            }
            RhinoApp.SetFocusToMainWindow();
        }

        /// <summary>
        /// Box is a struct, so box is a copy and Value[0] is not changed in place. Inflate widens
        /// each interval by OffsetValue at both ends. For example, a width of 10 with offset 1
        /// becomes 12, and a negative offset shrinks the box.
        /// </summary>
        private void Offset(object o, System.EventArgs e)
        {
            var undo = RhinoDoc.ActiveDoc.BeginUndoRecord("Offset Box Object");
            try
            {
                var box = Value[0];
                box.Inflate(OffsetValue);
                var att = RhinoObj.Attributes.Duplicate();
                // RhinoObjID and RhinoObj are updated before Value is set, so the Value handler
                // looks up the newly added object.
                RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                var newId = RhinoDoc.ActiveDoc.Objects.AddBox(box, att);
                RhinoObjID = newId;
                RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(newId);
                Value = new List<Box>() { box };
                RhinoDoc.ActiveDoc.Views.Redraw();
                RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID, true);
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(undo);
            }
            RhinoApp.SetFocusToMainWindow();
        }
    }
}
