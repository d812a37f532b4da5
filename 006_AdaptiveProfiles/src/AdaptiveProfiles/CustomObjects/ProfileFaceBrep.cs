/*
 * Custom Rhino Brep object type, built either around a given Brep or empty.
 */
using Rhino.DocObjects.Custom;

namespace AdaptiveProfiles.CustomObjects
{
    public class ProfileFaceBrep : CustomBrepObject
    {
        public ProfileFaceBrep(Rhino.Geometry.Brep brep) : base(brep)
        {
        }

        public ProfileFaceBrep()
        {
        }
    }
}
