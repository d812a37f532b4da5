/*
 * Identifies the assembly to Grasshopper by name and fixed GUID, with no icon and with empty
 * description and author fields.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace Soltavex.Ape.Grasshopper
{
    public class SoltavexApeGrasshopperInfo : GH_AssemblyInfo
    {
        public override string Name => "SoltavexApeGrasshopper";

        public override Bitmap Icon => null;

        public override string Description => "";

        public override Guid Id => new Guid("05242832-738a-4fe8-94cb-1b2c0562b96c");

        public override string AuthorName => "";

        public override string AuthorContact => "";
    }
}
