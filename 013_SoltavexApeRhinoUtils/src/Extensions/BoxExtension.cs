using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    /// <summary>
    /// Box.Union is an instance method on a struct, and origBox is a copy here. The caller's box is
    /// unchanged, and the grown copy is returned.
    /// </summary>
    public static class BoxExtension
    {
        /// <summary>
        /// Returns a box union by expanding to include another box.
        /// </summary>
        /// <param name="origBox"> This parameter reperesnts the box that the other box will expand to fit.</param>
        /// <param name="boxToJoin"> This is the box we want to get the union between.</param>
        public static Box Union(this Box origBox, Box boxToJoin)
        {
            for(int i = 0; i<boxToJoin.GetCorners().Length; i++)
            {
                origBox.Union(boxToJoin.GetCorners()[i]);
            }
            return origBox;
        }
    }
}
