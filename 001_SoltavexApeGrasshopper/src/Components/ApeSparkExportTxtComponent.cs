/*
 * Exports text through the file-export base class, specialised for .txt files. The base inputs are
 * registered and solved first. This class then reads a Content text tree, joins every item into
 * one string (one item per line) and hands it to the trigger. Finally it marks the component valid
 * and writes the execution log to the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Grasshopper.Properties;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeSparkExportTxtComponent : ApeSparkFileExportComponentBase<ApeSparkTxtExport>
    {
        public override Guid ComponentGuid => new Guid("CB7E277C-937C-4AC3-BFDC-461CB1F43BB5");

        protected override System.Drawing.Bitmap Icon => Resources.release_sparktxt;

        protected override string FileFilter => "Text Files (*.txt)|*.txt";

        protected override string PopUpTitle => "Export .txt";

        public ApeSparkExportTxtComponent() : base("Spark export .txt", "Ape txt", "Adaptive Parts Environment Spark export .txt (Ape Spark export .csv) \nSpark a .txt export from grasshopper", "Adaptive Parts")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            base.RegisterInputParams(pManager);
            // Content is read at index PARAM_OFFSET, so it must stay registered directly after the
            // base class's inputs.
            pManager.AddTextParameter("Content", "C", "The data to write", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            base.RegisterOutputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            if (!DA.GetDataTree(PARAM_OFFSET, out GH_Structure<GH_String> data))
                return;

            StringBuilder stringBuilder = new StringBuilder();
            // Branches are walked in tree order and each item is followed by a newline, so {a, b}
            // and {c} give "a", "b", "c" on three lines with a trailing line break.
            foreach(List<GH_String> branch in data.Branches)
            {
                foreach(string item in branch.Select(i => i.Value))
                {
                    stringBuilder.AppendLine(item);
                }
            }
            // `_trigger` and `_isValid` come from the base class. They are only set after the
            // Content tree has been read.
            _trigger.Data = stringBuilder.ToString();
            _isValid = true;
            DA.SetData(OUT_OUTPUT_NAME, WriteExecutionLog());
        }
    }
}
