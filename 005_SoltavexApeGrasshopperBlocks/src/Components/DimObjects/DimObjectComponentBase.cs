/*
 * Shared base for the dimension components: it places them in the Adaptive Parts category, adds an
 * optional dimension style input after each subclass's own inputs, and supplies a fallback style
 * when none is connected.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public abstract class DimObjectComponentBase : GH_Component
    {
        protected const string DIMSTYLE_INPUT_NAME = "Dimension Style";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            var dimStyleIdx = pManager.AddGenericParameter(DIMSTYLE_INPUT_NAME, "DS", "The dimension style to use", GH_ParamAccess.item);

            pManager[dimStyleIdx].Optional = true;
        }

        protected DimObjectComponentBase(string name, string nickname, string description, string subCategory) : base(name, nickname, description, "Adaptive Parts", subCategory)
        {
        }

        /// <summary>
        /// Uses the active document's first built-in style, or a new default DimensionStyle when no
        /// document is open.
        /// </summary>
        protected DimensionStyle GetDefaultDimensionStyle()
        {
            var currentDoc = RhinoDoc.ActiveDoc;
            if (currentDoc == null)
            {
                return new DimensionStyle();
            }

            return currentDoc.DimStyles.BuiltInStyles[0];
        }
    }
}
