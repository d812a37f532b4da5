/*
 * Value types an input may carry, from numbers, booleans and colours through Rhino geometry to
 * value lists, with Undefined for anything else.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.Inputs
{
    public enum GHInputDataTypeHint
    {
        Double,
        Integer,
        Boolean,
        Color,
        Arc,
        Box,
        Brep,
        Circle,
        Curve,
        Geometry,
        Line,
        Mesh,
        Plane,
        Point,
        Rectangle,
        String,
        Surface,
        Transform,
        Vector,
        ValueList,
        Undefined
    }
}
