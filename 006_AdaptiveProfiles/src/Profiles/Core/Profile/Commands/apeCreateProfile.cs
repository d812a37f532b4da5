/*
 * Two developer-licensed Rhino commands that turn curves and blocks into profiles. The first,
 * registered under the English name apeExtrudeProfile, collects selected curves and block
 * instances, converts them into Profile3DCreationData and hands the whole list, with the command's
 * settings, to Profile3DExtruder. Blocks whose definition holds a Profile2D are used directly with
 * their transform, other blocks go through Profile2DCreator, and loose curves that are closed,
 * free of self-intersections and planar are gathered into one creator. apeCreateProfileSection
 * lets the user pick planar curves and opens the section dialog semi-modally with them.
 */
using Profiles.Core.Helpers;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Profiles.Core.Profile.Commands
{
    public class apeCreateProfile : Command
    {
        #region Variables

        #endregion

        // Singleton-Instance

        public apeCreateProfile()
        {
            Instance = this;
        }
        public static apeCreateProfile Instance { get; private set; }

        /// <summary>
        /// The name of this command
        /// </summary>
        public override string EnglishName
        {
            get { return "apeExtrudeProfile"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Both commands stop here with failure unless the developer license check passes.
            if (!ApeCommon.Instances.SoltavexApePlugin.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }
            //Get selected objects 
            var selectedObjects = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObjects(doc, "Select Curves and/or Profile2D blocks", ObjectType.Curve | ObjectType.InstanceReference, true, true);
            // A null selection ends the command with failure.
            List<RhinoObject> inputObjects = selectedObjects?.Select(x => x.Object()).ToList();
            if (inputObjects == null)
            {
                return Result.Failure;
            }
            List<Profile3DCreationData> Data3D = new List<Profile3DCreationData>();
            List<Curve> curves = new List<Curve>();
            foreach (var input in inputObjects)
            {
                //block
                if (input is InstanceObject block)
                {
                    // Looks up the block's definition by index; a Profile2D element is reused with
                    // the block's placement transform, and anything else is handed to
                    // Profile2DCreator as a block.
                    var apeDefinition = ApeCommon.Data.Tables.ApeDefinitionTable.GetFromIDefIndex(block.InstanceDefinition.Index);
                    if (apeDefinition != null && apeDefinition.ElementBase is Profile2D)
                        Data3D.Add(new Profile3DCreationData(apeDefinition.ElementBase as Profile2D, block.InstanceXform));
                    else
                    {
                        Profile2DCreator profile2DCreator = new Profile2DCreator(block);
                        Data3D.AddRange(profile2DCreator.OutputProfileCreationData);
                    }
                }
                //Curve
                else if (input is CurveObject curveObject)
                {
                    var curveGeom = curveObject.CurveGeometry;
                    // Curves that fail the test are skipped without a message.
                    if (IsValidCurveForProfileSection(curveGeom, doc.ModelAbsoluteTolerance))
                        curves.Add(curveGeom);
                }
            }

            // add profile creation from curve input(s)
            if (curves.Count > 0)
            {
                // All accepted curves go to a single Profile2DCreator rather than one per curve.
                Profile2DCreator profile2DCreator = new Profile2DCreator(curves, doc);
                Data3D.AddRange(profile2DCreator.OutputProfileCreationData);
            }


            // Runs even if no creation data was gathered.
            Profile3DExtruder profile3DExtruder = new Profile3DExtruder(doc, Data3D, this.Settings);
            profile3DExtruder.Extrude();
            return Result.Success;
        }

        /// <summary>
        /// Checks in order that the curve is closed, has no self-intersections within tolerance,
        /// and lies in a plane; an open line fails the first check, a figure-eight the second, and
        /// a closed curve bent out of a plane the third. The plane found is discarded.
        /// </summary>
        public bool IsValidCurveForProfileSection(Curve curve, double tolerance)
        {
            if (!curve.IsClosed) return false;
            if (Intersection.CurveSelf(curve, tolerance) is CurveIntersections x && x.Count > 0) return false;
            if (!curve.TryGetPlane(out Plane plane, tolerance)) return false;
            return true;
        }
    }


    public class apeCreateProfileSection : Command
    {
        #region Variables

        #endregion

        // Singleton-Instance
        public apeCreateProfileSection()
        {
            Instance = this;
        }
        public static apeCreateProfileSection Instance { get; private set; }



        /// <summary>
        /// The name of this command
        /// </summary>
        public override string EnglishName
        {
            get { return "apeCreateProfileSection"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!ApeCommon.Instances.SoltavexApePlugin.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }
            //Get input curves to make block
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select curves to create section");
            go.SetCustomGeometryFilter((RhinoObject x, GeometryBase y, ComponentIndex z) =>
            {
                // Only planar curves can be picked, tested with the model's absolute tolerance.
                return (y is Curve c && c.IsPlanar(doc.ModelAbsoluteTolerance));
            });

            // Requires at least one object, with no upper limit, since zero means unlimited.
            go.GetMultiple(1, 0);

            if (go.CommandResult() != Result.Success)
            {
                // Cancelled or failed picking returns that result without opening the dialog.
                return go.CommandResult();
            }
            List<RhinoObject> selectedObjects = go.Objects()?.Select(x => x.Object()).ToList();
            AdaptiveProfiles.UI.ApeCreateProfileSectionDialog apeCreateProfileDialog = new AdaptiveProfiles.UI.ApeCreateProfileSectionDialog(doc, selectedObjects);
            apeCreateProfileDialog.ShowSemiModal(doc, Rhino.UI.RhinoEtoApp.MainWindow);
            // Success is returned regardless of what the user does in the dialog.
            return Result.Success;
        }
    }
}
