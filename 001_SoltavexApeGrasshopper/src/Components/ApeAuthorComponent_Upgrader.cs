using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeAuthorComponent_Upgrader : IGH_UpgradeObject
    {
        public DateTime Version => new DateTime(2023, 3, 13, 15, 0, 0);

        /// <summary>
        /// Matches the ComponentGuid of ApeAuthorComponent_OBSOLETE.
        /// </summary>
        public Guid UpgradeFrom => new Guid("{5278A65E-C741-4E01-A134-1F8195EAAE1C}");

        public Guid UpgradeTo => new Guid("{138F0C8C-BA1B-4AF3-9666-DAA5365064F4}");


        public ApeAuthorComponent_Upgrader()
        { }

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // If the swap fails, null is returned and no input changes are attempted.
            var swappedComp = GH_UpgradeUtil.SwapComponents(target as IGH_Component, this.UpgradeTo);
            if (swappedComp == null)
            {
                return null;
            }

            Param_String cname = new Param_String() { NickName = "C", Name = "Company", Access = GH_ParamAccess.tree, Optional = true };
            Param_String copyright = new Param_String() { NickName = "Cr", Name = "Copyright", Access = GH_ParamAccess.tree, Optional = true };

            // The "Country" input is removed before the inserts, so the new inputs land at
            // positions 1 and 2 of the reduced list.
            var found = swappedComp.Params.Input.FirstOrDefault(p => p.Name == "Country");
            swappedComp.Params.UnregisterInputParameter(found);
            swappedComp.Params.RegisterInputParam(cname, 1);
            swappedComp.Params.RegisterInputParam(copyright, 2);

            return swappedComp;
        }
    }
}
