/*
 * Grows a copy of a box corner by corner until it also encloses the second box, then returns that
 * grown copy.
 */
using Rhino.Geometry;

namespace Soltavex.RhinoUtils
{
    public static class BoxExtension
    {
        public static Box Union(this Box origBox, Box boxToJoin)
        {
            for (int i = 0; i < boxToJoin.GetCorners().Length; i++)
                origBox.Union(boxToJoin.GetCorners()[i]);
            return origBox;
        }
    }
}
