/*
 * Shared base for display conduits in this namespace; adds nothing.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace Soltavex.Ape.Display
{
    public abstract class DisplayObject : DisplayConduit
    {
    }
}
