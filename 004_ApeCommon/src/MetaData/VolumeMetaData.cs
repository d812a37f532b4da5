/*
 * Calculated double entry under the fixed key "Volume", whose value is the combined volume of an
 * element's block geometry. CalculateVolume is supplied to the base class as updateFn.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using ApeCommon.Elements;


namespace ApeCommon.MetaData
{
    [Serializable]
    [Obsolete]
    public class VolumeMetaData : ApeCalculatedOutputBase<double>
    {
        public override string Key => "Volume";

        protected VolumeMetaData() { }

        /// <summary>
        /// Reads nothing itself and hands the serialization data to the base class constructor.
        /// </summary>
        protected VolumeMetaData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Collects geometry from RhinoDoc.ActiveDoc, not from a document passed in. Volume stays 0
        /// and the result is false when VolumeMassProperties.Compute returns null for that
        /// geometry.
        /// </summary>
        private bool CalculateVolume(ElementBase element, out double volume)
        {
            volume = 0;

            element.GetGeometryForBlock(RhinoDoc.ActiveDoc, out List<GeometryBase> geos, out List<Rhino.DocObjects.ObjectAttributes> attributes);

            var results = VolumeMassProperties.Compute(geos);
            if (results == null)
            {
                return false;
            }
            else
            {
                volume = results.Volume;
                return true;
            }
        }

        protected override UpdateDelegate updateFn => CalculateVolume;

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
