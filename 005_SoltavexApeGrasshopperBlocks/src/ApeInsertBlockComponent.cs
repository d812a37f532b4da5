/*
 * Turns a list of block names and placement planes into block geometry objects, and on bake
 * inserts block instances into the active Rhino document. In Embedded mode the definitions come
 * from the active document. In Linked mode they are read from a .3dm file given on an extra input
 * and are added to, or overwrite, the same-named definitions in the active document. SolveInstance
 * fills instanceDefs and transforms as index-aligned lists that BakeGeometry later reads, so a
 * bake uses whatever the last solve left there. A context-menu toggle switches the mode, updates
 * the message and adds or removes the path input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Soltavex.Ape.Grasshopper.Blocks.Resources;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using static Soltavex.Ape.RhinoUtils.Extensions.File3dmExtension;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Grasshopper.Kernel.Types;
using Rhino.FileIO;
using Grasshopper.Kernel.Parameters;

namespace Soltavex.Ape.Grasshopper.Blocks
{
    public class ApeInsertBlockComponent : GH_Component
    {
        /// <summary>
        /// Holds the string read from the extra input in Linked mode; it is passed to File3dm.Read
        /// as a file path.
        /// </summary>
        string fPath;
        /// <summary>
        /// SolveInstance gives geometries and attributes a new list for each block, so each output
        /// object keeps its own pair; after a solve they hold the last block's lists.
        /// </summary>
        private List<GeometryBase> geometries = new List<GeometryBase>();
        private List<ObjectAttributes> attributes = new List<ObjectAttributes>();
        private List<BlockGeometryObjectGoo> blocks = new List<BlockGeometryObjectGoo>();
        /// <summary>
        /// instanceDefs and transforms are the state shared with BakeGeometry: entry i of each
        /// belongs to the same found block.
        /// </summary>
        private List<InstanceDefinition> instanceDefs = new List<InstanceDefinition>();
        private List<Transform> transforms = new List<Transform>();

        /// <summary>
        /// This input is registered only while the component is in Linked mode.
        /// </summary>
        private Param_String folderPath = new Param_String
        {
            Name = "Folder Path",
            NickName = "Path",
            Description = "Set Folder Path to import Blocks from"
        };

        // Specific Menus
        public enum toggleState
        {
            Embedded,
            Linked,
        }

        public toggleState m_state;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Initializes a new instance of the ApeInsertBlockComponent class.
        /// </summary>
        public ApeInsertBlockComponent() : base("Insert Block", "Ins Block", "Insert Block Geometry Object on Bake", "Adaptive Parts", "Blocks")
        {
            // Starts Embedded, which matches the registered inputs, since the path input is not
            // added here.
            state = toggleState.Embedded;
            base.Message = "Embedded";
        }

        public toggleState state
        {
            get { return m_state; }
            set
            {
                m_state = value;
            }
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // The checked flag of each item shows which mode is current; both items stay enabled.
            GH_DocumentObject.Menu_AppendItem(menu, "Embedded", new EventHandler(makeEmbedded), true, state == toggleState.Embedded).ToolTipText = "When checked, the component will insert blocks present in this document";
            GH_DocumentObject.Menu_AppendItem(menu, "Linked", new EventHandler(makeLinked), true, state == toggleState.Linked).ToolTipText = "When checked, the component will import blocks from the other files";
        }

        private void makeEmbedded(object sender, EventArgs e)
        {
            RecordUndoEvent("Embedded");
            state = toggleState.Embedded;
            UpdateMenu();
            // Dropping the path input returns the inputs to names and planes only.
            Params.UnregisterInputParameter(folderPath);
            // Expiring with true recomputes the solution under the new mode right away.
            ExpireSolution(true);
        }

        private void makeLinked(object sender, EventArgs e)
        {
            RecordUndoEvent("Linked");
            state = toggleState.Linked;
            UpdateMenu();
            // SolveInstance reads this input by index 2 in Linked mode.
            Params.RegisterInputParam(folderPath, 5);
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        private void UpdateMenu()
        {
            // Only the message label under the component changes here; the menu items are rebuilt
            // from state whenever the menu opens.
            if (state == toggleState.Embedded)
            {
                base.Message = "Embedded";
                return;
            }
            if (state == toggleState.Linked)
            {
                base.Message = "Linked";
            }
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddTextParameter("Name", "N", "Block Name", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Block Origin", "O", "Base Plane", GH_ParamAccess.list, Plane.WorldXY);
            // When planes are left unconnected, GetDataList yields the single WorldXY default.
            pManager[1].Optional = true; // Plane is Optional because we default to World XY plane
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs a list of the custom block goo, one per processed name.
            pManager.AddParameter(new BlockGeometryObjectParam(this.Category, this.SubCategory), "Block", "B", "Block Object", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            // INITIATE VARIABLES.
            List<string> blockNames = new List<string>();
            List<Plane> planes = new List<Plane>();
            // transforms and blocks are reset on every solve so results from earlier runs do not
            // accumulate.
            transforms = new List<Transform>();
            blocks = new List<BlockGeometryObjectGoo>();
            if (!DA.GetDataList(0, blockNames)) { return; }
            if (!DA.GetDataList(1, planes)) { return; }
            // The padding appends as many WorldXY planes as there are names. For example, 3 names
            // with 1 plane give [p, XY, XY, XY], so names 0 to 2 use p, XY and XY.
            if (blockNames.Count != planes.Count)
            {//fill with WorldXY planes
                for (int i = 0; i < blockNames.Count; i++)
                {
                    planes.Add(Plane.WorldXY);
                }
            }

            // One transform is made per plane, which can be more than there are names after
            // padding; bake only reads as many as there are found definitions.
            foreach (Plane pln in planes)
            {
                Transform transform = Transform.PlaneToPlane(Plane.WorldXY, pln);//for block object           
                transforms.Add(transform);
            }

            instanceDefs = new List<InstanceDefinition>();

            #region embedded
            //LOAD BLOCKS FROM THE ACTIVEDOC
            if (state == toggleState.Embedded)
            {
                for (int i = 0; i < blockNames.Count; i++)
                {
                    //reset attribs and gometry lists
                    geometries = new List<GeometryBase>();
                    attributes = new List<ObjectAttributes>();

                    //create block geo object
                    InstanceDefinition instanceDef = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(blockNames[i]);
                    // Example: names [A, B, C] with B missing give transforms [tA, tB, tC]. At B,
                    // instanceDefs.Count is 1, so tB is removed, leaving [tA, tC] to match [A, C].
                    if (instanceDef == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Block '" + blockNames[i] + "' could not be found.");
                        // Bake pairs each found definition with its own plane's transform.
                        transforms.RemoveAt(instanceDefs.Count);
                    }
                    else
                    {
                        instanceDefs.Add(instanceDef);
                        RhinoObject[] objs = instanceDef.GetObjects();

                        //Collect Geometry and Atrribs in lists
                        if (objs.Count() > 0)
                        {
                            foreach (RhinoObject obj in objs)
                            {
                                // Duplicating keeps the later transform from moving the
                                // definition's own objects in the document.
                                attributes.Add(obj.Attributes.Duplicate());
                                geometries.Add(obj.Geometry.Duplicate());
                            }
                        }

                        //transform geometry based on plane
                        Transform transform = Transform.PlaneToPlane(Plane.WorldXY, planes[i]);
                        // The same world-to-plane mapping used for baking places the preview
                        // copies, so output geometry matches where instances will land.
                        foreach (GeometryBase geo in geometries)
                        {
                            geo.Transform(transform);
                        }
                    }

                    // In Embedded mode an output object is built even for a missing block,
                    // carrying its name and plane with empty geometry and attribute lists.
                    BlockGeometryObjectGoo geoObject = new BlockGeometryObjectGoo(new BlockGeometryObject
                    {
                        BlockAttributes = attributes,
                        BlockGeometry = geometries,
                        BlockName = blockNames[i],
                        BlockPlane = planes[i]
                    });
                    blocks.Add(geoObject);
                }
            }
            #endregion

            #region link
            if (state == toggleState.Linked)
            {
                // Without a path, the method returns before setting the output; blocks and
                // instanceDefs have already been emptied, so a bake inserts nothing.
                if (!DA.GetData(2, ref fPath)) return;
                File3dm file = File3dm.Read(fPath);
                // File3dm.Read returns null when the file cannot be read.
                if (file == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "File '" + fPath + "' could not be read."); return; }
                for (int i = 0; i < blockNames.Count; i++)
                {
                    // create block geo object
                    geometries = new List<GeometryBase>();
                    attributes = new List<ObjectAttributes>();

                    InstanceDefinitionGeometry instance = file.AllInstanceDefinitions.FindName(blockNames[i]);
                    // A missing block drops its transform the same way as in Embedded mode, but
                    // continue also skips its output object, so here the output list can be
                    // shorter than the names list.
                    if (instance == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Block '" + blockNames[i] + "' could not be found."); transforms.RemoveAt(instanceDefs.Count); continue; }

                    Guid[] guids = instance.GetObjectIds();

                    foreach (Guid guid in guids)
                    {
                        File3dmObject obj = file.Objects.FindId(guid);
                        attributes.Add(file.CopyAttributesFromFile3dmRhinoObject(RhinoDoc.ActiveDoc, obj, true));
                        // The file object's geometry is used as returned, without a duplicate, and
                        // is transformed in place further down.
                        geometries.Add(obj.Geometry);
                    }

                    // The definition holds the file's geometry as it is (bake places it on the plane); one
                    // already in the document under that name takes the file's geometry again.
                    InstanceDefinition instanceDef = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(blockNames[i]);
                    // The definition is created with its base point at the world origin, which is
                    // what the WorldXY-to-plane transform at bake assumes.
                    if (instanceDef == null) RhinoDoc.ActiveDoc.InstanceDefinitions.Add(blockNames[i], "", Point3d.Origin, geometries, attributes);
                    else RhinoDoc.ActiveDoc.InstanceDefinitions.ModifyGeometry(instanceDef.Index, geometries, attributes);
                    // Re-finding gets the definition object in both branches, because the value
                    // returned by Add is not kept.
                    instanceDef = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(blockNames[i]);

                    //transform geometry based on plane
                    Transform transform = Transform.PlaneToPlane(Plane.WorldXY, planes[i]);
                    foreach (GeometryBase geo in geometries)
                    {
                        geo.Transform(transform);
                    }
                    // Appended only after the block is found, so its position equals the
                    // instanceDefs.Count used by RemoveAt for missing blocks.
                    instanceDefs.Add(instanceDef);
                    //add contents to objects

                    BlockGeometryObjectGoo geoObject = new BlockGeometryObjectGoo(new BlockGeometryObject
                    {
                        BlockAttributes = attributes,
                        BlockGeometry = geometries,
                        BlockName = blockNames[i],
                        BlockPlane = planes[i]
                    });
                    blocks.Add(geoObject);
                }
            }
            #endregion
            DA.SetDataList(0, blocks);
        }

        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            // The loop count comes from instanceDefs, and each definition is paired with the
            // transform at the same index; instances go into RhinoDoc.ActiveDoc.
            for (int i = 0; i < instanceDefs.Count; i++)
            {
                RhinoDoc.ActiveDoc.Objects.AddInstanceObject(instanceDefs[i].Index, transforms[i]);
            }
        }

        public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        {
            // Delegates to the attribute overload with fresh default attributes.
            this.BakeGeometry(doc, new ObjectAttributes(), obj_ids);
        }

        protected override System.Drawing.Bitmap Icon => insert;
        /// <summary>
        /// This GUID must stay fixed so that saved Grasshopper files still find this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("0E6CFB31-E24B-4353-A73B-D3F8682BD544");
    }
}
