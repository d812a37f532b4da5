/*
 * Queues block definitions and, on the next idle, replaces each top-level reference of them with
 * the block instances nested one level inside. Only the first queued definition hooks the idle
 * event, so one handler run handles the whole batch. That run re-adds each nested instance
 * directly to the document, deletes the reference, removes the definition, empties the queue and
 * unhooks itself.
 */
using Rhino;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape.FileManagement
{
    public static class InsertHelper
    {
        private static List<InstanceDefinition> blockDefsFromInsertMode = new List<InstanceDefinition>();

        private static void RhinoApp_Idle(object sender, EventArgs e)
        {
            HandleInsertDefs();
        }

        public static void AddBlockDef(InstanceDefinition instanceDefinition)
        {
            blockDefsFromInsertMode.Add(instanceDefinition);
            // Subscribes only on the step from empty to one entry; later additions join the
            // pending batch.
            if (blockDefsFromInsertMode.Count == 1)
            {
                RhinoApp.Idle += RhinoApp_Idle;
            }
        }

        private static void HandleInsertDefs()
        {
            if (blockDefsFromInsertMode.Count > 0)
            {
                foreach (InstanceDefinition definition in blockDefsFromInsertMode)
                {
                    // Zero asks for top-level references.
                    foreach (InstanceObject reference in definition.GetReferences(0))
                    {
                        foreach (RhinoObject nestedObject in reference.InstanceDefinition.GetObjects())
                        {
                            InstanceObject nestedBlock = nestedObject as InstanceObject;
                            if (nestedBlock != null)
                            {
                                // Composes the placement: the nested block's transform inside the
                                // definition is applied first, then the reference's. For example,
                                // a nested block offset by (1,0,0) under a reference moved by
                                // (5,0,0) lands at (6,0,0). Only nested instances are re-added;
                                // other geometry in the definition goes with the deleted
                                // reference.
                                SoltavexApePlugIn.Doc.Objects.AddInstanceObject(nestedBlock.InstanceDefinition.Index, reference.InstanceXform * nestedBlock.InstanceXform, nestedObject.Attributes.Duplicate());
                            }
                        }
                        SoltavexApePlugIn.Doc.Objects.Delete(reference.Id, true);
                    }
                    SoltavexApePlugIn.Doc.InstanceDefinitions.Delete(definition);
                    SoltavexApePlugIn.Doc.InstanceDefinitions.Purge(definition.Index);
                    SoltavexApePlugIn.Doc.InstanceDefinitions.Delete(definition.Index, true, false);
                }
                // Emptied so the next AddBlockDef sees a count of 1 and subscribes again.
                blockDefsFromInsertMode.Clear();
            }
            // Unhooked even when the queue was empty.
            RhinoApp.Idle -= RhinoApp_Idle;
        }
    }
}
