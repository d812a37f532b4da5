/*
 * Contract for a triggerable component that executes, checks whether it is valid, and gives its
 * control and group names.
 */
namespace Soltavex.Ape.Core.Elements.Trigger
{
    public interface ISparkComponent
    {
        string Execute();
        string GetControlName();
        string GetGroupName();
        bool IsValid();
    }
}
