/*
 * A hidden command that lists every license returned by Licensing.GetAllLicenses. For each one it
 * prints the product name, edition, manager, lease expiry and state, then a separator line.
 */
using Rhino;
using Rhino.Commands;
using System;
using Soltavex.Ape.CommonUtils;

namespace Soltavex.Ape
{
    [CommandStyle(Style.Hidden)]
    public class apeLicenses : Command
    {
        public apeLicenses()
        {
            _instance = this;
        }

        private static apeLicenses _instance;
        public static apeLicenses Instance => _instance;

        public override string EnglishName => "apeLicenses";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var licenses = Licensing.GetAllLicenses();

            // A null result and an empty list are treated alike: a message is printed and the
            // command still reports success.
            if (licenses == null || licenses.Count < 1)
            {
                RhinoApp.WriteLine("No licenses found!");
                return Result.Success;
            }

            foreach (var ape_license in licenses)
            {
                RhinoApp.WriteLine("Product Name - " + ape_license.ProductName);
                RhinoApp.WriteLine("Edition - " + ape_license.Edition);
                RhinoApp.WriteLine($"Managed through - {ape_license.ManagedBy}");
                // LeaseExpiry is printed with its default ToString format.
                RhinoApp.WriteLine("Lease Expires on - " + ape_license.LeaseExpiry.ToString());
                RhinoApp.WriteLine("State - " + ape_license.Remark);
                // The separator also follows the last entry.
                RhinoApp.WriteLine("-------------------------------");
            }

            return Result.Success;
        }
    }
}
