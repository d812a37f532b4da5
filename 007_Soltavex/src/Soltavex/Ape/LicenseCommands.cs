/*
 * Four hidden Rhino commands for license handling. Each prompts for one string on the command line
 * and passes it to a licensing call: delete or return licenses by product ID, print the details of
 * a license key, or add a license key. Each constructor stores the command object in a static
 * Instance. Every command returns Success whatever the outcome.
 */
using System.Text;

using Rhino.Commands;
using Rhino;
using Soltavex.Ape.CommonUtils;

namespace Soltavex.Ape
{
  /// <summary>
  /// Hidden commands stay out of command-line autocomplete but can still be run by their full name.
  /// </summary>
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class apeLicenseDelete : Command
  {

    private static apeLicenseDelete _instance;
    /// <summary>
    /// Rhino creates the command object when the plug-in loads, and the constructor records it for
    /// Instance.
    /// </summary>
    public apeLicenseDelete()
    {

      _instance = this;
    }

    public static apeLicenseDelete Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// This is the name the user types to run the command.
    /// </summary>
    public override string EnglishName
    {
      get
      {
        return "apeDelete";
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string inputLine = "";
      // Nothing is allowed, so pressing Enter leaves inputLine empty. The result of the prompt is
      // not checked, and the string is passed on as is.
      Rhino.Input.RhinoGet.GetString("Enter product ID", true, ref inputLine);

      LicenseManager.DeleteLicenses(inputLine);

      return Result.Success;
    }
  }

  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class apeLicenseReturn : Command
  {

    private static apeLicenseReturn _instance;
    public apeLicenseReturn()
    {

      _instance = this;
    }

    public static apeLicenseReturn Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get
      {
        return "apeReturn";
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string inputLine = "";
      // The same prompt handling as apeDelete applies here.
      Rhino.Input.RhinoGet.GetString("Enter product ID", true, ref inputLine);

      LicenseManager.ReturnLicenses(inputLine);

      return Result.Success;
    }
  }

  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class apeLicenseDetails : Command
  {

    private static apeLicenseDetails _instance;
    public apeLicenseDetails()
    {

      _instance = this;
    }

    public static apeLicenseDetails Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get
      {
        return "apeDetails";
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string inputLine = "";
      Rhino.Input.RhinoGet.GetString("Enter license key", true, ref inputLine);

      // Prints only when a license is found; otherwise nothing is written and Success is still
      // returned.
      SoltavexLicense license = Licensing.GetLicense(inputLine);
      if (license != null) 
      {
        RhinoApp.WriteLine("Product Name - " + license.ProductName);
        RhinoApp.WriteLine("Edition - " + license.Edition);
        RhinoApp.WriteLine($"Managed through - {license.ManagedBy}");
        RhinoApp.WriteLine("Expires on - " + license.Expiry.ToString());
      }

      return Result.Success;
    }
  }

  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class apeLicenseInit : Command
  {

    private static apeLicenseInit _instance;
    public apeLicenseInit()
    {

      _instance = this;
    }

    public static apeLicenseInit Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get
      {
        return "apeAdd";
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string inputLine = "";
      Rhino.Input.RhinoGet.GetString("Enter license key", true, ref inputLine);

      // The remark from the initialized license is printed only when a license comes back.
      SoltavexLicense license = LicenseManager.InitLicense(inputLine);
      if (license != null) 
      {
        RhinoApp.WriteLine(license.Remark);
      }

      return Result.Success;
    }
  }
}
