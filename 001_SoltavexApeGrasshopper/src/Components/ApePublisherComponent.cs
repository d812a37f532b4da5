/*
 * Publishes version information as a list of string metadata entries at level `Both`. Version is
 * required; Description and Help are added only when supplied. A "Publishing Date" entry is always
 * appended last. The date is stored on the component and reset to the current time only when the
 * version text changes. Write and Read persist `_version` and `_publishingDate`, so a reopened
 * file keeps its date until the version is edited.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.MetaData.Implementation;
using Soltavex.Ape.Grasshopper.Properties;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApePublisherComponent : GH_Component
    {
        public override Guid ComponentGuid => new Guid("4FDAD1BD-F294-4661-8C48-5580C0812B19");

        protected override System.Drawing.Bitmap Icon => Resources.publisher_11;
        /// <summary>
        /// `_version` is the version text that `_publishingDate` belongs to.
        /// </summary>
        private DateTime _publishingDate = DateTime.MinValue;
        private string _version = string.Empty;
        public ApePublisherComponent() : base("Ape Publisher", "Publish", "", "Adaptive Parts", "Meta Data")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Version", "V", "APE Version", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "", GH_ParamAccess.item);
            pManager.AddTextParameter("Help", "H", "Help/Documentation link", GH_ParamAccess.item);

            // Only Version is required; the other two inputs are optional.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ApeMetaDataObjectParam(Category, SubCategory), "MetaData", "M", "The generated MetaData", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Dictionary <string, string> metaData = new Dictionary<string, string>();

            // Without a version nothing is output, because the publishing date depends on it.
            if (!Utilities.TryGetSingleValueFromInput<GH_String>(DA, 0, out var version))
                return;
            metaData.Add("Version", version.Value);
            // Optional entries are added only when a value is obtained, so the output holds two to
            // four entries.
            if (Utilities.TryGetSingleValueFromInput<GH_String>(DA, 1, out var descrip))
                metaData.Add("Description", descrip.Value);
            if (Utilities.TryGetSingleValueFromInput<GH_String>(DA, 2, out var help))
                metaData.Add("Help", help.Value);


            List<ApeMetaDataObject> metaDataObjects = new List<ApeMetaDataObject>();
            foreach(KeyValuePair<string, string> pair in metaData)
            {
                // Every dictionary pair becomes a calculated string metadata entry with its key as
                // the metadata key.
                ApeCommon.MetaData.IApeMetaData castedMd = new ApeGHCalculatedStringMetaData(pair.Key, pair.Value);
                ApeMetaDataObject metaDataObject = new ApeMetaDataObject
                {
                    Level = Core.Elements.Hopper.CustomData.MetaDataLevel.Both,
                    MetaData = castedMd
                };
                metaDataObjects.Add(metaDataObject);
            }
            // The publishing date uses ApeCustomMetaData<string> instead of the calculated type
            // used for the other entries.
            metaDataObjects.Add(new ApeMetaDataObject
            {
                Level = Core.Elements.Hopper.CustomData.MetaDataLevel.Both,
                MetaData = new ApeCommon.MetaData.ApeCustomMetaData<string>(false, "Publishing Date", GetPublishingDate(version.Value))
            });
            
            DA.SetDataList(0, metaDataObjects);
        }

        /// <summary>
        /// On a fresh component `_version` is empty, so the first non-empty version stamps
        /// DateTime.Now. Solving again with "1.0" keeps that time, and changing to "1.1" restamps
        /// it.
        /// </summary>
        private string GetPublishingDate(string version)
        {
            if (version != _version) {
                _publishingDate = DateTime.Now;
                _version = version;
            }
            // StandardName is the standard-time name, even when daylight saving time is in effect.
            // The date itself uses DateTime's default string format.
            TimeZone current = TimeZone.CurrentTimeZone;
            return $"{_publishingDate} {current.StandardName}";
        }
        /// <summary>
        /// These key names must match those in Read, or stored values are not found.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetString("_version", _version);
            writer.SetDate("_publishingDate", _publishingDate);
            return base.Write(writer);
        }
        /// <summary>
        /// Missing keys leave the fields unchanged, so a file saved without them gets a new date on
        /// its first solve with a version.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            string ver = "";
            if (reader.TryGetString("_version", ref ver))
                _version = ver;
            DateTime pub = DateTime.MinValue;
            if(reader.TryGetDate("_publishingDate", ref pub))
                _publishingDate = pub;
            return base.Read(reader);
        }
    }
}
