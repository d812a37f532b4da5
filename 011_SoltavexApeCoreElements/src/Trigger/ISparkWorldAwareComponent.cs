/*
 * Spark component that can also execute with a Rhino Transform passed in.
 */
using Rhino.Geometry;

namespace Soltavex.Ape.Core.Elements.Trigger
{
    public interface ISparkWorldAwareComponent : ISparkComponent
    {
        string ExecuteAware(Transform xform);
    }
}
