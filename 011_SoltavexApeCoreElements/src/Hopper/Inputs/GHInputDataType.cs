/*
 * Kinds of control that can back an input, with Invalid as the first value.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.Inputs
{
    public enum GHInputDataType
    {
        Invalid,
        Slider,
        BooleanToggle,
        Parameter,
        ValueList
    }
}
