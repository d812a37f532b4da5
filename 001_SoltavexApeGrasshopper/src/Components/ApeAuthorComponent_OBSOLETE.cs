/*
 * Builds metadata from six text inputs: Publisher is required, and the other five are added only
 * when they have a value. SolveInstance reads each input by its position and stores it in a
 * dictionary under a fixed label. Each label/value pair then becomes one instance-level
 * ApeMetaDataObject, and the whole list is written to the single output. If there is no publisher
 * value, the method returns before any output is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.MetaData.Implementation;
using Soltavex.Ape.Grasshopper.Properties;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using ApeCommon.MetaData;

namespace Soltavex.Ape.Grasshopper.Components
{
    [Obsolete]
    public class ApeAuthorComponent_OBSOLETE : GH_Component
    {
        /// <summary>
        /// ApeAuthorComponent_Upgrader uses this GUID as its UpgradeFrom value, so instances of
        /// this component are swapped for the component named by its UpgradeTo GUID.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5278A65E-C741-4E01-A134-1F8195EAAE1C");

        protected override Bitmap Icon => Resources.publisher_12;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while existing instances still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public ApeAuthorComponent_OBSOLETE() : base("Ape Author", "Author", "", "Adaptive Parts", "Meta Data")
        {
        }
        /// <summary>
        /// SolveInstance reads these inputs by index, 0 through 5, so changing their order changes
        /// which label each value is stored under.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Publisher", "P", "", GH_ParamAccess.list);
            pManager.AddTextParameter("Address", "A", "APE Version", GH_ParamAccess.list);
            pManager.AddTextParameter("Country", "C", "", GH_ParamAccess.list);
            pManager.AddTextParameter("Website", "W", "", GH_ParamAccess.list);
            pManager.AddTextParameter("E-Mail", "E", "Help/Documentation link", GH_ParamAccess.list);
            pManager.AddTextParameter("Phone", "Ph", "", GH_ParamAccess.list);

            // Only index 0 (Publisher) stays required; the other five may be left unconnected.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ApeMetaDataObjectParam(this.Category, this.SubCategory), "MetaData", "M", "The generated MetaData", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each label is added at most once per solve, so none of the Add calls can hit a
            // duplicate key.
            var metaDataDictionary = new Dictionary<string, string>();

            GH_String publisher;
            // The inputs use list access, but the helper hands back a single GH_String; a false
            // result is treated as no value.
            var publisherIsNull = !Utilities.TryGetSingleValueFromInput(DA, 0, out publisher);
            if (publisherIsNull)
            {
                // Returning here means SetDataList is never reached, so the output stays empty for
                // this solve.
                return;
            }
            metaDataDictionary.Add("Publisher", publisher.Value);

            GH_String address;
            var addressIsNull = !Utilities.TryGetSingleValueFromInput(DA, 1, out address);
            if (!addressIsNull)
            {
                metaDataDictionary.Add("Address", address.Value);
            }

            GH_String country;
            var countryIsNull = !Utilities.TryGetSingleValueFromInput(DA, 2, out country);
            if (!countryIsNull)
            {
                metaDataDictionary.Add("Country", country.Value);
            }

            GH_String website;
            var websiteIsNull = !Utilities.TryGetSingleValueFromInput(DA, 3, out website);
            if (!websiteIsNull)
            {
                metaDataDictionary.Add("Website", website.Value);
            }

            GH_String email;
            var emailIsNull = !Utilities.TryGetSingleValueFromInput(DA, 4, out email);
            if (!emailIsNull)
            {
                metaDataDictionary.Add("E-Mail", email.Value);
            }

            GH_String phone;
            var phoneIsNull = !Utilities.TryGetSingleValueFromInput(DA, 5, out phone);
            if (!phoneIsNull)
            {
                metaDataDictionary.Add("Phone", phone.Value);
            }

            // One metadata object is made per dictionary entry; for example, supplying only
            // Publisher and Website gives two objects.
            List<ApeMetaDataObject> metaDataObjects = new List<ApeMetaDataObject>();
            foreach (var pair in metaDataDictionary)
            {
                IApeMetaData metaData = new ApeGHCalculatedStringMetaData(pair.Key, pair.Value);
                var metaDataObject = new ApeMetaDataObject() { Level = MetaDataLevel.Instance, MetaData = metaData };
                metaDataObjects.Add(metaDataObject);
            }
            DA.SetDataList(0, metaDataObjects);
        }
    }
}
