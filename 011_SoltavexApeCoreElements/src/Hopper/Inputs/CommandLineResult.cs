/*
 * Possible results of reading an input value from the command line.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.Inputs
{
    public enum CommandLineResult
    {
        Default,
        NewValue,
        Cancelled,
        Failed
    }
}
