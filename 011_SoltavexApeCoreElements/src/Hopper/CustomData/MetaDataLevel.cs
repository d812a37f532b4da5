/*
 * Levels at which metadata applies: definition, instance, or both.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    public enum MetaDataLevel
    {
        Definition,
        Instance,
        Both
    }
}
