using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace Soltavex.Ape.Grasshopper.Blocks
{
    /// <summary>
    /// Library metadata that Grasshopper reads when it loads the assembly.
    /// </summary>
    public class Soltavex_Ape_Grasshopper_Blocks_Info : GH_AssemblyInfo
    {
        public override string Name => "Soltavex.Ape.Grasshopper.Blocks";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        //Return a short string describing the purpose of this GHA library.
        public override string Description => "";

        /// <summary>
        /// Identifies this library to Grasshopper and must stay fixed.
        /// </summary>
        public override Guid Id => new Guid("EBFBE6B5-BD5B-4A4E-A511-FF25C2F44E7B");

        //Return a string identifying you or your company.
        public override string AuthorName => "";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "";

    }
}
