/*
 * Holds two unrelated pieces. ApeLicenseComponent, hidden from the toolbar, packs a EULA text and
 * comma-joined lists of library and license dependencies into three Definition-level metadata
 * objects. DomainGroupChecker tests a Windows identity against optional lists of domains, groups
 * and user names, which are lowercased when built (groups also lose their slashes), and admits the
 * user only if every non-empty list matches. Its nested WindowsGroup splits a translated group
 * name into domain and name parts and keeps a slash-free form for comparison.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.MetaData.Implementation;
using Soltavex.Ape.Grasshopper.Properties;
using ApeCommon.MetaData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace Soltavex.Ape.Grasshopper.Components
{
    /// <summary>
    /// An element having data to display in Ape Environment UI and also some other integration data
    /// </summary>

    public class ApeLicenseComponent : GH_Component
    {
        public override Guid ComponentGuid => new Guid("4A08C4CF-D8FF-48A6-91E7-FD699183D3B2");

        /// <summary>
        /// Hidden exposure keeps the component out of the ribbon panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => Resources.publisher_13;

        public ApeLicenseComponent()
          : base("Ape License", "License",
              "",
              "Adaptive Parts", "Meta Data")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("EULA", "E", "EULA", GH_ParamAccess.item);
            pManager.AddGenericParameter("Libraries", "Lib", "Library Dependencies", GH_ParamAccess.list);
            pManager.AddGenericParameter("Licenses", "Lic", "License Dependencies", GH_ParamAccess.list);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ApeMetaDataObjectParam(Category, SubCategory), "MetaData", "M", "The generated MetaData", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string eula = "";
            List<string> libraries = new List<string>();
            List<string> licenses = new List<string>();

            // Return values are ignored. An empty input leaves eula as "" and the lists empty, so
            // the matching metadata value is an empty string.
            DA.GetData(0, ref eula);
            DA.GetDataList(1, libraries);
            DA.GetDataList(2, licenses);
            
            IApeMetaData EULAData = new ApeGHCalculatedStringMetaData("Eula", eula);
            // Entries are joined with commas and no spaces; for example, ["A", "B"] gives "A,B".
            IApeMetaData LibraryData = new ApeGHCalculatedStringMetaData("Libraries", String.Join(",", libraries));
            IApeMetaData LicenseData = new ApeGHCalculatedStringMetaData("Licenses", String.Join(",", licenses));
            // Output order is fixed: Eula, Libraries, Licenses.
            List<IApeMetaData> data = new List<IApeMetaData>();
            data.Add(EULAData);
            data.Add(LibraryData);
            data.Add(LicenseData);

            List <ApeMetaDataObject> DesignMetaData = new List<ApeMetaDataObject>(); 

            foreach(IApeMetaData metaValue in data)
            {
                ApeMetaDataObject metaObject = new ApeMetaDataObject()
                {
                    Level = MetaDataLevel.Definition,
                    MetaData = metaValue
                };

                DesignMetaData.Add(metaObject);
            }
            DA.SetDataList(0, DesignMetaData);
        }

    }

    /// <summary>
    /// Grants access when a Windows identity meets every configured restriction on domain, group
    /// and user name. A null or empty list lifts that restriction.
    /// </summary>
    public class DomainGroupChecker
    {
        private List<string> allowableDomains;
        private List<string> allowableGroups;
        private List<string> allowableUserNames;

        public DomainGroupChecker(List<string> allowedDomains, List<string> allowedGroups, List<string> allowedUserNames)
        {

            // Domains and user names are lowercased, and groups also lose every backslash and
            // slash, so "Corp\Designers" is kept as "corpdesigners". A null list stays null.
            allowableDomains = allowedDomains?.Select(x => x.ToLower()).ToList();
            allowableGroups = allowedGroups?.Select(x => x.ToLower()).Select(x => x.Replace("\\", "")).Select(x => x.Replace("/", "")).ToList();
            allowableUserNames = allowedUserNames?.Select(x => x.ToLower()).ToList();
        }


        public bool IsUserAllowed(System.Security.Principal.WindowsIdentity windowsIdentity)
        {
            var userSplit = windowsIdentity.Name.Split('\\');
            var domain = userSplit[0].ToLower();
            var userName = userSplit[1].ToLower();

            // Check if user is in allowed domains.
            if (allowableDomains != null && allowableDomains.Count > 0 && !allowableDomains.Contains(domain))
                return false;

            // Check if user is in allowed groups.
            if (allowableGroups != null && allowableGroups.Count > 0)
            {
                // Every group SID is translated to an account name. A SID that cannot be mapped
                // stays a SID and matches no entry.
                List<WindowsGroup> userGroups = windowsIdentity.Groups
                    .Translate(typeof(System.Security.Principal.NTAccount), false)
                    .Select(x => new WindowsGroup(x))
                    .ToList();

                // A group matches by its bare name or by its slash-free full value. A user in
                // CORP\Designers passes for an entry "Designers" (via "designers") or
                // "Corp\Designers" (via "corpdesigners"). Groups whose GroupName is null are
                // skipped.
                bool contains = false;
                foreach (var group in userGroups)
                    if (group.GroupName != null && (allowableGroups.Contains(group.GroupName.ToLower()) || allowableGroups.Contains(group.Value.ToLower())))
                    {
                        contains = true;
                        break;
                    }

                if (!contains) return false;
            }

            // Check if user is in allowed usernames.
            if (allowableUserNames != null && allowableUserNames.Count > 0 && !allowableUserNames.Contains(userName))
                return false;

            return true;
        }
        /// <summary>
        /// Holds one group reference split at the backslash. Two parts give Domain and GroupName,
        /// one part gives GroupName only, and more parts leave both null.
        /// </summary>
        private class WindowsGroup
        {
            public string Domain { get; private set; }
            public string GroupName { get; private set; }
            public string Value { get; private set; }

            public WindowsGroup(System.Security.Principal.IdentityReference idReference)
            {
                Initialize(idReference);
            }

            private void Initialize(System.Security.Principal.IdentityReference idReference)
            {
                Value = idReference?.Value;

                var valueSplit = Value?.Split('\\');
                if (valueSplit != null)
                {
                    if (valueSplit.Length == 2)
                    {
                        Domain = valueSplit[0];
                        GroupName = valueSplit[1];
                    }
                    else if (valueSplit.Length == 1) GroupName = valueSplit[0];
                }
                // Value keeps the name with separators removed, so "CORP\Designers" becomes
                // "CORPDesigners". This form is compared against the stripped allowed-groups list.
                Value = Value.Replace("\\", "").Replace("/", "");
            }
        }
    }
}
