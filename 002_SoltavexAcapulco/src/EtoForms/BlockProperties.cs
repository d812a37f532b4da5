using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using Eto.Forms;



namespace Soltavex.Acapulco.EtoForms
{
    /// <summary>
    /// Holds one block definition's name, reference counts, source file and link type as display
    /// strings. If the definition passed in is null, every member stays unset.
    /// </summary>
    public class BlockProperties
    {
        // Fields
        private string blockNameTxt;

        // Block Guid
        public Guid Id { get; }

        //Block Source Archive 
        public string Path { get; set; }

         //Block Copy count
        public string Count { get; }

        //Topmost Level count
        public string TopLevel { get; }

        //Block Nested count
        public string Nested { get; }

        //Block update type.
        public string Status { get; set; }

        private readonly List<string> blockStatusOpt = new List<string>{ "Static", "Liked and Embedded", "Linked" };

        // Gets the instance of the block
        public BlockProperties(InstanceDefinition blockObject)
        {
            if (blockObject != null)
            {
                Id = blockObject.Id;

                // Block Name
                blockNameTxt = blockObject.Name;

                // Block Copy Count
                var refs = blockObject.GetReferences(1);
                // GetReferences(1) counts top-level and nested references; GetReferences(0) counts
                // top-level ones only.
                var root = blockObject.GetReferences(0);
                var refsCount = refs.Length;
                var rootCount = root.Length;
                // Nested is the difference between the two. For example, 7 references in all with
                // 3 at top level gives 4 nested, and Count adds them back to 7.
                var nestedCount = refsCount - rootCount;

                // Top Level Count
                TopLevel = rootCount.ToString();

                // Nested Count
                Nested = nestedCount.ToString();

                // Copy Count
                Count = Convert.ToString(nestedCount + rootCount);

                // Id in name if empty.
                if (string.IsNullOrEmpty(blockNameTxt))
                {
                    // Falls back to the Guid text so the shown name is never empty.
                    blockNameTxt = Id.ToString();
                }

                // Source Archive
                if (blockObject.UpdateType == InstanceDefinitionUpdateType.Static)
                {
                    // Static definitions have no source archive, so a placeholder is shown.
                    Path = "None";
                }
                else
                {
                    Path = blockObject.SourceArchive.ToString();
                }

                // Update Type
                if (blockObject.UpdateType == InstanceDefinitionUpdateType.Static)
                {
                    // Status is taken from blockStatusOpt by index, so that list's order must
                    // match these branches. An update type matching none of them leaves Status
                    // null.
                    Status = blockStatusOpt[0];
                }
                else if (blockObject.UpdateType == InstanceDefinitionUpdateType.LinkedAndEmbedded)
                {
                    Status = blockStatusOpt[1];
                }
                else if (blockObject.UpdateType == InstanceDefinitionUpdateType.Linked)
                {
                    Status = blockStatusOpt[2];
                }
            }
        }

        /// <summary>
        /// Set and get block name.
        /// </summary>
        public string BlockNameTxt
        {

            get => blockNameTxt;

            set
            {
                if (value == blockNameTxt) blockNameTxt = value;

                // Looked up by Id before the name is replaced; definition supplies the index and
                // the description that Modify keeps.
                var definition = Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions.Find(Id, true);

                // Check if new name is not null nor the name is used already
                if (!string.IsNullOrWhiteSpace(value) && Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions.Find(value) is null)
                {
                    // The last argument is the quiet flag, so Modify itself shows no message.
                    Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions.Modify(definition.Index, value, definition.Description, true);
                    blockNameTxt = value;
                }
                else if (Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions.Find(value) is not null && value != blockNameTxt)
                {
                    // Only a name already held by another definition shows this message. Any other
                    // rejected name leaves blockNameTxt unchanged.
                    MessageBox.Show("The suggested name is used or invalid.\nChoose a different name", "Error", MessageBoxType.Information);
                }

            }
        }
    }
}
