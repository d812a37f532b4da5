using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Soltavex.Acapulco.Display;
using Soltavex.RhinoUtils;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace Soltavex.Acapulco
    {
    [System.Runtime.InteropServices.Guid("7FDA44F7-B6B6-4FDB-A201-74A383CF07E4")]
    public class MiterSurface : Rhino.Commands.Command
        {
        //defines the color of the vector outlining the intersection 
        readonly System.Drawing.Color VectorColor = Color.Red;
        /// <summary>
        /// These fields are instance state on the single command object, so the chosen options
        /// carry over between runs in the same session.
        /// </summary>
        private bool ExtendSurface = false;

        //naming conventions
        private const string layerName = "acMiterSurface";

        /// <summary>
        /// These seed the options each run; extrWidth has a floor of 1 and divisions a floor of 2
        /// in the loop options.
        /// </summary>
        private double extrWidth = 30;
        private double extensionLength = 10;
        private int divisions = 2;

        public MiterSurface()
            {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
            }

        ///<summary>The only instance of this command.</summary>
        public static MiterSurface Instance
            {
            get; private set;
            }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
            {
            // The layer name doubles as the command name.
            get { return layerName; }
            }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
            Serilog.Log.Information("Starting acMiterSurface Command");
            List<DisplayObject> displayObjects = new List<DisplayObject>();

            //add toggle to extend a surface in get object 
            var oToggle = new OptionToggle(ExtendSurface, "No", "Yes");
            // The extension length has a lower limit of 0.
            var oExtLength = new OptionDouble(extensionLength, true, 0);
            Serilog.Log.Information("Getting first surface");

            var go = new GetObject();
            go.SetCommandPrompt("Select first surface");
            go.AddOptionToggle("ExtendSurface", ref oToggle);
            go.AddOptionDouble("ExtensionLength", ref oExtLength);
            go.SubObjectSelect = true;
            // The custom filter drops block definition and block instance geometry before the
            // Surface type filter applies.
            go.SetCustomGeometryFilter(SelectOnlyFace);
            go.ReferenceObjectSelect = false;

            go.GeometryFilter = ObjectType.Surface;
            go.AcceptNothing(false);

            while (true)
                {
                GetResult res = go.Get();

                // Any non-success result such as Cancel leaves the command right away; nothing is
                // on screen yet to clean up.
                if (go.CommandResult() != Result.Success) return go.CommandResult();

                if (res == GetResult.Option)
                    {
                    // Choosing an option only records the values; the loop calls Get again until
                    // an object is picked.
                    ExtendSurface = oToggle.CurrentValue;
                    extensionLength = oExtLength.CurrentValue;
                    }

                else if (go.CommandResult() == Result.Success)
                    {
                    break;
                    }
                }

            var objRef1 = go.Object(0);
            // The picked face is read from the reference; the flag is passed to the extension so it
            // keeps the face orientation.
            var flippedNormals1 = objRef1.Face().OrientationIsReversed;
            Surface surface1 = objRef1.Surface();

            //cull log statement
            Serilog.Log.Information($"Succesfully got first surface. Reversed: {flippedNormals1}");

            //extend the surface
            if (oToggle.CurrentValue)
                {
                // The extended copy replaces surface1 for every later step, but the document
                // object is not changed.
                Surface extendedSurface = surface1.ExtendSurfaceAllDirections(extensionLength, flippedNormals1);
                DisplayObject disSurface = new SurfaceDisplay(extendedSurface, Color.Beige, 0.5) { Enabled = true };
                //add this to the separate list so that way it can be deleted separately when command is completed
                displayObjects.Add(disSurface);
                surface1 = extendedSurface;

                Serilog.Log.Information("Succesfully extended first surface");
                }

            //calculate vector and normal
            Point3d centerPt1 = new Point3d();
            Vector3d normal1 = new Vector3d();
            // The centroid normal is shown as a red preview arrow so the user can see each
            // surface's direction before the miter is built.
            surface1.GetNormalAtCentroidSurface(out centerPt1, out normal1);

            //display vector of normal
            DisplayObject disVector = new VectorDisplay(normal1, centerPt1, VectorColor, 2) { Enabled = true };
            displayObjects.Add(disVector);

            //redraw random stuff
            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            ///DO THE ABOVE FOR SURFACE 2

            //SELECT FACE
            Serilog.Log.Information("Getting second surface");

            go = new GetObject();
            go.SetCommandPrompt("Select second surface");
            // The same option objects are reused, so the values chosen at the first prompt carry
            // over to the second.
            go.AddOptionToggle("ExtendSurface", ref oToggle);
            go.AddOptionDouble("ExtensionLength", ref oExtLength);
            go.SetCustomGeometryFilter(SelectOnlyFace);
            go.ReferenceObjectSelect = false;

            go.GeometryFilter = ObjectType.Surface;
            go.SubObjectSelect = true;
            go.AcceptNothing(false);


            while (true)
                {
                GetResult res = go.Get();

                // Preview items already shown for surface 1 are disabled before leaving.
                if (go.CommandResult() != Result.Success)
                    {
                    //if command cancel remove objects btw
                    RemoveDisplayObjects(displayObjects);
                    return go.CommandResult();
                    }

                if (res == GetResult.Option)
                    {
                    ExtendSurface = oToggle.CurrentValue;
                    extensionLength = oExtLength.CurrentValue;
                    }

                else if (go.CommandResult() == Result.Success)
                    {
                    break;
                    }
                }

            var objRef2 = go.Object(0);
            var flippedNormals2 = objRef2.Face().OrientationIsReversed;
            Surface surface2 = objRef2.Surface();

            //cull log statement
            Serilog.Log.Information($"Succesfully got first surface. Reversed: {flippedNormals2}");

            //calculate vector and normal
            Point3d centerPt2 = new Point3d();
            Vector3d normal2 = new Vector3d();
            surface2.GetNormalAtCentroidSurface(out centerPt2, out normal2);

            //display vector of normal
            DisplayObject disVector2 = new VectorDisplay(normal2, centerPt2, VectorColor, 2) { Enabled = true };
            displayObjects.Add(disVector2);

            //extend the surface
            if (oToggle.CurrentValue)
                {
                // The same toggle and length apply to both surfaces, whichever prompt they were
                // set at.
                Surface extendedSurface2 = surface2.ExtendSurfaceAllDirections(extensionLength, flippedNormals2);
                DisplayObject disSurface2 = new SurfaceDisplay(extendedSurface2, Color.Beige, 0.5) { Enabled = true };
                //add this to the separate list so that way it can be deleted separately when command is completed
                displayObjects.Add(disSurface2);
                surface2 = extendedSurface2;

                Serilog.Log.Information("Succesfully extended second surface");
                }

            //redraw random stuff
            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            var goLoop = new Rhino.Input.Custom.GetOption();
            goLoop.SetCommandPrompt("Press Enter to create miter surface");

            //options for the miter surface
            var sliderExtWidth = new OptionDouble(extrWidth, true, 1);
            // The division count has a lower limit of 2 and the width a lower limit of 1.
            var sliderDivisions = new OptionInteger(divisions, true, 2);
            var flipToggle = new OptionToggle(false, "Off", "On");

            goLoop.AddOptionDouble("ExtrusionWidth", ref sliderExtWidth);
            goLoop.AddOptionInteger("NumberOfDivisions", ref sliderDivisions);
            goLoop.AddOptionToggle("FlipSurface", ref flipToggle);
            goLoop.AcceptNothing(true);

            var miterPreviews = new List<DisplayObject>();

            //the miter surface to add
            Surface miterSurface = null;

            bool flippedBool = false;

            while (true)
                {
                //delete the previous items if they exist
                if (miterPreviews.Count != 0)
                    {
                    // Only the last preview is disabled on each pass; older previews were already
                    // turned off on earlier passes, and all are disabled at the end.
                    miterPreviews[miterPreviews.Count - 1].Enabled = false;
                    }

                //get the miter surface between the two surfaces
                Surface tempMiter = Surfaces.GetMidAngleSurface(surface1, surface2, doc.ModelAbsoluteTolerance, extrWidth, divisions, 0);

                //if it isn't found do something
                if (tempMiter == null)
                    //if unable to find intersection then write error message and stop the command
                    {
                    RhinoApp.WriteLine("Unable to find intersection");
                    Serilog.Log.Information("Unable to find intersection");

                    RemoveDisplayObjects(displayObjects);
                    // Failing to build the miter ends the command with Failure and clears the
                    // surface previews; any miter previews from earlier passes stay enabled.
                    return Result.Failure;
                    }

                miterSurface = tempMiter;
                var disExtrSurface = new BrepDisplay(tempMiter.ToBrep(), 0.5, Color.LawnGreen) { Enabled = true };
                miterPreviews.Add(disExtrSurface);

                //redraw the view
                RhinoDoc.ActiveDoc.Views.Redraw();

                var getLoop = goLoop.Get();

                //if cancel option, delete added stuff
                if (goLoop.CommandResult() != Result.Success)
                    {
                    RemoveDisplayObjects(displayObjects);
                    RemoveDisplayObjects(miterPreviews);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                    return goLoop.CommandResult();
                    }

                // Enter, or anything that is not an option, accepts the current preview; cancel
                // has already returned above.
                if (getLoop != GetResult.Option)
                    {
                    break;
                    }
                //keep looping 
                else
                    {
                    //update the parameters 
                    divisions = sliderDivisions.CurrentValue;
                    extrWidth = sliderExtWidth.CurrentValue;

                    if (flipToggle.CurrentValue != flippedBool)
                        {
                        // The flip is applied only when the toggle changes, so surface1 is
                        // reversed in direction 0 at most once per change and the reversal is
                        // never stacked.
                        surface1 = surface1.Reverse(0, false);
                        flippedBool = flipToggle.CurrentValue;
                        }
                    }
                }

            if (goLoop.CommandResult() == Result.Success)
                {
                //create a layer to put the surface in (so we can conveniently hide them)
                var solidLayer = doc.Layers.FindName(layerName);

                // The layer is created on first use with a light green colour and reused after
                // that, so all miter surfaces end up on one layer.
                if (solidLayer == null)
                    {
                    var idx = doc.Layers.Add(layerName, Color.FromArgb(191, 255, 191));
                    solidLayer = doc.Layers[idx];
                    }

                var acSrf = new ObjectAttributes();
                acSrf.LayerIndex = solidLayer.Index;
                acSrf.WireDensity = 0;

                // The surface added is the last previewed one, built with the options in force
                // before Enter.
                doc.Objects.AddSurface(miterSurface, acSrf);

                Serilog.Log.Information("Added miter surface to document");
                }


            RemoveDisplayObjects(displayObjects);
            RemoveDisplayObjects(miterPreviews);
            RemoveDisplayObjects(displayObjects);

            return Result.Success;
            }

        private void RemoveDisplayObjects(List<DisplayObject> displayObjects)
            {
            foreach (DisplayObject dispObj in displayObjects)
                {
                dispObj.Enabled = false;
                }
            }

        private bool SelectOnlyFace(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
            {
            // Geometry inside block definitions and block instances is never selectable.
            if (rhObject.IsInstanceDefinitionGeometry)
                {
                return false;
                }

            if (geometry.ObjectType == ObjectType.InstanceReference)
                {
                return false;
                }

            if (geometry.ObjectType == ObjectType.Surface)
                {
                return true;
                }

            // Brep faces picked as sub-objects pass through this check.
            if (rhObject.Geometry is BrepFace)
                {
                return true;
                }

            return false;
            }
        }
    }
