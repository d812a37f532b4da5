/*
 * Builds the expanded editor for a polyline brick on top of the base panel's TableLayout. The
 * first row has two list boxes bound to the brick's vertex coordinates and segment lengths, each
 * with a Delete context menu that acts on the bound selection. The second row shows length and
 * area in disabled text boxes. The third row holds the command buttons. The highlight toggle binds
 * to the shared view-model singleton rather than to the brick, so its state is common to every
 * layout built here.
 */
using Eto.Forms;
using Soltavex.Ape;
using System;
using System.Collections.Generic;
using static Soltavex.Ape.UI.PromptMessages;
using static Soltavex.Ape.UI.UIGeneralAssemblyMethods;

namespace Soltavex.Ape.UI
{
   /// <summary>
   /// Wrapper for wiring up brick expanded layout so that the object is visible in the modal (also meteorites and proteines)
   /// </summary>

   [Obsolete]
   public class BrickExpandedLayoutRhinoObj : BrickExpandedLayout
   {
      public BrickExpandedLayoutRhinoObj(EtoPolylineBrick brick) : base(brick)
      {
         // Reuses the table set as Content by the base constructor. A fresh table is the fallback
         // when Content is not a TableLayout.
         var parent = Content as TableLayout ?? new TableLayout();
         // GetInstance returns the same instance until SetNull is called, so every layout reads
         // and writes one highlight flag.
         RhiObjVMSingleton vm = RhiObjVMSingleton.GetInstance();

         var pointCoordinateLabel = GetLabelExpanded(etoPropPointCoordinates);
         var viewPointCoordinate = new ListBox();
         viewPointCoordinate.Bind<IEnumerable<object>>(nameof(viewPointCoordinate.DataStore), brick, nameof(brick.PointCoordinates));
         // The list's selection is bound to SelectedVertexIndex, which is how DeleteSelectedVertex
         // knows which vertex the user picked.
         viewPointCoordinate.Bind<int>(nameof(viewPointCoordinate.SelectedIndex), brick, nameof(brick.SelectedVertexIndex));
         var pointDeleteButton = new ButtonMenuItem() { Text = "Delete" };
         // The menu item is enabled only while the brick reports that the selected vertex can be
         // deleted.
         pointDeleteButton.Bind<bool>(nameof(pointDeleteButton.Enabled), brick, nameof(brick.CanDeleteSelectedVertex));
         pointDeleteButton.Click += (o, e) =>
         {
            brick.DeleteSelectedVertex();
         };
         // The target-typed new builds a ContextMenu from the one-item array, so right-clicking
         // the list offers only Delete.
         viewPointCoordinate.ContextMenu = new(new MenuItem[] { pointDeleteButton });

         var segmentLabel = GetLabelExpanded("Segments");
         var viewSegment = new ListBox();
         viewSegment.Bind<IEnumerable<object>>(nameof(viewSegment.DataStore), brick, nameof(brick.SegmentLengths));
         // As with vertices, the bound SelectedSegmentIndex gives DeleteSelectedSegment its
         // target.
         viewSegment.Bind<int>(nameof(viewSegment.SelectedIndex), brick, nameof(brick.SelectedSegmentIndex));
         var segmentDeleteButton = new ButtonMenuItem() { Text = "Delete" };
         segmentDeleteButton.Bind<bool>(nameof(segmentDeleteButton.Enabled), brick, nameof(brick.CanDeleteSelectedSegment));
         segmentDeleteButton.Click += (o, e) =>
         {
            brick.DeleteSelectedSegment();
         };

         viewSegment.ContextMenu = new(new MenuItem[] { segmentDeleteButton });

         var lengthLabel = GetLabelExpanded(nameof(brick.Length));
         // GetTextBox receives the value of Length at construction, not a binding to the property.
         var viewLength = GetTextBox(brick.Length);
         viewLength.Enabled = false;

         var areaLabel = GetLabelExpanded(nameof(brick.Area));
         var viewArea = GetTextBox(brick.Area);
         viewArea.Enabled = false;

         var highlightSubbricks = new ToggleButton() { Text = "Highlight Subobjects" };
         highlightSubbricks.Bind<bool>(nameof(highlightSubbricks.Checked), vm, nameof(vm.IsPolylineHighlightEnabled));
         // The toggle has both a Checked binding to the singleton and a brick command, so clicking
         // it runs the command and also updates the shared flag.
         highlightSubbricks.Command = brick.ToggleHighlightDisplayCommand;

         var makeClosedButton = GetButton("Make closed");
         makeClosedButton.Command = brick.MakeClosedCommand;
         // Make closed is clickable only while the brick's CanMakeClosed is true.
         makeClosedButton.Bind<bool>(nameof(makeClosedButton.Enabled), brick, nameof(brick.CanMakeClosed));

         var subPointsButton = GetButton("Extract mid points");
         subPointsButton.Command = brick.ExtractSegmentMidpointsCommand;

         var subVertsButton = GetButton("Extract vertices");
         subVertsButton.Command = brick.ExtractVerticesCommand;


         // Row with vertices and segments
         var verticeSegmentrow = GetResponsiveRow(
          pointCoordinateLabel,
          viewPointCoordinate,
          segmentLabel,
          viewSegment);
         // A fixed height of 100 keeps the two list boxes from collapsing or stretching with the
         // rest of the table.
         verticeSegmentrow.Height = 100;

         var etoPostRow = GetResponsiveRow(
         lengthLabel,
         viewLength,
         areaLabel,
         viewArea);

         var commndRow = GetResponsiveRow(
            highlightSubbricks,
            makeClosedButton,
            subPointsButton,
            subVertsButton);

         // Rows are added top to bottom in this order: lists, then measurements, then commands.
         parent.Rows.Add(verticeSegmentrow);
         parent.Rows.Add(etoPostRow);
         parent.Rows.Add(commndRow);

         Content = parent;
         Width = 200;
      }
   }
}
