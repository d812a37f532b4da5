/*
 * Number kinds a slider may hold, with Unset for none of them.
 */
namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public enum SliderDataType
    {
        Double,
        Integer,
        Even,
        Odd,
        Unset
    }
}
