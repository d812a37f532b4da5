/*
 * Defers inserting an imported element until Rhino is idle. SetElement stores the element and
 * hooks the idle event. The handler builds a block definition for the element, flagging whether
 * the definition table already holds one for its ID, runs the insert command on that definition,
 * clears the stored element and unhooks itself.
 */
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Rhino;
using Rhino.DocObjects;
using System;

namespace Soltavex.Ape.FileManagement
{
    public static class ImportHelper
    {
        private static ElementBase ElementBase;

        public static void SetElement(ElementBase element)
        {
            ElementBase = element;
            RhinoApp.Idle += RhinoApp_Idle;
        }

        private static void RhinoApp_Idle(object sender, EventArgs e)
        {
            Import();
            RhinoApp.Idle -= RhinoApp_Idle;
        }

        private static void Import()
        {
            if (ElementBase != null)
            {
                InstanceDefinition existingDefinition = ApeDefinitionTable.GetFromGeometryID(ElementBase.Id)?.GetInstanceDefinition();
                // The last argument is true when a definition for this element ID already exists.
                InstanceDefinition definition = ElementBase.CreateInstanceDefinition(SoltavexApePlugIn.Doc, null, existingDefinition != null);
                if (definition != null)
                {
                    // Scripts the insert command by definition name with echo on; Pause waits for
                    // the user's input during placement.
                    RhinoApp.RunScript("_-Insert \"" + definition.Name + "\" Enter Pause Enter Enter", true);
                }
                // Cleared so a later idle pass has nothing to import.
                ElementBase = null;
            }
        }
    }
}
