/*
 * Shows a Cutter feature as a custom brep object built from a duplicate of the cutter's brep, and
 * keeps the Cutter reference; a null CutterBrep passes null to the base.
 */
using System;

using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;

namespace Soltavex.Ape.EditMode
{
    [System.Runtime.InteropServices.Guid("3AAA7602-DB74-47F9-8182-F6E8A49BF9C0")]
    public class CutterBrepCustomObject : CustomBrepObject
    {
        public ApeCommon.Elements.Features.Cutter Cutter { get; private set; }

        public CutterBrepCustomObject()
            : base()
        {
        }
        public CutterBrepCustomObject(ApeCommon.Elements.Features.Cutter cutter)
            : base(cutter.CutterBrep?.DuplicateBrep())
        {
            Cutter = cutter;
        }
    }
}
