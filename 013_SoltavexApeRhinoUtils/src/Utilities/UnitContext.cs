/*
 * Switches a document's model units for the lifetime of a using block, without scaling existing
 * geometry. The constructor saves the original units and tolerance before entering; Dispose
 * restores both.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public class UnitContext : IDisposable
    {
        private readonly RhinoDoc doc;
        private readonly UnitSystem rhinoUnitSystem;
        private readonly UnitSystem contextUnitSystem;
        /// <summary>
        /// Original tolerance, restored on exit and used as the base when scaling on entry.
        /// </summary>
        private readonly double unscaledTolerance;

        public UnitContext(RhinoDoc doc, UnitSystem contextUnitSystem)
        {
            this.doc = doc;
            rhinoUnitSystem = doc.ModelUnitSystem;
            this.contextUnitSystem = contextUnitSystem;
            unscaledTolerance = doc.ModelAbsoluteTolerance;
            EnterContext();
        }


        private void EnterContext()
        {
            if (contextUnitSystem == UnitSystem.None) return;

            if (rhinoUnitSystem != contextUnitSystem)
            {
                doc.AdjustModelUnitSystem(contextUnitSystem, false);
                var scale = RhinoMath.UnitScale(rhinoUnitSystem, contextUnitSystem);
                // Only shrinks the number: millimeters to meters gives 0.001, so tolerance 0.01
                // becomes 0.00001; above 1 it stays.
                if (scale < 1)
                    doc.ModelAbsoluteTolerance = unscaledTolerance * scale;
            }
        }

        private void ExitContext()
        {
            if (contextUnitSystem == UnitSystem.None) return;

            if (rhinoUnitSystem != contextUnitSystem)
            {
                doc.AdjustModelUnitSystem(rhinoUnitSystem, false);
                doc.ModelAbsoluteTolerance = unscaledTolerance;
            }
        }

        public void Dispose()
        {
            ExitContext();
        }

        public void ScaleInContext(IEnumerable<GeometryBase> geometry, Point3d origin)
        {
            // Runs from context back to document units, e.g. meters to millimeters multiplies by
            // 1000.
            var scale = Transform.Scale(origin, RhinoMath.UnitScale(contextUnitSystem, rhinoUnitSystem));
            foreach (var geo in geometry)
                geo.Transform(scale);
        }
    }
}
