/*
 * Edits rectangle geometry in one of two ways: as a parameter brick tied to an adapter's binder,
 * or as a quick-edit panel for an existing Rhino object. The width, height, plane and centroid
 * properties each rebuild the first rectangle and assign a fresh list to Value, unless
 * SuspendUpdate is set. Each constructor attaches its own handler for the resulting "Value"
 * change. The binder constructor pushes the list back to the binder, persists it and re-reads the
 * displayed fields. The quick-edit constructor replaces the document object inside an undo record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;

namespace Soltavex.Ape.UI
{
    public class EtoRectangleBrick : EtoBrickBase<List<Rectangle3d>>
    {
        /// <summary>
        /// Backing fields for the displayed properties; recArea holds display text only, and
        /// setting RectangleArea raises a change but never rebuilds the rectangle.
        /// </summary>
        Plane recPlane;
        string recArea;

        double recWidth;
        double recHeight;

        string tempCentroidCoord;

        Point3d tempCentroid;

        /// <summary>
        /// Set by the plane-pick button; it keeps the rectangle's X and Y intervals and swaps its
        /// plane. There is no equality check, so every assignment rebuilds unless SuspendUpdate is
        /// set.
        /// </summary>
        public Plane RectanglePlane
        {
            get { return recPlane; }
            set
            {
                recPlane = value;
                OnPropertyChanged("RectanglePlane");
                if (!SuspendUpdate)
                {
                    UpdateRectanglePlane(recPlane);
                }
            }
        }
        public string RectangleArea
        {
            get { return recArea; }
            set
            {
                recArea = value;
                OnPropertyChanged("RectangleArea");
            }
        }
        /// <summary>
        /// Assigning the same width is ignored, so it raises no change and no rebuild. A new width
        /// rebuilds the rectangle centered on its plane origin.
        /// </summary>
        public double RectangleWidth
        {
            get { return recWidth; }
            set
            {
                if (value != recWidth)
                {
                    recWidth = value;
                    OnPropertyChanged("RectangleWidth");
                    if (!SuspendUpdate)
                    {
                        UpdateRectangleWidth(RectangleWidth);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors RectangleWidth for the Y extent: an equal value does nothing, and a new one
        /// rebuilds the rectangle around the plane origin.
        /// </summary>
        public double RectangleHeight
        {
            get { return recHeight; }
            set
            {
                if (value != recHeight)
                {
                    recHeight = value;
                    OnPropertyChanged("RectangleHeight");
                    if (!SuspendUpdate)
                    {
                        UpdateRectangleHeight(RectangleHeight);
                    }
                }
            }
        }
        /// <summary>
        /// Text form of the center, edited in a coordinate box; a changed string is parsed and the
        /// rectangle's plane origin is moved to that point.
        /// </summary>
        public string RecCentroidCoord
        {
            get { return tempCentroidCoord; }
            set
            {
                if (tempCentroidCoord != value)
                {
                    tempCentroidCoord = value;
                    OnPropertyChanged("RecCentroidCoord");
                    if (!SuspendUpdate)
                    {
                        UpdateCentroidCoordinate(tempCentroidCoord);
                    }
                }
            }
        }
        /// <summary>
        /// Point form of the center, set by the Set Centroid pick. Every assignment moves the plane
        /// origin, with no equality check.
        /// </summary>
        public Point3d Centroid
        {
            get { return tempCentroid; }
            set
            {
                tempCentroid = value;
                OnPropertyChanged("Centroid");
                if (!SuspendUpdate)
                {
                    UpdateCentroid(tempCentroid);
                }
            }
        }
        /// <summary>
        /// Null when the adapter, its binder list or the entry at BinderIndex is missing, or when
        /// that entry is not a RectanglePickerBinder. The binder constructor and its handlers read
        /// it directly, so they need a matching adapter and index.
        /// </summary>
        public RectanglePickerBinder Binder => (Adapter?.ControlBinders?.Count > BinderIndex) ? (Adapter?.ControlBinders[BinderIndex] as RectanglePickerBinder) : null;
        /// <summary>
        /// Reflected width and height properties handed to AddNumericTextBoxes. They pair by
        /// position with sharedPropertyLabelNames, so both lists must keep the same order and
        /// length.
        /// </summary>
        List<PropertyInfo> sharedProperties { get; } = new List<PropertyInfo>
        {
            typeof(EtoRectangleBrick).GetProperty("RectangleWidth"),
            typeof(EtoRectangleBrick).GetProperty("RectangleHeight")
        };
        List<string> sharedPropertyLabelNames { get; } = new List<string>
        {
            PromptMessages.etoPropRectWidth,
            PromptMessages.etoPropRectHeight
        };

        /// <summary>
        /// Adapter and BinderIndex are set first because Binder, and through it SetProperties, read
        /// them. In pick-multiple mode the header button is replaced by a list-pick button wired to
        /// MultiSelect, and a list layout is used instead of the property grid. The Value handler
        /// is attached last, so the Value assignment inside SetProperties neither writes back nor
        /// persists during construction.
        /// </summary>
        public EtoRectangleBrick(IUIAdapter uiAdapter, int BinderIndex)
    : base()
        {
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickRectangle);
            SetProperties();
            SetHeader(this, Binder, GetObjectClick);
            if (Binder.PickMultiple == false)
                Content = GetBrickBorderLayout(GetLayout());
            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickRec);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }
            // On each Value change it copies the list and expansion state into the binder,
            // persists through ApeDefinitionTable.Modify, refreshes the displayed fields from the
            // first rectangle and redraws. RefreshProperties needs the binder's list to hold at
            // least one rectangle.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = this.IsBrickExpanded;
                    //Write brick state to active Settings.
                    ApeDefinitionTable.Modify(Adapter, ((IRhinoUIAdapter)Adapter).UpdateAllInstances, true);
                    RefreshProperties(this.Binder.Value[0]);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }
        /// <summary>
        /// Invalid rectangles are dropped. If every pick is invalid, Value is left as it was.
        /// </summary>
        private void MultiSelect(object sender, MouseEventArgs e)
        {
            List<Rectangle3d> inputs = GeometryOps.GHGetRectangleList();
            List<Rectangle3d> trueVals = new List<Rectangle3d>();
            // A null or empty pick list and a list with no valid rectangle both print the same
            // no-selection message. For example, three picks with one invalid leave Value and
            // ListDataStore holding two rectangles.
            if (inputs != null && inputs.Count > 0)
            {
                foreach (Rectangle3d input in inputs)
                {
                    if (input.IsValid)
                    {
                        trueVals.Add(input);
                    }
                }
                if (trueVals.Count > 0)
                {
                    Value = trueVals;
                    ListDataStore = UIStringOperations.GetRectangleListStrings(trueVals);
                }
                else
                {
                    RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }
        /// <summary>
        /// Quick-edit constructor for the document object with the given ID. Value and the display
        /// fields are set before the handler is attached, so construction does not replace the
        /// object. Width, height and area are rounded to UIStyles.etoPanelRounding digits.
        /// </summary>
        public EtoRectangleBrick(List<Rectangle3d> rects, Guid ID) : base()
        {
            this.Value = rects;
            this.RhinoObjID = ID;
            this.RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            recWidth = Math.Round(Value[0].Width, UIStyles.etoPanelRounding);
            recHeight = Math.Round(Value[0].Height, UIStyles.etoPanelRounding);
            recArea = Math.Round(Value[0].Area, UIStyles.etoPanelRounding).ToString();
            tempCentroidCoord = UIStringOperations.GetCoordinateString(Value[0].Center);
            Content = GetQuickEditLayout();
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    // Only a valid rectangle with positive extents on both axes is written to the
                    // document; otherwise a message is printed and the object is left as it is.
                    if (Value[0].IsValid && Value[0].X.Length > 0 && Value[0].Y.Length > 0)
                    {
                        // The replacement runs inside one undo record. The finally block closes
                        // the record, returns focus to the main window and redraws even when the
                        // replacement throws, and the exception itself is swallowed.
                        uint currentState = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Rectangle Object");
                        try
                        {
                            // The rectangle is stored in the document as a polyline curve built
                            // from its corners.
                            EtoBrickBase<List<Rectangle3d>>.RhinoObjectReplacer.ReplaceRhinoObject(RhinoDoc.ActiveDoc, this.RhinoObjID, new PolylineCurve(Value[0].ToPolyline()));
                        }
                        catch { }
                        finally
                        {
                            RhinoDoc.ActiveDoc.EndUndoRecord(currentState);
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
            ApplyBrickStyles(this);
        }
        /// <summary>
        /// Loads the binder's list into Value and the backing fields; Binder.Value must hold at
        /// least one rectangle. The fields are written directly, so no rebuild runs while loading,
        /// and ListDataStore gets one string per rectangle for the list layout.
        /// </summary>
        public void SetProperties()
        {
            Value = Binder.Value;
            recWidth = Math.Round(Binder.Value[0].Width, UIStyles.etoPanelRounding);
            recHeight = Math.Round(Binder.Value[0].Height, UIStyles.etoPanelRounding);
            recArea = Math.Round(Binder.Value[0].Area, UIStyles.etoPanelRounding).ToString();
            tempCentroidCoord = UIStringOperations.GetCoordinateString(Binder.Value[0].Center);
            tempCentroid = Binder.Value[0].Center;
            ListDataStore = UIStringOperations.GetRectangleListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }
        private Control GetLayout()
        {
            //Fixed number of properties plus the Recheader and buffer row
            TableLayout brickLayout = new TableLayout(2, this.GetType().GetProperties().Length + 2);

            InitializeBrickLayout(brickLayout, this.Expander, this.HeaderButton);

            //Add the labels and inputs
            GetBrickLayoutDisplayComponentLists(this, new List<string> { PromptMessages.etoPropRectArea }, new List<string> { this.RectangleArea }, new List<string> { "RectangleArea" }, out List<Control> labels, out List<Control> inputs);

            // Width and height boxes follow the binder's ReadOnly flag, whereas the quick-edit
            // layout always passes false.
            AddNumericTextBoxes(labels, inputs, this, this.sharedPropertyLabelNames, this.sharedProperties, Binder.ReadOnly);

            //Centroid
            AddCoordinateTextBoxes(labels, inputs, this, new List<string> { PromptMessages.etoPropCircleCentroid }, new List<string> { RecCentroidCoord }, new List<PropertyInfo> { this.GetType().GetProperty(nameof(RecCentroidCoord)) }, Binder.ReadOnly);

            ApeEtoCustomButton recPlaneButton = new ApeEtoCustomButton(PromptMessages.etoPropRectPlane);
            // The plane pick returns an array of which only the first entry is used, and the
            // rectangle changes only when the pick reports success.
            recPlaneButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                Plane plane = GeometryOps.GetRectanglePlane(out bool success)[0];
                if (success)
                {
                    this.RectanglePlane = plane;
                }
            };
            // An empty label keeps the plane button in the input column of its own row.
            labels.Add(new Label());
            inputs.Add(recPlaneButton);

            // Rows are shown or hidden now from the stored expansion state, and again each time
            // the expander's Value changes, reusing the same label and input lists.
            ExpandCollapseLayout(this.IsBrickExpanded, brickLayout, labels, inputs);

            this.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(this.Expander.Value, brickLayout, labels, inputs);
                }
            };
            return brickLayout;
        }
        /// <summary>
        /// Builds three titled sections: editable properties, one-click functions for axis and
        /// diagonals, and an array group bound to the Rhino object. None of its fields are
        /// read-only.
        /// </summary>
        private Control GetQuickEditLayout()
        {
            StackLayout outermost = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            TableLayout fieldsTable = new TableLayout(2, this.GetType().GetProperties().Length + 1);

            fieldsTable.SetColumnScale(0, true);
            fieldsTable.SetColumnScale(1, true);

            //Add the labels and inputs
            GetBrickLayoutDisplayComponentLists(this, new List<string> { PromptMessages.etoPropRectArea }, new List<string> { this.RectangleArea }, new List<string> { "RectangleArea" }, out List<Control> labels, out List<Control> inputs);

            AddNumericTextBoxes(labels, inputs, this, this.sharedPropertyLabelNames, this.sharedProperties, false);

            //Centroid
            AddCoordinateTextBoxes(labels, inputs, this, new List<string> { PromptMessages.etoPropCircleCentroid }, new List<string> { RecCentroidCoord }, new List<PropertyInfo> { this.GetType().GetProperty(nameof(RecCentroidCoord)) }, false);

            ApeEtoCustomButton recPlaneButton = new ApeEtoCustomButton(PromptMessages.etoPropRectPlane);
            recPlaneButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                Plane plane = GeometryOps.GetRectanglePlane(out bool success)[0];
                if (success)
                {
                    this.RectanglePlane = plane;
                }
            };

            ApeEtoCustomButton getCentroidButton = new ApeEtoCustomButton("Set Centroid");
            getCentroidButton.Children.ToList()[0].MouseDown += GetCentroid;

            // The plane button sits in the label column and Set Centroid in the input column, so
            // both share the last row.
            labels.Add(recPlaneButton);
            inputs.Add(getCentroidButton);

            ExpandLayout(fieldsTable, labels, inputs, 0);

            TableLayout functionTable = new TableLayout(2, this.GetType().GetProperties().Length + 1);

            functionTable.SetColumnScale(0, true);
            functionTable.SetColumnScale(1, true);

            List<Control> functionButtons = new List<Control>();
            List<Control> nullList = new List<Control>();

            ApeEtoCustomButton axisButton = new ApeEtoCustomButton("Add Axis");
            // Each function button runs its action as a named undo step, so the added lines can be
            // undone together.
            axisButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add Axis", AddAxis);
            };
            ApeEtoCustomButton diagonalButton = new ApeEtoCustomButton("Add Diagonals");
            diagonalButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add Diagonals", AddDiagonals);
            };

            // Axis goes in the left column and Diagonals in the right column of a single row;
            // nullList simply supplies that second column.
            functionButtons.AddRange(new List<Control> { axisButton });
            nullList.AddRange(new List<Control> { diagonalButton });
            ExpandLayout(functionTable, functionButtons, nullList, 0);

            outermost.Items.Add(GetTitledBrickBorderLayout(fieldsTable, "Properties"));
            outermost.Items.Add(GetTitledBrickBorderLayout(functionTable, "Functions"));
            outermost.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return outermost;
        }
        /// <summary>
        /// If the pick throws, rec keeps its default value, and the IsValid check then decides
        /// whether Value is replaced by a one-item list.
        /// </summary>
        private void GetObjectClick(object sender, EventArgs e)
        {
            Rectangle3d rec = new Rectangle3d();
            try
            {
                rec = GeometryOps.GHInputGetRectangle()[0];
            }
            catch
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
            if (!rec.IsValid)
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
            else
            {
                this.Value = new List<Rectangle3d> { rec };
            }
        }
        /// <summary>
        /// Keeps the current X length as the width and rebuilds both intervals symmetric around the
        /// plane origin. For example, a 4 by 2 rectangle set to height 6 becomes X [-2, 2], Y [-3,
        /// 3]. Any failure, such as an empty Value, is ignored.
        /// </summary>
        private void UpdateRectangleHeight(double height)
        {
            try
            {
                Rectangle3d currRec = Value[0];
                double width = currRec.X.Length;
                Rectangle3d newRec = new Rectangle3d(currRec.Plane, new Interval(-width / 2.0, width / 2.0), new Interval(-height / 2.0, height / 2.0));
                Value = new List<Rectangle3d> { newRec };
            }
            catch { }
        }
        /// <summary>
        /// Same rebuild with the roles swapped: the current Y length is kept and the new width is
        /// centered on the plane origin.
        /// </summary>
        private void UpdateRectangleWidth(double width)
        {
            try
            {
                Rectangle3d currRec = Value[0];
                double height = currRec.Y.Length;
                Rectangle3d newRec = new Rectangle3d(currRec.Plane, new Interval(-width / 2.0, width / 2.0), new Interval(-height / 2.0, height / 2.0));
                Value = new List<Rectangle3d> { newRec };
            }
            catch { }
        }
        /// <summary>
        /// Parses the text with GeometryOps.stringToPts, moves a copy of the plane to that point
        /// and keeps both intervals. With symmetric intervals the center lands exactly on the
        /// point, and a parse failure leaves the rectangle unchanged.
        /// </summary>
        private void UpdateCentroidCoordinate(string coordinate)
        {
            try
            {
                Rectangle3d currRec = Value[0];
                Point3d coord = GeometryOps.stringToPts(new List<string> { coordinate })[0];
                Plane newPlane = currRec.Plane;
                newPlane.Origin = coord;

                Rectangle3d newRec = new Rectangle3d(newPlane, currRec.X, currRec.Y);
                Value = new List<Rectangle3d> { newRec };
            }
            catch { }
        }
        /// <summary>
        /// Same move as UpdateCentroidCoordinate, but takes an already picked point instead of
        /// text.
        /// </summary>
        private void UpdateCentroid(Point3d point)
        {
            try
            {
                Rectangle3d currRec = Value[0];
                Plane newPlane = currRec.Plane;
                newPlane.Origin = point;

                Rectangle3d newRec = new Rectangle3d(newPlane, currRec.X, currRec.Y);
                Value = new List<Rectangle3d> { newRec };
            }
            catch { }
        }
        /// <summary>
        /// Size is kept through the old intervals, while position and orientation follow the new
        /// plane.
        /// </summary>
        private void UpdateRectanglePlane(Plane plane)
        {
            try
            {
                Rectangle3d currRec = Value[0];
                Rectangle3d newRec = new Rectangle3d(plane, currRec.X, currRec.Y);
                Value = new List<Rectangle3d> { newRec };
            }
            catch { }
        }
        /// <summary>
        /// Passes the current centroid to the point pick. Centroid, and with it the rectangle, is
        /// set only when the pick reports success and returns a valid point.
        /// </summary>
        private void GetCentroid(object o, MouseEventArgs e)
        {
            try
            {
                Point3d point = new Point3d();
                bool success = false;
                try
                {
                    point = GeometryOps.GHInputGetPoint(this.Centroid, out success)[0];
                }
                catch
                {
                    Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }
                if (point.IsValid && success != false)
                {
                    this.Centroid = point;
                }
                else
                {
                    Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }
            }
            catch { }
        }
        /// <summary>
        /// Corners 0 and 2, and 1 and 3, are opposite, so the two lines cross at the rectangle's
        /// center.
        /// </summary>
        private void AddDiagonals()
        {
            try
            {
                RhinoDoc.ActiveDoc.Objects.AddLine(new Line(Value[0].Corner(0), Value[0].Corner(2)));
                RhinoDoc.ActiveDoc.Objects.AddLine(new Line(Value[0].Corner(1), Value[0].Corner(3)));
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
        }
        /// <summary>
        /// The axis length is the shorter side, and the line starts at the center along the plane
        /// normal. For example, a 4 by 6 rectangle gets a line of length 4 perpendicular to it.
        /// </summary>
        private void AddAxis()
        {
            try
            {
                double length;
                if (Value[0].X.Length < Value[0].Y.Length)
                {
                    length = Value[0].X.Length;
                }
                else
                {
                    length = Value[0].Y.Length;
                }
                Vector3d vec = Value[0].Plane.Normal;
                vec.Unitize();
                vec = vec * length;
                RhinoDoc.ActiveDoc.Objects.AddLine(new Line(Value[0].Center, vec));
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
        }
        /// <summary>
        /// Rewrites the displayed fields from source without going through the setters, so no
        /// change notifications are raised and no rebuild runs.
        /// </summary>
        public void RefreshProperties(Rectangle3d source)
        {
            SuspendUpdate = true;
            recWidth = Math.Round(source.Width, UIStyles.etoPanelRounding);
            recHeight = Math.Round(source.Height, UIStyles.etoPanelRounding);
            recArea = Math.Round(source.Area, UIStyles.etoPanelRounding).ToString();
            tempCentroidCoord = UIStringOperations.GetCoordinateString(source.Center);
            tempCentroid = source.Center;
            SuspendUpdate = false;
        }
    }
}
