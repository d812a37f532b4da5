/*
 * Extends the serializable geometry record so it can carry an element-and-transform object.
 */
using Rhino.Geometry;
using System;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    [Serializable]
    public class ApeGeometryElementObject : ApeGeometryObject
    {
        public ApeGHElementObject ElementObject { get; set; }
    }
}
