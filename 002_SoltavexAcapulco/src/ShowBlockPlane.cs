/*
 * Command that previews a local XY plane for each selected block instance, shown as a white
 * rectangle with dark red X and green Y axis lines and labels, then optionally adds it to the
 * document. RunCommand builds display objects and BlockPlane records, enables the previews, and
 * hands over to AddPlaneAsObject, whose option prompt picks a bake style. Previews are disabled
 * afterwards. The chosen style is kept in bakeStylePrevious and becomes the default the next time
 * the command runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Soltavex.Acapulco.Display;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Soltavex.Acapulco
{
   [System.Runtime.InteropServices.Guid("245F6606-5357-4C00-B77C-1CAE1FCEBB62")]
   public class ShowBlockPlane : Command
   {
      #region Constants and Config

      /// <summary>
      /// Baked objects go on this layer, which is created in black on first use.
      /// </summary>
      private const string LAYERNAME = "acBlockPlanes";
      /// <summary>
      /// None adds nothing; Grouped adds the surface, both axis lines and both dots as one group;
      /// SingleSurface adds only the surface.
      /// </summary>
      public enum AddToDocumentStyle
      {
         None,
         Grouped,
         SingleSurface
      }
      /// <summary>
      /// Holds the last chosen AddToDocumentStyle as an int; it starts at 0, i.e. None.
      /// </summary>
      private int bakeStylePrevious = 0;
      private List<DisplayObject> DisplayObjects
      {
         get;
         set;
      }

      private List<BlockPlane> BlockPlanes
      {
         get;
         set;
      }

      /// <summary>
      /// Plane size comes from the block's bounding-box diagonal: the X side is diagonal ×
      /// planeScale, and the Y side is that times aspectRatio.
      /// </summary>
      private double aspectRatio = 1.5;
      private double planeScale = 0.25;

      #endregion

      public ShowBlockPlane()
      {
         _instance = this;
      }
      private static ShowBlockPlane _instance;

      public static ShowBlockPlane Instance
      {
         get { return _instance; }
      }

      public override string EnglishName
      {
         get { return "acShowBlockPlane"; }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         Serilog.Log.Information("Started " + EnglishName + " command...");
         DisplayObjects = new List<DisplayObject>();
         BlockPlanes = new List<BlockPlane>();


         GetObject get = new GetObject();
         get.SetCommandPrompt("Select blocks to show plane");
         get.GeometryFilter = ObjectType.InstanceReference;
         get.SubObjectSelect = false;
         get.AcceptNothing(true);
         ObjRef[] blockRefArray = null;



         // Asks for at least one block with no upper limit; with AcceptNothing, pressing Enter
         // gives Nothing, leaves blockRefArray null and ends the command successfully.
         GetResult selectionResult = get.GetMultiple(1, 0);
         if (get.CommandResult() != Rhino.Commands.Result.Success)
            return get.CommandResult();
         //Check to see if the selection was an object.
         if (selectionResult == GetResult.Object)
         {
            blockRefArray = get.Objects();
         }


         if (blockRefArray == null)
         {
            Serilog.Log.Information("Nothing selected");
            return Result.Success;
         }

         Serilog.Log.Information("Computing planes...");

         foreach (ObjRef oref in blockRefArray)
         {
            if (oref != null)
            {
               InstanceObject instanceObj = oref.Object() as InstanceObject;
               InstanceDefinition instanceDefinition = instanceObj.InstanceDefinition;


               if (instanceObj != null)
               {

                  // E.g. a bounding-box diagonal of 10 gives a plane of 2.5 × 3.75.
                  BoundingBox bBox = instanceObj.Geometry.GetBoundingBox(false);

                  double diagonalLength = bBox.Diagonal.Length;
                  double planeLengthX = diagonalLength * planeScale;
                  double planeLengthY = diagonalLength * planeScale * aspectRatio;


                  // The world XY plane is moved by the instance transform, so it sits at the
                  // block's insertion point with the block's rotation.
                  Plane basePlane = new Plane(Plane.WorldXY);
                  basePlane.Transform(instanceObj.InstanceXform);
                  Interval xInterval = new Interval(0, planeLengthX);
                  Interval yInterval = new Interval(0, planeLengthY);

                  Surface surfRect = new PlaneSurface(basePlane, xInterval, yInterval);

                  SurfaceDisplay srfDisp = new SurfaceDisplay(surfRect, Color.White, 0.5);
                  DisplayObjects.Add(srfDisp);

                  // Axis lines run 30% of the X side beyond the rectangle: with sides 2.5 and
                  // 3.75, X is 3.25 long and Y is 3.75 + 0.75 = 4.5.
                  Line x = new Line(basePlane.Origin, basePlane.XAxis, planeLengthX + 0.3 * planeLengthX);
                  Line y = new Line(basePlane.Origin, basePlane.YAxis, planeLengthY + 0.3 * planeLengthX);

                  LineDisplay lineX = new LineDisplay(x, Color.DarkRed, 2);
                  LineDisplay lineY = new LineDisplay(y, Color.ForestGreen, 2);

                  DisplayObjects.Add(lineX);
                  DisplayObjects.Add(lineY);

                  // Line.Direction has the line's length, so the X dot sits 0.15 × 3.25 ≈ 0.49
                  // past the X tip and the Y dot 0.15 × 4.5 / 1.5 = 0.45 past the Y tip.
                  TextDot TextX = new TextDot("X", x.To + x.Direction * 0.15);
                  TextDot TextY = new TextDot("Y", y.To + y.Direction * 0.15 / aspectRatio);
                  var TextX_DisplayObject = new TextDotDisplay(TextX, Color.DarkRed);
                  var TextY_DisplayObject = new TextDotDisplay(TextY, Color.ForestGreen);
                  DisplayObjects.Add(TextX_DisplayObject);
                  DisplayObjects.Add(TextY_DisplayObject);

                  BlockPlane planeDefinition = new BlockPlane(instanceDefinition.Name, x, y, surfRect, TextX, TextY);
                  BlockPlanes.Add(planeDefinition);

               }
            }

         }

         // Previews are switched on before the option prompt so the planes are visible while the
         // style is chosen, and switched off once the prompt returns, whatever was chosen.
         for (int i = 0; i < DisplayObjects.Count; i++)
         {
            DisplayObjects[i].Enabled = true;
         }

         doc.Views.Redraw();

         AddPlaneAsObject(doc);

         if (DisplayObjects != null)
            for (int i = 0; i < DisplayObjects.Count; i++)
            {
               DisplayObjects[i].Enabled = false;
            }

         Serilog.Log.Information("Command finished successfully.");
         return Result.Success;
      }

      /// <summary>
      /// Builds the option prompt with an AddToDocument enum list defaulting to the previous style;
      /// when bakeStylePrevious is -1, the default comes from the command's saved settings instead.
      /// </summary>
      private GetOption PrepareConfiguration(out int optionIndexAddToDocument)
      {
         GetOption go = new GetOption();
         go.SetCommandPrompt("Options");
         go.AcceptNothing(true);

         AddToDocumentStyle currentStyle = AddToDocumentStyle.None;
         if (bakeStylePrevious == -1)
         {
            currentStyle = Settings.GetEnumValue(AddToDocumentStyle.None);
         }
         else if (bakeStylePrevious != -1)
         {
            currentStyle = (AddToDocumentStyle)bakeStylePrevious;
         }

         optionIndexAddToDocument = go.AddOptionEnumList("AddToDocument", currentStyle);
         return go;
      }

      /// <summary>
      /// Loops on the option prompt: picking AddToDocument changes the style, Enter bakes every
      /// BlockPlane with it and remembers it, cancel returns the prompt's result without baking,
      /// and any other input leaves the loop with Success.
      /// </summary>
      private Result AddPlaneAsObject(RhinoDoc doc)
      {
         GetOption go;
         int optionIndexAddToDocument;
         go = PrepareConfiguration(out optionIndexAddToDocument);
         // bakeStylePrevious is turned back into the enum by its number, e.g. 2 → "2" →
         // SingleSurface.
         AddToDocumentStyle style = (AddToDocumentStyle)Enum.Parse(typeof(AddToDocumentStyle), bakeStylePrevious.ToString());
         while (true)
         {
            GetResult res = go.Get();

            if (go.CommandResult() != Result.Success)
               return go.CommandResult();

            if (res == GetResult.Nothing)

            {
               // With style None no layer is created and nothing is added, but None is still
               // stored as the new default.
               if (style != AddToDocumentStyle.None)
               {
                  // create the layer if it doesn't already exist
                  Layer layer = doc.Layers.FindName(LAYERNAME);
                  if (null == layer)
                  {
                     int layerIndex = doc.Layers.Add(LAYERNAME, System.Drawing.Color.Black);
                     layer = doc.Layers[layerIndex];
                  }

                  // A hidden existing layer is forced visible so the baked planes show up.
                  if (false == layer.IsVisible)
                     doc.Layers.ForceLayerVisible(layer.Id);

                  ObjectAttributes attributes = new ObjectAttributes();
                  attributes.LayerIndex = layer.Index;
                  attributes.ColorSource = ObjectColorSource.ColorFromLayer;
                  // The surface takes the layer colour; WireDensity 0 draws it without interior
                  // isocurves.
                  attributes.WireDensity = 0;

                  foreach (BlockPlane blockPlane in BlockPlanes)
                  {
                     blockPlane.AddToDocument(style, attributes, doc);
                  }
               }
               bakeStylePrevious = (int)style;
               return Result.Success;
            }
            else
               if (res != GetResult.Option)
               break;
            else
            if (go.OptionIndex() == optionIndexAddToDocument)
            {
               style = go.GetSelectedEnumValue<AddToDocumentStyle>();
            }

         }
         return Result.Success;
      }

      /// <summary>
      /// Stores the geometry computed for one block instance so it can be added to the document
      /// after the preview prompt.
      /// </summary>
      internal class BlockPlane
      {
         public string BlockName { get; private set; }
         public Line XLine { get; private set; }
         public Line YLine { get; private set; }
         public Surface PlaneSurface { get; private set; }
         public TextDot XTD { get; private set; }
         public TextDot YTD { get; private set; }

         public BlockPlane(string blockName, Line xLine, Line yLine, Surface surface, TextDot xTD, TextDot yTD)
         {
            this.BlockName = blockName;
            this.XLine = xLine;
            this.YLine = yLine;
            this.PlaneSurface = surface;
            this.XTD = xTD;
            this.YTD = yTD;
         }

         /// <summary>
         /// Axis lines and dots get copies of the attributes with their own object colour, leaving
         /// the shared attributes unchanged for the surface.
         /// </summary>
         public void AddToDocument(AddToDocumentStyle style, ObjectAttributes attributes, RhinoDoc doc)
         {
            ObjectAttributes xaxisAttributes = attributes.Duplicate();
            xaxisAttributes.ObjectColor = Color.DarkRed;
            xaxisAttributes.ColorSource = ObjectColorSource.ColorFromObject;
            ObjectAttributes yaxisAttributes = attributes.Duplicate();
            yaxisAttributes.ObjectColor = Color.ForestGreen;
            yaxisAttributes.ColorSource = ObjectColorSource.ColorFromObject;

            if (style == AddToDocumentStyle.Grouped)
            {
               List<Guid> guids = new List<Guid>();
               guids.Add(doc.Objects.Add(this.PlaneSurface, attributes));
               guids.Add(doc.Objects.Add(this.XLine.ToNurbsCurve(), xaxisAttributes));
               guids.Add(doc.Objects.Add(this.YLine.ToNurbsCurve(), yaxisAttributes));

               guids.Add(doc.Objects.Add(this.YTD, yaxisAttributes));
               guids.Add(doc.Objects.Add(this.XTD, xaxisAttributes));

               // The group is named after the block definition, e.g. block Door gives
               // acBlockPlane-Door.
               doc.Groups.Add("acBlockPlane-" + this.BlockName, guids);
            }
            else if (style == AddToDocumentStyle.SingleSurface)
            {
               doc.Objects.Add(this.PlaneSurface, attributes);
            }


         }

      }



   }




}
