/*
 * Lets the user pick or preselect one or more registered ape blocks and passes each one to
 * ApeObjectTable.ScaleAsPerUnitSystem. ApeBlockFilter is public and static, so other code can
 * reuse the same pick filter.
 */
using ApeCommon.Data.Tables;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Linq;

namespace Soltavex.Ape.Commands
{
    public class apeScaleToUnits : Command
    {
        public apeScaleToUnits()
        {
            Instance = this;
        }

        ///<summary>The only instance of the apeScaleToUnits command.</summary>
        public static apeScaleToUnits Instance { get; private set; }

        public override string EnglishName => "apeScaleToUnits";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Get element from Client
            GetObject objectGet = new GetObject();
            objectGet.SetCommandPrompt("Select a.p.e blocks to Adjust scale");
            objectGet.SetCustomGeometryFilter(ApeBlockFilter);
            objectGet.EnablePreSelect(true, true);
            // A minimum of one and a maximum of zero means at least one object with no upper
            // limit.
            objectGet.GetMultiple(1, 0);

            if (objectGet.CommandResult() != Result.Success)
                return objectGet.CommandResult();

            // Keeps only picks whose object is a block instance; an empty result ends with
            // Failure.
            var objects = objectGet.Objects()?.Where(x => x.Object() is InstanceObject)?.Select(x => x.Object() as InstanceObject)?.ToList();
            if (objects == null || objects.Count == 0) return Result.Failure;

            foreach (var target in objects)
            {
                ApeObjectTable.ScaleAsPerUnitSystem(target);
            }

            return Result.Success;
        }

        /// <summary>
        /// Accepts a pick only when it is a block instance with an ApeObjectTable entry, the same
        /// test apeExportPart applies inline.
        /// </summary>
        public static bool ApeBlockFilter(RhinoObject rhinoObject, GeometryBase geometryBase, ComponentIndex componentIndex)
        {
            if (rhinoObject is InstanceObject instance)
            {
                return ApeObjectTable.GetFromBlockId(instance.Id) != null;
            }

            return false;
        }
    }
}
