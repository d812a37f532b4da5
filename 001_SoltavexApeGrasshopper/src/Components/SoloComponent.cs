/*
 * Base for components that, per the class comment, trigger the writing done by output components.
 * It invalidates every object in the document whose ComponentGuid equals
 * GHElement.OutputComponentID. When this component is added or removed, they are expired with
 * recompute. After each solve, a scheduled solution expires them without recomputing, so they
 * refresh in that scheduled pass rather than in the current one.
 */
using ApeCommon.Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Grasshopper.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Soltavex.Ape.Grasshopper.Components
{
    // Detail: Solo Component is a Component, which trigger the writing process of the Output Component
    public abstract class SoloComponent : GH_Component, ISoloComponent
    {
        public SoloComponent(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
        }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            ExpireOutputComponents(document);
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            ExpireOutputComponents(document);
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            var document = OnPingDocument();
            // Expiring output components in the middle of the current solution is avoided.
            // ScheduleSolution with a 1 ms delay runs the callback before the next solution, and
            // that solution then recomputes them.
            if (document is not null)
                document.ScheduleSolution(1, doc => ExpireOutputComponents(doc, false));
        }

        private List<IGH_DocumentObject> GetOutputComponentsInDoc(GH_Document document)
        {
            // A null document yields an empty list, so callers can loop without a null check.
            if (document == null)
                return new List<IGH_DocumentObject>();
            return document.Objects.Where(x => x.ComponentGuid == GHElement.OutputComponentID).ToList() ?? null;
        }

        private void ExpireOutputComponents(GH_Document document, bool recompute = true)
        {
            var outputComponents = GetOutputComponentsInDoc(document);

            foreach (var outputComponent in outputComponents)
            {
                outputComponent.ExpireSolution(recompute);
            }
        }
    }
}
