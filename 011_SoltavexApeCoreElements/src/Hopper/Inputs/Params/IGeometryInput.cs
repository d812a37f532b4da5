/*
 * Contract for an input that keeps its value untransformed and can have a Rhino Transform applied
 * to it.
 */
using Rhino.Geometry;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    public interface IGeometryInput
    {
        object UntransformedValue { get; set; }
        void ApplyTransform(Transform transform);
    }
}
