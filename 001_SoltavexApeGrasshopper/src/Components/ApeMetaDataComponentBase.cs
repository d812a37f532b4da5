/*
 * Keeps a MetaDataType choice for derived metadata components, shows every enum value as a
 * checkable context-menu item, saves and restores the choice with the document, and re-solves when
 * the user picks a different type.
 */
using ApeCommon.MetaData;
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Windows.Forms;

namespace Soltavex.Ape.Grasshopper.Components;

public abstract class ApeMetaDataComponentBase : GH_Component {
    /// <summary>
    /// Derived components read this field. It starts as String until a saved value or a menu choice
    /// replaces it.
    /// </summary>
    protected MetaDataType dataType = MetaDataType.String;

    protected ApeMetaDataComponentBase(string name, string nickname, string description, string category, string subcategory) : base(name, nickname, description, category, subcategory) {
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer) {
        writer.SetInt32("MetaDataType", (int)dataType);
        return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader) {
        // When the key is missing, the String default is kept and the -1 is never cast.
        int dataTypeIndex = -1;

        if(reader.TryGetInt32("MetaDataType", ref dataTypeIndex)) {
            dataType = (MetaDataType)dataTypeIndex;
        }

        return base.Read(reader);
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) {
        foreach(MetaDataType meta in Enum.GetValues(typeof(MetaDataType))) {
            // The item whose value equals dataType is checked. Tag carries the value to the click
            // handler.
            var mitem = Menu_AppendItem(menu, meta.ToString(), Menu_MetaDataTypeChanged, true, meta == dataType);
            mitem.Tag = meta;
        }

        base.AppendAdditionalComponentMenuItems(menu);
    }

    private void Menu_MetaDataTypeChanged(object sender, EventArgs e) {
        if(sender is ToolStripMenuItem mitem) {
            if(mitem.Tag is MetaDataType meta) {
                // Picking the type that is already selected does nothing. Otherwise the undo
                // record is taken before the field changes, so undo restores the previous type.
                if(meta != dataType) {
                    RecordUndoEvent("MetaDataType");
                    dataType = meta;
                    ExpireSolution(true);
                }
            }
        }
    }
}
