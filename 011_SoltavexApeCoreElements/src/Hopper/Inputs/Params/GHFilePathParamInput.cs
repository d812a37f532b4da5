/*
 * Lets a file or folder path input be set through a path picker or by typing a string on the Rhino
 * command line. IsDirectory tells the picker whether to choose a folder or a file. It is guessed
 * from the first value in GetInitialValue, written out in GetObjectData and read back by the
 * deserializing constructor. Paths reach Grasshopper as GH_String goo.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHFilePathParamInput : GHGooInputBase<string>
    {
        public Param_FilePath Param_FilePath => GrasshopperComponent as Param_FilePath;
        /// <summary>
        /// Within this class only GetInitialValue and the deserializing constructor set this; a
        /// command-line edit leaves it unchanged.
        /// </summary>
        public bool IsDirectory { get; set; }

        public GHFilePathParamInput(IGH_Param ighParam) : base(ighParam)
        {
        }

        /// <summary>
        /// Deserialising constructor for GHFilePathParamInput
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public GHFilePathParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // Entries are scanned by name, so serialized data without an IsDirectory entry leaves
            // it false instead of throwing.
            foreach (System.Runtime.Serialization.SerializationEntry entry in info)
            {
                if (entry.Name == nameof(IsDirectory))
                    IsDirectory = info.GetBoolean(entry.Name);
            }
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // value is cast with as, so the picker gets null when the stored value is not a
            // List<string>.
            return new PathPickerBinder(
                Name,
                Group,
                value as List<string>,
                ParamAccess == GH_ParamAccess.list, // allow multiple values if the access is list
                IsDirectory,
                displayOrder,
                this,
                IsParent,
                typeof(GHFilePathParamInput).GetProperty(nameof(Value)),
                owner
                );
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.String;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            return ParamValue.Select(pv => new GH_String(pv));
        }

        protected override void GetInitialValue()
        {
            // The base call must come first so that ParamValue is filled before the path is
            // inspected.
            base.GetInitialValue();
            // With no values IsDirectory keeps its current setting.
            if (ParamValue.Count > 0)
            {
                // Is it a directory or file
                IsDirectory = IsDirectoryPath(ParamValue[0]);
            }
        }

        private bool IsDirectoryPath(string path)
        {
            // Empty or whitespace paths count as files, which also keeps the last-character index
            // below valid.
            if (string.IsNullOrWhiteSpace(path)) return false;

            // GetExtension includes the dot, so ".3dm" has length 4.
            string pathExtension = System.IO.Path.GetExtension(path);

            // check the last character is  \ or /
            if (path[path.Length - 1] == '/' || path[path.Length - 1] == '\\') return true;

            // check the path extension is valid - 
            return pathExtension.Length < 2 || pathExtension.Length > 4 || pathExtension.Contains(" ") || int.TryParse(pathExtension, out _);
        }

        /// <summary>
        /// Example: "C:\data\model.3dm" ends in neither slash and its extension ".3dm" is 2 to 4
        /// long with no space, so it counts as a file; "C:\data" has an empty extension and counts
        /// as a folder.
        /// </summary>
        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                // An empty list starts the prompt from an empty string rather than null.
                string wanted_string = ParamValue.FirstOrDefault() ?? string.Empty;
                if (RhinoGet.GetString("Enter " + Name + " value", true, ref wanted_string) == Result.Cancel)
                    return CommandLineResult.Cancelled;

                // The string is stored only if it has no invalid path characters and differs from
                // the current first value; re-entering the same path returns Default.
                if (wanted_string.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1 && wanted_string != (ParamValue.FirstOrDefault() ?? string.Empty))
                {
                    ParamValue = new List<string> { wanted_string };
                    return CommandLineResult.NewValue;
                }
            }

            return CommandLineResult.Default;
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored under the property name, which is the key the deserializing constructor looks
            // for.
            info.AddValue(nameof(IsDirectory), IsDirectory);
        }
    }
}
