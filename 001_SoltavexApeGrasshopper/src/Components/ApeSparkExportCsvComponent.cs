/*
 * Builds CSV rows from a header list and a values tree and stores them, with the delimiter, on the
 * ApeSparkCsvExport trigger from the base class. SolveInstance adds the flattened header as the
 * first row and then one row per values branch, flagging branches whose length is not a multiple
 * of the header length. The delimiter input is optional and defaults to a comma. The same rows are
 * also rendered with CsvExporter.CreateCsv and sent to the "Csv" output as a preview.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Grasshopper.Properties;
using System;
using System.Drawing;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeSparkExportCsvComponent : ApeSparkFileExportComponentBase<ApeSparkCsvExport>
    {
        public override Guid ComponentGuid => new Guid("E4B9ED62-1FFD-490C-9634-44328E7D1EC9");
        protected override Bitmap Icon => Resources.release_sparkcsv;
        /// <summary>
        /// The filter uses the "label|pattern" pairs format of standard file dialogs.
        /// </summary>
        protected override string FileFilter => "Csv Files (*.csv)|*.csv";
        protected override string PopUpTitle => "Export .csv";

        public ApeSparkExportCsvComponent()
          : base("Spark export .csv", "Ape csv",
              "Adaptive Parts Environment Spark export .csv (Ape Spark export .csv) \n" +
                "Spark a .csv export from grasshopper",
              "Adaptive Parts")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            base.RegisterInputParams(pManager);

            // add title
            pManager.AddTextParameter("Header", "H", "The header row of the data", GH_ParamAccess.list);

            // add text
            pManager.AddTextParameter("Values", "V", "The values to write", GH_ParamAccess.tree);

            pManager.AddTextParameter("Delimiter", "D", "(option) The delimiter to use for writing, default is ','", GH_ParamAccess.list);
            // PARAM_OFFSET + 2 is the third input added here, the delimiter, so the component
            // solves without it.
            pManager[PARAM_OFFSET + 2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            base.RegisterOutputParams(pManager);

            // add output
            pManager.AddTextParameter("Csv", "C", "The generated csv that will be exported", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            global::Grasshopper.Kernel.Data.GH_Structure<GH_String> headerStructure = new global::Grasshopper.Kernel.Data.GH_Structure<GH_String>();
            global::Grasshopper.Kernel.Data.GH_Structure<GH_String> valuesStructure = new global::Grasshopper.Kernel.Data.GH_Structure<GH_String>();
            string delimiter = ",";
            if (!DA.GetDataTree(PARAM_OFFSET, out headerStructure))
            {
                return;
            }

            if (!DA.GetDataTree(PARAM_OFFSET + 1, out valuesStructure))
            {
                return;
            }

            // When the delimiter input yields a value, an empty string still falls back to a
            // comma; with no value, the comma set above stays.
            if (Utilities.TryGetSingleValueFromInput(DA, PARAM_OFFSET + 2, out GH_String gh_delimiter))
            {
                if (!string.IsNullOrEmpty(gh_delimiter.Value))
                {
                    delimiter = gh_delimiter.Value;
                }
                else
                {
                    // default
                    delimiter = ",";
                }
            }

            // All header branches are joined in path order into one row: branches {a, b} and {c}
            // give [a, b, c].
            var header = headerStructure.FlattenData().Select(h => h.Value).ToList();

            _trigger.Data.Add(header);
            _trigger.Delimiter = delimiter;

            bool mismatch = false;
            for (int i = 0; i < valuesStructure.Branches.Count; i++)
            {
                // A null branch or an empty header stops the loop, so with no header only the
                // empty header row is stored.
                if (valuesStructure.Branches[i] == null || header.Count <= 0)
                    break;
                // Example: a 3-column header with a 7-value branch gives 7 % 3 = 1 and raises the
                // flag, while 6 values pass; the row is added either way.
                if (header.Count > 0 && valuesStructure.Branches[i].Count % header.Count != 0)
                {
                    mismatch = true;
                }
                _trigger.Data.Add(valuesStructure.Branches[i].Select(v => v.Value).ToList());
            }


            if (mismatch)
            {
                // The mismatch is only a remark, so the component still outputs and marks itself
                // valid.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Mismatch between data and header");
            }
            _isValid = true;

            DA.SetData(OUT_OUTPUT_NAME, WriteExecutionLog());
            DA.SetData("Csv", CsvExporter.CreateCsv(_trigger.Data, _trigger.Delimiter, false));

        }
    }
}
