/*
 * Upgrades components with the older GUID into ApeObjectAttributesComponent. It swaps the
 * component, then registers the optional "UserData Keys" and "UserData Values" list inputs at
 * positions 6 and 7. This matches the input layout that component's SolveInstance reads.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeObjectAttributes_Upgrader : IGH_UpgradeObject
    {
        public DateTime Version => new DateTime(2023, 2, 9, 15, 56, 00);
        public Guid UpgradeFrom => new Guid("{A8EF88D4-D4C8-44BE-A4F5-C56BDE6D9942}");
        public Guid UpgradeTo => new Guid("{933693E9-879F-452A-A207-98692C44BCED}");

        public ApeObjectAttributes_Upgrader()
        {
        }

        public IGH_DocumentObject? Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // SwapComponents returning null means the swap did not happen, and null is returned so
            // no upgraded object is produced.
            var component = GH_UpgradeUtil.SwapComponents((IGH_Component)target, UpgradeTo);
            if (component == null)
            {
                return null;
            }
            // Names, descriptions, access and optionality copy the component's own
            // RegisterInputParams, so upgraded and newly placed components behave alike.
            Param_String userDataKeys = new Param_String();
            userDataKeys.NickName = "UK";
            userDataKeys.Name = "UserData Keys";
            userDataKeys.Description = "The keys for user data on the object";
            userDataKeys.Access = GH_ParamAccess.list;
            userDataKeys.Optional = true;

            Param_String userDataValues = new Param_String();
            userDataValues.NickName = "UV";
            userDataValues.Name = "UserData Values";
            userDataValues.Description = "The values for user data on the object. List length must match the keys";
            userDataValues.Access = GH_ParamAccess.list;
            userDataValues.Optional = true;


            // The six older inputs occupy 0 to 5, so these land at the indexes GetDataList(6) and
            // GetDataList(7) read.
            component.Params.RegisterInputParam(userDataKeys, 6);
            component.Params.RegisterInputParam(userDataValues, 7);
            return component;
        }
    }
}
