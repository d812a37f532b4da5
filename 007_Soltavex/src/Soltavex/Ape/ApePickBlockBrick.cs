/*
 * Shows a labelled pick button in an expander and, on click, has the user select block instances
 * in Rhino, keeping the result in BrickInstance. Each picked object that is an InstanceObject is
 * kept as is; any other is looked up in the ApeObjectTable by its id and replaced by the block
 * that entry returns, or skipped if that fails. BrickInstance raises a change unless
 * suspendPropertyUpdate is set, which RefreshProperties uses to clear the list without notifying.
 */
using Eto.Forms;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape
{
    public class ApePickBlockBrick : EtoBrickBase<InstanceObject>
    {
        List<InstanceObject> tempInstance;
        public List<InstanceObject> BrickInstance
        {

            get => tempInstance;
            set
            {
                // A new list is taken only when it is not null and either it is empty or its
                // instances differ from the current ones. A list with the same instances in the
                // same order is ignored and raises no change.
                if (value != null && (tempInstance == null || value.Count == 0 || !tempInstance.SequenceEqual(value)))
                {
                    tempInstance = value;
                    if (!suspendPropertyUpdate) OnPropertyChanged();
                }
            }
        }

        public BlockInstancePickerBinder Binder { get; set; }
        /// <summary>
        /// While true, the BrickInstance setter still stores a new list but raises no change.
        /// </summary>
        private bool suspendPropertyUpdate { get; set; }


        public ApePickBlockBrick(BlockInstancePickerBinder binder)
        {
            this.Binder = binder;
            // Set on the field, so the binder's starting list skips the setter's check and raises
            // no change.
            tempInstance = binder.Value;

            Label label = new Label { Text = binder.Name };
            label.Style = "ApeLabel";
            Button viewButton = UIGeneralAssemblyMethods.GetButton(PromptMessages.etoPickBlock, false);
            viewButton.Click += getObjectClick;
            var header = UIGeneralAssemblyMethods.GetResponsiveHeader(label, viewButton);

            Content = new EtoExpander(header, null);
        }
        public void RefreshProperties()
        {
            suspendPropertyUpdate = true;
            // An empty list always passes the setter's check, even when the current list is
            // already empty, so this always replaces the list; the flag keeps it silent.
            BrickInstance = new List<InstanceObject>();
            suspendPropertyUpdate = false;
        }

        private void getObjectClick(object sender, EventArgs e)
        {

            GetObject go = new GetObject();

            go.GeometryFilter = Rhino.DocObjects.ObjectType.InstanceReference;
            go.SetCommandPrompt("Please select Block(s)");
            go.EnablePreSelect(false, true);
            go.AcceptEnterWhenDone(true);
            // A maximum of zero puts no upper limit on how many blocks can be picked; Enter ends
            // the pick.
            go.GetMultiple(0, 0);
            go.SubObjectSelect = false;

            if (go.Objects() != null)
            {
                List<InstanceObject> instances = new List<InstanceObject>();
                foreach (var objRef in go.Objects())
                {
                    InstanceObject instance = objRef.Object() as InstanceObject;
                    if (instance != null) instances.Add(instance);
                    else
                    {
                        try
                        {
                            // Reached for objects that are not InstanceObjects; if the lookup or
                            // GetBlock throws, the object is left out and picking carries on.
                            var b = ApeCommon.Data.Tables.ApeObjectTable.GetFromBlockId(objRef.ObjectId);
                            instances.Add(b.GetBlock());
                            continue;
                        }
                        catch { }
                    }

                }
                // Assigned through the property so the sequence check and change notification
                // both apply.
                BrickInstance = instances;
            }
        }
        /// <summary>
        /// Has the signature of a GetObject custom geometry filter; it passes an object only if it
        /// is an InstanceObject whose id is found in the ApeObjectTable.
        /// </summary>
        public static bool ApeBlockFilter(RhinoObject rhinoObject, GeometryBase geometryBase, ComponentIndex componentIndex)
        {
            var blk = rhinoObject as InstanceObject;
            if (blk == null) return false;

            return (ApeCommon.Data.Tables.ApeObjectTable.GetFromBlockId(blk.Id) != null);
        }
    }
}
