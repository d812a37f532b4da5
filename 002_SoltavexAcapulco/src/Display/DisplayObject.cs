/*
 * Common abstract base for the plug-in's viewport conduits; it adds nothing to DisplayConduit
 * itself.
 */
using Rhino.Display;


namespace Soltavex.Acapulco.Display
{
    public abstract class DisplayObject : DisplayConduit
    {
        protected DisplayObject() { }
    }
}
