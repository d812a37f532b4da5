using ApeCommon.Adapters;
using ApeCommon.Data;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.RhinoUtils;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Geometry = Rhino.Geometry;
using Point = Eto.Drawing.Point;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Creates the basis for further class hierarchy, implements explicit default methods and required properties
    /// Readonly: StartIndex
    /// </summary>
    public class EtoBrickBase<T> : Panel, IEtoApeBrick, INotifyPropertyChanged
    {
        protected T currentValue;
        private bool tempExpanded;
        private List<string> tempListDataStore;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public T Value
        {
            get { return this.currentValue; }
            set
            {
                this.currentValue = value;
                OnPropertyChanged();
            }
        }
        public bool IsBrickExpanded
        {
            get => this.tempExpanded;
            set
            {
                this.tempExpanded = value;
                OnPropertyChanged();
            }
        }
        public List<string> ListDataStore
        {
            get => tempListDataStore;
            set
            {
                tempListDataStore = value;
                OnPropertyChanged();
            }
        }
        private bool _refresh { get; set; }
        public bool Refresh
        {
            get => _refresh;
            set
            {
                _refresh = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// UI adapter.
        /// </summary>
        public IUIAdapter Adapter { get; set; }

        /// <summary>
        /// Index of the binder.
        /// </summary>
        public int BinderIndex { get; set; }
        
        /// <summary>
        /// Suspends layout updated by specific input sliders. This prevents update loop when value is changed externally.
        /// </summary>
        public bool SuspendUpdate { get; set; }

        // The Header field is a ContorlBinderCustomControl and should implement 
        // BindableBehavior for the Value property and display the binder name at all times
        public Control HeaderInput { get; set; }

        public List<Control> ExpandedLabels { get; set; } = new List<Control>();
        public List<Control> ExpandedInputs { get; set; } = new List<Control>();

        // Position in the starting grid where brick content starts to get populated
        public int StartIndex { get; } = 1;

        // Determines the position in the regarding TableLayout row that the expanding/collapsing takes place
        public ApeEtoCustomExpander Expander { get; set; } = new ApeEtoCustomExpander(new Label(), false);

        // Adds the ability to link to the Header button and for it to invoke any method
        public ApeEtoCustomButton HeaderButton { get; set; }

        // Container for the Brick layout styling
        public EtoBrickBase()
        {
            Padding = new Padding(0);
            BackgroundColor = Colors.Transparent;
            // Apply consistent styles
            Styles.Add<GroupBox>(null, gb =>
            {
                gb.BackgroundColor = Colors.Transparent;
                gb.Padding = new Padding(0, 2, 8, 6);
                gb.Font = EtoUIProperties.GroupBoxTitleFont;
            });
        }
        public Rhino.DocObjects.RhinoObject RhinoObj { get; set; }
        public Guid RhinoObjID { get; set; }

        /// <summary>
        /// Collapses the targeted layout by removing the provided number of labels and input controls set by rowCount
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="rowCount"></param>
        /// <param name="startPosition"></param>
        public void CollapseLayout(TableLayout layout, int rowCount, [Optional] int index)
        {
            // With StartIndex 1 and rowCount 3, rows 1, 2 and 3 are cleared and no longer scale.
            int startIndex = StartIndex;
            // An index of 0 or the default of the optional parameter falls back to StartIndex, so
            // row 0, which holds the header, is never targeted here; any positive index other than
            // StartIndex replaces it.
            if (index != StartIndex && index > 0)
            {
                startIndex = index;
            }
            // Removes all input TableRows after the StartIndex until the set number of rows remain
            for (int row = startIndex; row < rowCount + startIndex; row++)
            {
                // Passing null at a cell clears what that cell held, so collapsing empties both
                // columns of each row rather than deleting rows; the table keeps its size and
                // later rows keep their positions.
                layout.Add(null, new Point(0, row));
                layout.Add(null, new Point(1, row));
                layout.SetRowScale(row, false);
            }
        }

        internal void ApplyBrickStyles(EtoBrickBase<T> brick)
        {
            brick.Styles.Clear();
            brick.Styles.Add<GroupBox>(null, group =>
            {
                group.TextColor = Color.FromArgb(54, 169, 224, 255);
                group.Font = new Font(UIStyles.CONTENT_FONT, 11, FontStyle.Bold);
            });
        }

        /// <summary>
        /// Adds the label and input control for each property set in the layout
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="labels"></param>
        /// <param name="inputs"></param>
        /// <param name="startPosition"></param>
        public void ExpandLayout(TableLayout layout, List<Control> labels, List<Control> inputs, [Optional] int index)
        {
            int startIndex = StartIndex;
            if (index != StartIndex && index > 0)
            {
                startIndex = index;
            }
            // Adds the Eto controls for each input at the provided index
            for (int i = 0; i < labels.Count; i++)
            {
                layout.Add(labels[i], new Point(0, startIndex));
                layout.Add(inputs[i], new Point(1, startIndex));
                layout.SetRowScale(startIndex, false);
                // Each pair takes the next row, so with start 1 and three labels the pairs land in
                // rows 1, 2 and 3.
                startIndex++;
            }
        }

        /// <summary>
        /// Adds a GroupBox styling around the provided content
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public Control GetBrickBorderLayout(Control content)
        {
            var borderLayout = new GroupBox
            {
                Content = content,
                Padding = new Padding(0),
            };

            // Apply consistent styles
            borderLayout.Styles.Add<TextBox>(null, tb =>
            {
                tb.BackgroundColor = Color.FromArgb(252, 252, 252, 255);
                tb.Font = EtoUIProperties.BrickRegularFont;
            });

            borderLayout.Styles.Add<Button>(null, button =>
            {
                button.BackgroundColor = Color.FromArgb(236, 238, 242, 255);
                button.TextColor = Color.FromArgb(40, 40, 40, 255);
                button.Font = EtoUIProperties.BrickRegularFont;
            });

            borderLayout.Styles.Add<GridView>(null, grid =>
            {
                grid.BackgroundColor = Color.FromArgb(252, 252, 252, 255);
                grid.GridLines = GridLines.Both;
                grid.Border = BorderType.Line;
            });

            return borderLayout;
        }

        public Control GetTitledBrickBorderLayout(Control content, string groupTitle)
        {
            var borderLayout = new GroupBox
            {
                Text = groupTitle,
                Content = content,
                Padding = new Padding(0),
            };

            // Apply consistent styles
            borderLayout.Styles.Add<TextBox>(null, tb =>
            {
                tb.BackgroundColor = Color.FromArgb(252, 252, 252, 255);
                tb.Font = EtoUIProperties.BrickRegularFont;
            });
            borderLayout.Styles.Add<Button>(null, button =>
            {
                button.BackgroundColor = Color.FromArgb(236, 238, 242, 255);
                button.TextColor = Color.FromArgb(40, 40, 40, 255);
                button.Font = EtoUIProperties.BrickRegularFont;
            });
            borderLayout.Styles.Add<GridView>(null, grid =>
            {
                grid.BackgroundColor = Color.FromArgb(252, 252, 252, 255);
                grid.GridLines = GridLines.Both;
                grid.Border = BorderType.Line;
            });
            return borderLayout;
        }

        public static void InitializeBrickLayout(TableLayout layout, Control headerLabel, Control headerInput)
        {
            // Set up the shared underlying table for each brick
            layout.Padding = new Padding(0);
            layout.Add(headerLabel, new Point(0, 0));
            layout.Add(headerInput, new Point(1, 0));
            layout.SetColumnScale(0, true);
            layout.SetColumnScale(1, true);
            layout.SetRowScale(0, true);
        }

        public void GetBrickLayoutDisplayComponentLists(IEtoApeBrick brick, List<string> inputLabelStrings, List<string> inputValues,
            List<string> bindingSourcePropertyNames, out List<Control> labels, out List<Control> displayTextBoxes)
        {
            // The three lists must all be the same length; if they differ, a warning is logged and
            // the out lists come back empty rather than null.
            var listsMatch = inputLabelStrings.Count == inputValues.Count && inputValues.Count == bindingSourcePropertyNames.Count;

            labels = new List<Control>();
            displayTextBoxes = new List<Control>();
            if (listsMatch)
            {
                for (int i = 0; i < inputValues.Count; i++)
                {
                    labels.Add(new ApeEtoCustomLabelExpanded(inputLabelStrings[i]));

                    // This text box is bound one way to the brick but is never added to an output
                    // list; only displayTextBox reaches the caller.
                    var brickDataTextBox = new ApeEtoCustomTextBoxHeader(inputValues[i]);
                    brickDataTextBox.Bind<string>("Value", brick, bindingSourcePropertyNames[i], DualBindingMode.OneWay);
                    brickDataTextBox.Enabled = false;

                    var displayTextBox = new ApeEtoCustomDisplayTextBox(brick, bindingSourcePropertyNames[i]);
                    displayTextBoxes.Add(displayTextBox);
                }
            }
            else
            {
                Serilog.Log.Warning("Brick expanded layout creation error - input lists item counts don't match");
            }
        }

        public void SetHeader(IEtoApeBrick brick, IControlBinder binder, EventHandler<MouseEventArgs> eventHandler)
        {
            // The mouse handler is attached to the first child of the header button, so the button
            // must have at least one child or this throws.
            brick.HeaderButton.Children.ToList()[0].MouseDown += eventHandler;
            // This replaces the brick's expander; any handlers that were attached to the old one
            // stay on the old instance.
            brick.Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(binder.Name), binder.Expanded);
            // Two way bind the custom 
            brick.Expander.Bind<bool>("Value", binder, "Expanded", DualBindingMode.TwoWay);
            // The wrapper and its inner expander are each bound two ways to binder.Expanded, so
            // toggling either one updates the binder and, through it, the other.
            brick.Expander.EtoExpander.Bind<bool>("Expanded", binder, "Expanded", DualBindingMode.TwoWay);
        }

        /// <summary>
        /// Adds a set of coordinate Textbox controls with labels to provided component collections. Checks if the lists match and contain values before populating.
        /// To create a set of numeric textboxes omit targetProperties. 
        /// To create empty textboxes bound to regular properties omit values.
        /// </summary>
        /// <param name="labels"></param>
        /// <param name="inputs"></param>
        /// <param name="brick"></param>
        /// <param name="inputLabelStrings"></param>
        /// <param name="inputValues"></param>
        /// <param name="targetProperties"></param>
        /// <param name="readOnly"></param>
        public static void AddCoordinateTextBoxes(List<Control> labels, List<Control> inputs, IEtoApeBrick brick, List<string> inputLabelStrings,
            List<string> inputValues, List<PropertyInfo> targetProperties, bool readOnly)
        {
            var listsMatch = inputLabelStrings.Count == inputValues.Count && inputValues.Count == targetProperties.Count;
            // Counts are compared across all three lists, but an empty labels list and an empty
            // inputs list also let the loop run even when the counts differ; the loop then reads
            // by the index of inputValues, so targetProperties and inputLabelStrings must be at
            // least that long.
            if (listsMatch || (labels.Count == 0 && inputs.Count == 0))
            {
                // inputValues is used only for its count here; each text box takes its value from
                // the bound property.
                for (int i = 0; i < inputValues.Count; i++)
                {
                    labels.Add(new ApeEtoCustomLabelExpanded(inputLabelStrings[i]));
                    // Copy by reference to avoid conflicts
                    var property = targetProperties[i];
                    // Bind the numeric text box
                    var customControl = new EtoCoordinateTextbox(brick, property);
                    if (readOnly)
                    {
                        customControl.Enabled = false;
                    }

                    inputs.Add(customControl);
                }
            }
            else
            {
                Serilog.Log.Warning("Brick expanded layout creation error - input lists item counts don't match");
            }
        }

        /// <summary>
        /// Adds a set of numeric Textbox controls to provided component collections. Checks if the lists are not null, match and contain values before populating.
        /// To create a set of numeric textboxes omit targetProperties. 
        /// To create empty textboxes bound to regular properties omit values.
        /// </summary>
        /// <param name="labels"></param>
        /// <param name="inputs"></param>
        /// <param name="brick"></param>
        /// <param name="inputLabelStrings"></param>
        /// <param name="inputValues"></param>
        /// <param name="targetProperties"></param>
        /// <param name="readOnly"></param>
        public void AddNumericTextBoxes(List<Control> labels, List<Control> inputs, IEtoApeBrick brick, List<string> inputLabelStrings,
            List<PropertyInfo> targetProperties, bool readOnly)
        {
            var listsMatch = inputLabelStrings.Count == targetProperties.Count;
            // As with the coordinate boxes, starting with both output lists empty lets the loop
            // run even when the counts differ, and each index reads both inputLabelStrings and
            // targetProperties.
            if (listsMatch || (labels.Count == 0 && inputs.Count == 0))
            {
                for (int i = 0; i < inputLabelStrings.Count; i++)
                {
                    labels.Add(new ApeEtoCustomLabelExpanded(inputLabelStrings[i]));
                    // Copy by reference to avoid conflicts
                    var property = targetProperties[i];
                    // Bind the numeric text box
                    var customControl = new ApeEtoCustomNumericTBBound(brick, property);
                    if (readOnly)
                    {
                        customControl.Enabled = false;
                    }

                    inputs.Add(customControl);
                }
            }
            else
            {
                Serilog.Log.Warning("Brick expanded layout creation error - input lists item counts don't match");
            }
        }

        /// <summary>
        /// Adds a set of Integer Textbox controls to provided component collections. Checks if the lists are not null, match and contain values before populating.
        /// To create a set of numeric textboxes omit targetProperties. 
        /// To create empty textboxes bound to regular properties omit values.
        /// </summary>
        /// <param name="labels"></param>
        /// <param name="inputs"></param>
        /// <param name="brick"></param>
        /// <param name="inputLabelStrings"></param>
        /// <param name="inputValues"></param>
        /// <param name="targetProperties"></param>
        /// <param name="readOnly"></param>
        public void AddNumericIntegerBoxes(List<Control> labels, List<Control> inputs, IEtoApeBrick brick, List<string> inputLabelStrings, 
            List<PropertyInfo> targetProperties, bool readOnly)
        {
            var listsMatch = inputLabelStrings.Count == targetProperties.Count;
            // Same rule as the numeric boxes: both output lists being empty skips the count check.
            if (listsMatch || (labels.Count == 0 && inputs.Count == 0))
            {
                for (int i = 0; i < inputLabelStrings.Count; i++)
                {
                    labels.Add(new ApeEtoCustomLabelExpanded(inputLabelStrings[i]));
                    // Copy by reference to avoid conflicts
                    var property = targetProperties[i];
                    // Bind the numeric text box
                    var customControl = new ApeEtoCustomIntegerTBBound(brick, property);
                    if (readOnly)
                    {
                        customControl.Enabled = false;
                    }

                    inputs.Add(customControl);
                }
            }
            else
            {
                Serilog.Log.Warning("Brick expanded layout creation error - input lists item counts don't match");
            }
        }

        public void ExpandCollapseLayout(bool isExpanded, TableLayout brickLayout, List<Control> labels, List<Control> inputs)
        {
            if (isExpanded)
            {
                // Passing 0 makes ExpandLayout and CollapseLayout fall back to StartIndex, which
                // keeps both directions working on the same rows.
                ExpandLayout(brickLayout, labels, inputs, 0);
            }
            else
            {
                // The collapse count comes from labels, so it must be the same list that was used
                // to expand, or rows are left filled or extra rows are cleared.
                CollapseLayout(brickLayout, labels.Count, 0);
            }
        }

        public static Control GetListTableLayout(TableLayout brickLayout, IEtoApeBrick brick)
        {
            // Create list box with help center word separation
            var listBox = new ApeEtoCustomListBox(brick.ListDataStore);

            var listLayout = TableLayout.AutoSized(brickLayout);
            listLayout.Add(null, 0, 1, true, false);
            listLayout.SetColumnScale(0, true);
            listLayout.SetRowScale(0, true);
            listLayout.SetRowScale(1, false);
            // Row 0 holds brickLayout; it is held at its natural height so that only the list row
            // can grow.
            listLayout.Rows[0].ScaleHeight = false;
            if (brick.IsBrickExpanded)
            {
                // The list starts in row 1 only when the brick is already expanded; otherwise that
                // row holds null and does not scale.
                listLayout.Add(listBox, 0, 1, true, false);
                listLayout.SetRowScale(1, true);
            }

            // The handler reacts only to the wrapper's Value; it swaps the list box in or out of
            // row 1 and never builds a new one.
            brick.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    if (brick.Expander.Value)
                    {
                        listLayout.Add(listBox, 0, 1, true, false);
                        listLayout.SetRowScale(1, true);
                        // The handler is not removed here, so it lives as long as brick.Expander
                        // and keeps listLayout alive with it.
                        listLayout.Rows.ToList()[1].ScaleHeight = true;
                    }
                    else if (!brick.Expander.Value)
                    {
                        listLayout.Add(null, 0, 1, true, false);
                        listLayout.SetRowScale(1, false);
                    }
                }
            };

            // A height of -1 lets each of these controls size itself to its content inside the
            // list layout.
            listLayout.Styles.Add<TextBox>(null, tb => tb.Height = -1);
            listLayout.Styles.Add<Button>(null, button => button.Height = -1);
            listLayout.Styles.Add<TableLayout>(null, grid => grid.Height = -1);
            listLayout.Styles.Add<Expander>(null, grid => grid.Height = -1);
            listLayout.Styles.Add<Label>(null, grid => grid.Height = -1);

            return listLayout;
        }

        /// <summary>
        /// Creates a StackLayout with a TableLayout for the label and button header as well as the string listbox.
        /// </summary>
        /// <returns></returns>
        public Control GetListLayout(IEtoApeBrick brick)
        {
            // Create list box with help center word separation
            var listBox = new ApeEtoCustomListBox(brick.ListDataStore);
            // One way bind the list box to the ListDataStore
            listBox.Bind<List<string>>("Value", this, "ListDataStore", DualBindingMode.OneWay);
            // Create the header layout node
            var listCountLabel = new ApeEtoCustomLabelExpanded($"{"Object Count: "}{brick.ListDataStore.Count}");
            var headerLayout = new TableLayout(2, 1);
            headerLayout.Add(listCountLabel, new Point(0, 0));
            headerLayout.Add(brick.HeaderButton, new Point(1, 0));
            headerLayout.SetColumnScale(0, true);
            headerLayout.SetColumnScale(1, true);
            headerLayout.SetRowScale(0, true);
            var layout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
            };
            layout.Items.Add(headerLayout);
            layout.Items.Add(listBox);
            layout.Height = -1;
            // The built layout goes inside the brick's expander, and the expander itself is
            // returned as the control to place.
            brick.Expander.EtoExpander.Content = layout;
            return brick.Expander;
        }

        protected void WrapInUndo(RhinoDoc doc, string undoName, Action action)
        {
            // The action runs inside one undo record, so all of its changes undo as a single step.
            var undoRecord = doc.BeginUndoRecord(undoName);
            try
            {
                action();
            }
            catch (Exception e)
            {
                Serilog.Log.Warning($"An error occured during handling of an action: {e.Message}");
            }
            finally
            {
                // Ending the record in finally means a failed action never leaves an undo record
                // open.
                doc.EndUndoRecord(undoRecord);
            }
            // Focus goes back to the main window even after a failure.
            RhinoApp.SetFocusToMainWindow(doc);
        }

        /// <summary>
        /// mode picks the search: 0 uses MinimalBBox.DefaultStep without the extended flag, 1 to 4
        /// turn it on with steps of 5.0, 2.0, 1.0 and 0.5. Any other mode keeps the default Box and
        /// still adds it.
        /// </summary>
        public void GenerateMinBBox(object o, EventArgs e, Geometry.GeometryBase geometry, int mode)
        {
            // Acts on the active document, not on a document passed in, and groups the added box
            // into one undo step.
            var undoRecord = RhinoDoc.ActiveDoc.BeginUndoRecord("Try Get Minimal BBox");
            try
            {
                Box minBox = new Box();
                switch (mode)
                {
                    case 0:
                        //default
                        minBox = new MinimalBBox(geometry, false,
                                                        MinimalBBox.DefaultStep).MinimalBoundingBox;
                        break;
                    case 1:
                        //extended search
                        minBox = new MinimalBBox(geometry, true,
                                                        5.0).MinimalBoundingBox;
                        break;
                    case 2:
                        //long search
                        minBox = new MinimalBBox(geometry, true,
                                                        2.0).MinimalBoundingBox;
                        break;
                    case 3:
                        //super accurate, long search
                        minBox = new MinimalBBox(geometry, true,
                                                        1.0).MinimalBoundingBox;
                        break;
                    case 4:
                        minBox = new MinimalBBox(geometry, true,
                                                        0.5).MinimalBoundingBox;
                        break;
                }
                RhinoDoc.ActiveDoc.Objects.AddBox(minBox);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {
            }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(undoRecord);
            }
            RhinoApp.SetFocusToMainWindow();
        }

        /// <summary>
        /// Returns a copy of the attributes of the stored Rhino object
        /// </summary>
        /// <returns></returns>
        public ObjectAttributes GetRhinoObjectAttributes(Guid objectID)
        {
            // The objectID argument is not used; the lookup always uses RhinoObjID, and the
            // attributes returned are a duplicate, so changing them does not touch the object
            // until they are written back.
            return RhinoDoc.ActiveDoc.Objects.FindId(this.RhinoObjID).Attributes.Duplicate();
        }

        // No implementation
        public void UpdateRhinoObject(Rhino.DocObjects.RhinoObject geometryObject, Guid objectID)
        {
        }

        public void ReplaceRhinoObject(Guid id, Rhino.DocObjects.RhinoObject custom)
        {
            ObjRef oldGeo = new ObjRef(id);
            RhinoDoc.ActiveDoc.Objects.Replace(oldGeo, custom);
            // The replaced object is selected again under the same id.
            RhinoDoc.ActiveDoc.Objects.Select(id, true);
        }
        internal class RhinoObjectReplacer
        {
            const string ACTION = "ApeRhinoObjectModify";

            /// <summary>
            /// Replaces the Rhino object provided 
            /// </summary>
            /// <param name="doc"></param>
            /// <param name="id"></param>
            /// <param name="newGeometry"></param>
            /// <returns></returns>
            public static bool ReplaceRhinoObject(RhinoDoc doc, Guid id, Rhino.Geometry.GeometryBase newGeometry)
            {
                // Stays false for any geometry type not listed below, so the caller gets false and
                // the document is not changed.
                var result = false;

                // Brep is tested before the other types, so a Brep always takes the Brep overload
                // of Replace.
                if (newGeometry is Rhino.Geometry.Brep brep)
                {
                    result = doc.Objects.Replace(id, brep);
                }
                else if (newGeometry is Geometry.BrepLoop brepLoop)
                {
                    // A BrepLoop is swapped for its 3D curve, so the object becomes a curve.
                    result = doc.Objects.Replace(id, brepLoop.To3dCurve());
                }
                else if (newGeometry is Geometry.Curve curve)
                {
                    result = doc.Objects.Replace(id, curve);
                }
                else if (newGeometry is Geometry.Point point)
                {
                    result = doc.Objects.Replace(id, point);
                }
                else if (newGeometry is Geometry.Mesh mesh)
                {
                    result = doc.Objects.Replace(id, mesh);
                }
                else if (newGeometry is Geometry.PointCloud pointCloud)
                {
                    result = doc.Objects.Replace(id, pointCloud);
                }
                else if (newGeometry is Geometry.Surface surface)
                {
                    result = doc.Objects.Replace(id, surface);
                }
                else if (newGeometry is Geometry.TextDot textDot)
                {
                    result = doc.Objects.Replace(id, textDot);
                }
                else if (newGeometry is Geometry.Hatch hatch)
                {
                    result = doc.Objects.Replace(id, hatch);
                }
                else if (newGeometry is Geometry.Leader leader)
                {
                    result = doc.Objects.Replace(id, leader);
                }
                else if (newGeometry is Geometry.TextEntity textEntity)
                {
                    result = doc.Objects.Replace(id, textEntity);
                }

                return result;
            }
            private static void OnObjectModify(object sender, CustomUndoEventArgs e)
            {
                if (e.ActionDescription == ACTION)
                {
                    // When an undo with this description runs, the same handler is registered
                    // again, so the step can be redone.
                    e.Document.AddCustomUndoEvent(ACTION, OnObjectModify);
                }
            }

            private static void Idle(object sender, EventArgs e)
            {
            }
        }
    }
}
