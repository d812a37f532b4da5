/*
 * Example command that walks through profile creation. It gathers a base curve and inner curves,
 * finds their common plane, builds a named Profile2D and adds it to the document. It then shows
 * three Profile3D.Create overloads, each overwriting the previous result. Finally it reads the
 * Profile2D objects from a Profile2DCreator's creation data. Every path returns Success.
 */
using System.Collections.Generic;
using System.Linq;

using ApeCommon.Elements;
using ApeCommon.Elements.Features;

using AdaptiveProfiles.UI;

using Profiles.Core.Profile;
using Profiles.Core.Helpers;

using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using Soltavex.Ape.RhinoUtils.Utilities;

namespace AdaptiveProfiles.Commands.Test
{
    /// <summary>
    /// ScriptRunner style lets a Rhino command run other commands through scripts while it
    /// executes.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class apeProfileExample : Command
    {
        /// <summary>
        /// Rhino constructs the command, and the constructor records that object as Instance.
        /// </summary>
        public apeProfileExample()
        {
            Instance = this;
        }

        ///<summary>The only instance of the apeProfileExample command.</summary>
        public static apeProfileExample Instance
        {
            get; private set;
        }

        public override string EnglishName => "apeProfileExample";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            List<Curve> inputCrvs = null;
            // gathering other parameters for creation
            var plnCutOrientation = Plane.Unset;
            var plnMitreCutPlane = Plane.Unset;
            var baseLine = Line.Unset;
            var extrusionVector = Vector3d.Unset;
            string sectionName = "MySection";

            // The curves come back through the out parameters; inputCrvs is passed as it stands.
            Profiles.Core.Helpers.Profile2DCreator.GetCurvesForProfiles(doc,
                inputCrvs, out Curve baseCurve, out List<Curve> innerCurves);

            Plane commonPlane = default(Plane);
            string errorMsg = null;
            // When no common plane is found, the message is printed but execution goes on with the
            // default plane.
            if (!Profiles.Core.Helpers.Profile2DCreator.CommonCurvePlane(doc.ModelAbsoluteTolerance, 
                inputCrvs, out commonPlane, out errorMsg))
            {
                RhinoApp.WriteLine(errorMsg);
            }

            Profile2D profile = Profile2DCreator.CreateProfile(doc, commonPlane, sectionName, baseCurve, innerCurves);

           profile.AddToDocument(doc, Transform.Identity, doc.CreateDefaultAttributes(),null);

            // Create a Profile3D from a base plane and cut planes
            var profile3D = Profile3D.Create(profile, Plane.WorldXY, plnCutOrientation, plnMitreCutPlane, doc.ModelUnitSystem);

            // Or create a Profile3D with line representing the full profile length
            profile3D = Profile3D.Create(profile, baseLine, doc.ModelUnitSystem, Plane.WorldXY);

            // Or create a Profile3D with whatever extrusion vector you desire
            profile3D = Profile3D.Create(profile, extrusionVector, doc.ModelUnitSystem, Plane.WorldXY);

            // Null creation data ends the command early, still reporting Success.
            var profileInstanceDatas = new Profile2DCreator(inputCrvs,doc).OutputProfileCreationData;
            if (profileInstanceDatas == null)
                return Result.Success;

            // getting the Profile2D objects
            IEnumerable<Profile2D> allProfiles = profileInstanceDatas.Select(x => x.Profile2D);
            if (allProfiles == null)
                return Result.Success;
            // converting to a list
            var ProfilesList = allProfiles.ToList();

            return Result.Success;
        }
    }


}
