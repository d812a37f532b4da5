/*
 * Edits a list of Rhino points through an Eto brick that works in one of two modes. With a UI
 * adapter, it loads its starting value and expansion state from the PointPickerBinder at
 * BinderIndex and shows either one coordinate text box or a multi-pick list. It then pushes each
 * Value change back to that binder and the definition table. Without an adapter, it wraps an
 * existing document point, and each Value change replaces that point inside an undo record. The
 * Coordinate text reaches Value by parsing, and RefreshProperties rebuilds the text from the
 * binder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Eto.Forms;
using Soltavex.Ape.Core;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Serilog;

namespace Soltavex.Ape.UI
{
	public class EtoPointBrick : EtoBrickBase<List<Point3d>>	
	{
		/// <summary>
		/// Backing field for Coordinate; constructors and RefreshProperties write it directly so
		/// that no parse or Value change is triggered.
		/// </summary>
		private string tempCoordinate;
		public string Coordinate
        {
			get { return tempCoordinate; }
            set
			{
				// A changed string is parsed into Value, so equal text causes no rebuild.
				if(tempCoordinate != value)
                {
					tempCoordinate = value;
					UpdateCoordinate(tempCoordinate);
					if(!SuspendUpdate) OnPropertyChanged("Coordinate");
				}
			}
        }
		/// <summary>
		/// Yields null when the adapter or its binder list is missing, BinderIndex is past the end,
		/// or the binder there is not a PointPickerBinder.
		/// </summary>
		public PointPickerBinder Binder =>
			Adapter?.ControlBinders?.Count > BinderIndex 
			? Adapter?.ControlBinders[BinderIndex] as PointPickerBinder 
			: null;
		

		// Constructor with UIadapter
		public EtoPointBrick(IUIAdapter uiAdapter, int BinderIndex)
		{
			Adapter = uiAdapter;
			this.BinderIndex = BinderIndex;
			HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickPoint);

			// Must run before SetHeader and the layouts, which read Coordinate, ListDataStore and
			// IsBrickExpanded loaded here from the binder.
			SetProperties();

			// General header wiring (picker button, etc.)
			SetHeader(this, Binder, GetObjectClick);

			if (!Binder.PickMultiple)
			{
				Content = GetBrickBorderLayout(GetLayout());
			}
			else
			{
				// Multi-pick mode swaps in a list-input header button whose first child opens
				// MultiSelect on mouse down.
				HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickPoint);
				HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
				Content = GetBrickBorderLayout(GetListLayout(this));
			}

			// One and only PropertyChanged hook for UI updates
			PropertyChanged += (o, e) =>
			{
				if (e.PropertyName == nameof(Value))
				{
					// Copies the value and expansion state into the binder, updates all instances
					// through the definition table, then re-derives the coordinate text from the
					// binder.
					Binder.Value = Value;
					Binder.Expanded = IsBrickExpanded;
					IRhinoUIAdapter rhinoAdapter = (IRhinoUIAdapter)Adapter;
					_ = ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
					RefreshProperties();
					RhinoDoc.ActiveDoc.Views.Redraw();
				}
			};
		}
		//Constructor with no UIAdapter
		//Allows transforms
		public EtoPointBrick(List<Point3d> points, Guid ID)
        { 
			// Assigning the field instead of Value raises no PropertyChanged, so building the
			// brick does not rewrite the document point.
			currentValue = points;
			RhinoObjID = ID;
			RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
			// Only the first point is shown, so the list must hold at least one point.
			tempCoordinate = UIStringOperations.GetCoordinateString(Value[0]);
			Content = GetQuickEditLayout();

			PropertyChanged += (o, e) =>
			{
				if(e.PropertyName == nameof(Value))
                {
					// Only Value[0] is written back; an invalid point leaves the document object
					// untouched.
					if(Value[0].IsValid)
						{
						uint undoRecordSn = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Line Object");
						try
						{
							Rhino.DocObjects.ObjectAttributes rebuildAttributes = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();
							// The point is replaced by deleting and adding a new one, so its
							// object ID changes. RhinoObjID is moved to the new ID so that a
							// later edit finds the replacement point.
							RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
							Guid ptId = RhinoDoc.ActiveDoc.Objects.AddPoint(Value[0], rebuildAttributes);
							RhinoObjID = ptId;
							RhinoDoc.ActiveDoc.Objects.Select(ptId,true);
						}
						catch
						{
							// Abandons the edit on any failure; the finally block still closes the
							// undo record, restores focus and redraws.
							return;
						}
						finally
						{
							RhinoDoc.ActiveDoc.EndUndoRecord(undoRecordSn);
							_ = RhinoApp.SetFocusToMainWindow();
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

		private void MultiSelect(object sender, MouseEventArgs e)
		{
			// Copies the picked points into a new list, so Value never shares the picker's list.
			List<Point3d> ptList = GeometryOps.GHGetMultiplePoint();
			List<Point3d> convList = new List<Point3d>();
			if (ptList != null && ptList.Count > 0)
			{
                foreach (Point3d ln in ptList)
                {
					convList.Add(ln);
                }
				Value = convList;
				// Keeps the list view in step, one coordinate string per point.
				ListDataStore = UIStringOperations.GetPointCoordinateStrings(convList);
			}
			else RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
		}

		public void SetProperties() 
        {
			currentValue = Binder.Value;
			tempCoordinate = UIStringOperations.GetCoordinateString(Binder.Value[0]);
			ListDataStore = UIStringOperations.GetPointCoordinateStrings(Binder.Value);
			IsBrickExpanded = Binder.Expanded;
		}

		// Layout for the property entry
		private Control GetLayout()
		{
			// Row count is the number of public properties on EtoPointBrick plus two.
			TableLayout brickLayout = new TableLayout(2, typeof(EtoPointBrick).GetProperties().Length + 2);

			InitializeBrickLayout(brickLayout, Expander, HeaderButton);
			List<System.Reflection.PropertyInfo> labelProps = new List<System.Reflection.PropertyInfo>
			{
				GetType().GetProperty(nameof(Coordinate))
			};
			List<Control> labels = new List<Control>();
			List<Control> inputs = new List<Control>();

			AddCoordinateTextBoxes(
				labels,
				inputs,
				this,
				new List<string> { PromptMessages.etoPropPointCoordinates },
				new List<string> { Coordinate },
				labelProps,
				Binder.ReadOnly
			);

			// The first layout follows the stored expansion state; later Expander toggles re-run
			// the same layout.
			ExpandCollapseLayout(IsBrickExpanded, brickLayout, labels, inputs);

			// Wire expander locally
			Expander.PropertyChanged += (o, e) =>
			{
				if (e.PropertyName == nameof(Expander.Value))
				{
					ExpandCollapseLayout(Expander.Value, brickLayout, labels, inputs);
				}
			};

			return brickLayout;
		}
		private Control GetQuickEditLayout()
        {
			StackLayout stack = new StackLayout()
			{
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
			};

			TableLayout prop = new TableLayout(2,6);
			prop.SetColumnScale(0, true);
			prop.SetColumnScale(1, true);
			List<System.Reflection.PropertyInfo> labelProps = new List<System.Reflection.PropertyInfo>
			{
				GetType().GetProperty(nameof(Coordinate))
			};
			List<Control> labels = new List<Control>();
			List<Control> inputs = new List<Control>();
			AddCoordinateTextBoxes(
				labels,
				inputs,
				this,
				new List<string> { PromptMessages.etoPropPointCoordinates },
				new List<string> { Coordinate },
				labelProps,
				false
			);
			// The quick-edit panel is always laid out expanded and editable, unlike the
			// binder-driven layout.
			ExpandLayout(prop, labels, inputs, 0);
			stack.Items.Add(GetTitledBrickBorderLayout(prop, "Properties"));
			stack.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));
			return stack;
		}

		// Header button click -> modal picking
		private void GetObjectClick(object sender, EventArgs e)
		{
			Point3d rhPoint = new Point3d();
			bool readOnly = false;
			try
            {
				// If this throws, rhPoint stays at the origin and readOnly stays false, so the
				// error message is printed again below.
				rhPoint = GeometryOps.GHOptionsGetPoint(new Point3d(), out readOnly)[0];
			}
			catch
            {
				Log.Error(PromptMessages.etoErrors_NoSelectionGetGeometry);
				RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
			}

			if (rhPoint.IsValid)
			{
				// Value is set only when the point is valid and the picker reports readOnly true;
				// every other case ends at the error message.
				if (readOnly)
				{
					Value =
					new List<Point3d> { rhPoint };
					return;
				}
			}
			RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
		}

		// Coordinate property wiring
		private void UpdateCoordinate(string coordinate)
		{
			try
			{
				// Text that fails to parse leaves Value unchanged.
				List<Point3d> pt = GeometryOps.stringToPts(new List<string> { coordinate });

				Value = pt;
			}
			catch
			{
				// ignore parse errors while typing
			}
		}

		public void RefreshProperties()
		{
			SuspendUpdate = true;
			// Writes the backing field rather than Coordinate, so the refresh cannot loop back
			// into a Value change.
			tempCoordinate = UIStringOperations.GetCoordinateString(Binder.Value[0]);
			SuspendUpdate = false;
		}
	}
}
