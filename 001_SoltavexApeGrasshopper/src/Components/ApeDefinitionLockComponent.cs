/*
 * Holds the domain, group and user names that are allowed to use the definition. It also answers
 * an authentication request against the current Windows account. SolveInstance fills three private
 * lists from the inputs, keeping only entries that are not blank. Authenticate first runs the
 * component's own collect-and-compute cycle to refresh those lists. It then passes them to a
 * DomainGroupChecker.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.Authentication;
using Soltavex.Ape.Grasshopper.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using ApeCommon.Grasshopper;
using System.Windows.Forms;
using System.Drawing;

namespace Soltavex.Ape.Grasshopper.Components
{
  public class ApeDefinitionLockComponent : SoloComponent, IAuthenticatorComponent, IStatusAwareObject
  {
    public override Guid ComponentGuid => new Guid("502e8d7e-65a2-4b13-b6bf-fac37734f87e");
    protected override Bitmap Icon => Resources.ghIco_Lock;
    public override GH_Exposure Exposure => GH_Exposure.hidden;
    private List<string> domains = new List<string>();
    private List<string> groups = new List<string>();
    private List<string> userNames = new List<string>();
    public ApeDefinitionLockComponent() : base("AD Lock", "Authentication", "Authorization of domain and user group for using APE", "Adaptive Parts", "Elements") { }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      int domInp = pManager.AddTextParameter("Domain Name", "D", "Domain name of the network", GH_ParamAccess.list);
      int grpInp = pManager.AddTextParameter("Group Name", "G", "Name of the group to which the user belongs", GH_ParamAccess.list);
      int usrInp = pManager.AddTextParameter("User Name", "U", "User name of the windows account", GH_ParamAccess.list);
      // All three inputs are optional, so the component still solves when only some of them, or
      // none, are connected.
      pManager[domInp].Optional = true;
      pManager[grpInp].Optional = true;
      pManager[usrInp].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // The lists are cleared before they are read because they are fields that persist between
      // solutions. Without this, entries from an earlier solve would remain.
      domains.Clear();
      groups.Clear();
      userNames.Clear();
      DA.GetDataList(0, domains);
      DA.GetDataList(1, groups);
      DA.GetDataList(2, userNames);
      // Empty and whitespace-only entries are dropped. For example, the inputs "CORP", "" and " "
      // leave only "CORP".
      domains = domains
        .Where(x => x != null && !string.IsNullOrWhiteSpace(x))
        .ToList();
      groups = groups
        .Where(x => x != null && !string.IsNullOrWhiteSpace(x))
        .ToList();
      userNames = userNames
        .Where(x => x != null && !string.IsNullOrWhiteSpace(x))
        .ToList();
    }

    public bool Authenticate()
    {
      // CollectData and ComputeData run a fresh solve, so the lists reflect the current inputs
      // instead of the last solve's state.
      CollectData();
      ComputeData();
      DomainGroupChecker checker = new DomainGroupChecker(domains, groups, userNames);
      return checker.IsUserAllowed(WindowsIdentity.GetCurrent());
    }
  }
}
