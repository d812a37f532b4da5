/*
 * States of component loading: not loaded, loaded, or failed.
 */
namespace Soltavex.Ape.Core.Elements.Hopper
{
    public enum GHComponentLoadState
    {
        NotLoaded,
        Loaded,
        Failed
    }
}
