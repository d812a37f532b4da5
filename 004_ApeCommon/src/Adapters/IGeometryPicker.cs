/*
 * Members shared by picker binders that move their values between an origin frame and a placed
 * frame.
 */
using Rhino.Geometry;

namespace ApeCommon.Adapters
{
	public interface IGeometryPicker
    {
        bool TransformedToPlane { get; set; }
        Transform LocalTransform { get; set; }
        Plane BasePlane { get; set; }
        bool IsGlobalParameter { get; set; }
        void TransformToOrigin();
        void TransformToPlane();
    }
}
