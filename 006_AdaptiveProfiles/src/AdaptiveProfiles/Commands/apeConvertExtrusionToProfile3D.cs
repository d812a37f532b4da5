/*
 * Converts selected extrusions into Profile3D elements. For each extrusion the first profile curve
 * becomes the outer boundary and any further ones become inner curves. All of them are moved into
 * a frame where the outer curve's plane lies on world XY, and a 2D section is built from them. A
 * 3D profile is then built between the miter planes at both path ends and added to the document
 * with the transform that returns it to the extrusion's place. A DeleteInput toggle, remembered in
 * the command settings, decides whether the source extrusions are removed.
 */
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Profiles.Core.Helpers;
using Profile = Profiles.Core.Profile;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.UI;
using ApeCommon.Elements;

namespace AdaptiveProfiles.Commands
{
    [CommandStyle(Style.ScriptRunner)]
    public class apeConvertExtrusionToProfile3D : Command
    {
        public apeConvertExtrusionToProfile3D()
        {
            Instance = this;
        }

        public static apeConvertExtrusionToProfile3D Instance { get; private set; }

        public override string EnglishName
        {
            get { return "apeConvertExtrusionToProfile3D"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt(PromptMessages.profileTool_Commands_ConvertExtrusion);
            go.GeometryFilter = ObjectType.Extrusion; 
            go.EnablePreSelect(true, true);
            bool deleteInput;

            // The saved value, if any, seeds the toggle.
            Settings.TryGetBool("DeleteInput", out deleteInput);
            OptionToggle optionDeleteInput = new OptionToggle(deleteInput, "No", "Yes");
            go.AddOptionToggle("DeleteInput", ref optionDeleteInput);

            // Loop until the user stops toggling options; the extrusions selected here are the ones
            // converted.
            go.GetMultiple(1, 0);

            while (go.Result() == Rhino.Input.GetResult.Option)
            {
                // continue getting multiple extrusions
                go.GetMultiple(1, 0);
            }

            // Cancelling, or any other non-success result from the picker, ends the command with
            // that result.
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // Each extrusion from the selection above is converted in turn.
            for (int objIndex = 0; objIndex < go.ObjectCount; objIndex++)
            {
            RhinoObject rhObj = go.Object(objIndex).Object();
            // A missing object stops the loop with Failure; extrusions converted earlier stay in
            // the document.
            if (rhObj == null)
                return Result.Failure;

            Extrusion ext = rhObj.Geometry as Extrusion;
            if(ext != null)
            {
                // Profile index 0 is taken as the outer curve, evaluated at the start of the path
                // (normalized path parameter 0.0).
                var crv = ext.Profile3d(0, 0.0);
                var crvs = new List<Curve>();

                if(ext.ProfileCount > 1)
                {
                    for (int i = 1; i < ext.ProfileCount; i++)
                    {
                        var inner = ext.Profile3d(i, 0.0);
                        crvs.Add(inner);
                    }
                }

                // we need to set the outer curve plane to XY since code expects it like this
                var pl = SectionCurveSet.GetOuterCurvePlaneForSection(crv);
                // The transform maps world XY onto the section plane; its inverse flattens the
                // curves onto XY, and the forward transform later puts the finished element back.
                var xform = Transform.PlaneToPlane(Plane.WorldXY, pl);
                var xformback = xform.GetInverse();

                crv.Transform(xformback);
                foreach (var innerCrv in crvs)
                    innerCrv.Transform(xformback);

                Profile.Profile2D prof2D = Profiles.Core.Profile.Profile2D.Create(crv.DuplicateCurve(), crvs, Plane.WorldXY, LevelOfDetail.Blank);
                // The end planes are moved by the same inverse so they stay placed relative to the
                // flattened section.
                Plane start = new Plane(ext.PathStart, ext.MiterPlaneNormalAtStart);
                Plane end = new Plane(ext.PathEnd, ext.MiterPlaneNormalAtEnd);

                start.Transform(xformback);
                end.Transform(xformback);
                Profile.Profile3D prof3D = Profiles.Core.Profile.Profile3D.Create(prof2D, Plane.WorldXY, start, end, doc.ModelUnitSystem);
                
                prof3D.AddToDocument(doc, xform, doc.CreateDefaultAttributes(), null);
                if (optionDeleteInput.CurrentValue)
                    doc.Objects.Delete(rhObj, true);
                // Saved inside the loop, so it is written only when at least one picked object is
                // an extrusion.
                Settings.SetBool("DeleteInput", optionDeleteInput.CurrentValue);
            }

            
            }

            return Result.Success;
        }
    }
}
