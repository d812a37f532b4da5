/*
 * Builds one metadata entry from a text key and a value of any type. The value is converted to the
 * type held in `dataType`, which this class does not declare itself. Each supported type is
 * wrapped in its own calculated-metadata class. The entry goes into an `ApeMetaDataObject` at
 * level `Both` and is written to the single output. A failed conversion raises an error and leaves
 * the output empty.
 */
using System;
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Drawing;
using ApeCommon.MetaData;
using Soltavex.Ape.Core.Elements.MetaData.Implementation;
using Soltavex.Ape.Grasshopper.Properties;
using Grasshopper;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeCalculatedMetaDataComponent : ApeMetaDataComponentBase
    {
        /// <summary>
        /// Grasshopper uses this fixed GUID to identify the component type in saved definitions, so
        /// changing it detaches existing instances from this class.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2D9AC617-E4C4-4D13-9DF6-641127213325");

        protected override Bitmap Icon => Resources.release_MetaData;

        public ApeCalculatedMetaDataComponent() : base("Ape Calculated MetaData", "Ape CMD", "Adaptive Parts Environment Calculated MetaData (Ape Calculated MetaData) \nDefines a key value pair for the Adaptive Parts definition that gets re-calculated on changes.", "Adaptive Parts", "Meta Data")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Key", "K", "Key of the MetaData", GH_ParamAccess.item);
            pManager.AddGenericParameter("Value", "V", "Value to assign to MetaData", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ApeMetaDataObjectParam(Category, SubCategory), "MetaData", "M", "The generated MetaData", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Both inputs are item-access and have no defaults, so a missing key or value ends the
            // solve here with no output set.
            string key = "";
            object value = null;
            if (!DA.GetData(0, ref key))
                return;
            if (!DA.GetData(1, ref value))
                return;
            IApeMetaData? metaData = null;
            bool parsed = false;
            // GH_Conversion.Both lets GH_Convert use secondary conversions as well as direct
            // casts. For example, a text value "3" can become integer 3 when `dataType` is
            // Integer.
            switch (dataType)
            {
                case MetaDataType.Boolean:
                    bool boolValue;
                    parsed = GH_Convert.ToBoolean(value, out boolValue, GH_Conversion.Both);
                    // The metadata is built even when conversion fails, using the out parameter's
                    // default. The `parsed` check below discards it in that case.
                    metaData = new ApeGHCalculatedBoolMetaData(key, boolValue);
                    break;
                case MetaDataType.DateTime:
                    DateTime dateTimeValue;
                    parsed = GH_Convert.ToDate(value, out dateTimeValue, GH_Conversion.Both);
                    metaData = new ApeGHCalculatedDateTimeMetaData(key, dateTimeValue);
                    break;
                case MetaDataType.String:
                    string stringValue;
                    parsed = GH_Convert.ToString(value, out stringValue, GH_Conversion.Both);
                    metaData = new ApeGHCalculatedStringMetaData(key, stringValue);
                    break;
                case MetaDataType.Integer:
                    int intValue;
                    parsed = GH_Convert.ToInt32(value, out intValue, GH_Conversion.Both);
                    metaData = new ApeGHCalculatedIntegerMetaData(key, intValue);
                    break;
                case MetaDataType.Double:
                    double doubleValue;
                    parsed = GH_Convert.ToDouble(value, out doubleValue, GH_Conversion.Both);
                    metaData = new ApeGHCalculatedDoubleMetaData(key, doubleValue);
                    break;
                case MetaDataType.Color:
                    Color colorValue;
                    parsed = GH_Convert.ToColor(value, out colorValue, GH_Conversion.Both);
                    metaData = new ApeGHCalculatedColorMetaData(key, colorValue);
                    break;
            }
            // If `dataType` matches none of the cases, `parsed` stays false, so an unsupported
            // type also ends in this error.
            if (!parsed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to convert '{value}' to type {dataType}");
                return;
            }
            // `metaData` is only null when no case ran, and that path already returned above, so
            // any entry reaching here is set on the output.
            if (metaData != null)
            {
                ApeMetaDataObject metaDataObject = new ApeMetaDataObject
                {
                    Level = MetaDataLevel.Both,
                    MetaData = metaData
                };
                DA.SetData(0, metaDataObject);
            }
        }
    }
}
