/*
 * A hidden command that asks for a product ID on the command line, gets license keys for it and
 * fetches a matching license. If one is found, it prints the license's product name, edition,
 * manager, lease expiry and state; otherwise it prints a not-found message.
 */
using Rhino;
using Rhino.Commands;
using Soltavex.Ape.CommonUtils;
using Rhino.Input;

namespace Soltavex.Ape
{
    [CommandStyle(Style.Hidden)]
    public class apeLicenseFetch : Command
    {
        public apeLicenseFetch()
        {
            // Each construction overwrites _instance, so Instance returns the last object created,
            // or null before any exists.
            _instance = this;
        }

        private static apeLicenseFetch _instance;
        public static apeLicenseFetch Instance => _instance;

        public override string EnglishName => "apeFetch";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // productID starts empty and is passed by ref. The prompt's return value is not
            // checked, so the lookup runs with whatever productID holds afterwards.
            string productID = "";
            // Get the product ID from the user through a command line entry
            RhinoGet.GetString("Enter product ID", true, ref productID);

            // Get license string
            var licenseKeys = Licensing.GetLicenseKeys(productID);

            // The keys from GetLicenseKeys go straight into FetchLicense, and a null result
            // selects the not-found branch below.
            var ape_license = Licensing.FetchLicense(licenseKeys);

            if (ape_license != null)
            {
                RhinoApp.WriteLine("Product Name - " + ape_license.ProductName);
                RhinoApp.WriteLine("Edition - " + ape_license.Edition);
                RhinoApp.WriteLine($"Managed through - {ape_license.ManagedBy}");
                RhinoApp.WriteLine("Lease Expires on - " + ape_license.LeaseExpiry.ToString());
                RhinoApp.WriteLine("State - " + ape_license.Remark);
            }
            else
            {
                RhinoApp.WriteLine("No license found for the given product!");
            }

            return Result.Success;
        }
    }
}
