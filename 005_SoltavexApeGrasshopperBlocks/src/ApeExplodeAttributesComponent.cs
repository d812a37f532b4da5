/*
 * Reads a Rhino object's attributes and splits them into separate outputs. The attributes come
 * either straight from a wrapped ObjectAttributes value or from the active document object that a
 * referenced geometry points to. Properties whose source is the layer, the object or the material
 * are looked up in the active document's layer and material tables. So the colour, material, plot
 * colour and plot weight outputs are the values in effect, not the raw attribute fields.
 */
using System;
using System.Collections.Generic;
using static Soltavex.Ape.Grasshopper.Blocks.Resources;
using Rhino;
using Rhino.DocObjects;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Soltavex.Ape.Grasshopper.Blocks
{
    public class ApeExplodeAttributesComponent : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ApeExplodeAttributesComponent class.
        /// </summary>
        public ApeExplodeAttributesComponent() : base("Explode Attributes", "Exp Attr", "Explode Attributes", "Adaptive Parts", "Blocks") { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Item access makes SolveInstance run once per incoming item, and the generic type
            // accepts any goo, which SolveInstance then sorts into wrapped attributes or
            // referenced geometry.
            pManager.AddGenericParameter("Attributes", "A", "The RhinoObject or ObjectAttributes to expand", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // SolveInstance sets every output by its name string, so renaming an output here means
            // changing the matching SetData call too.
            pManager.Register_StringParam("Name", "N", "the object name" );
            pManager.Register_StringParam("Layer Name", "L", "The name of the layer the object is on");
            pManager.AddTextParameter("Layer Full Path", "FP", "The full path of the layer the object is on", GH_ParamAccess.item);
            pManager.Register_ColourParam("Color", "C", "The object's display color" );
            pManager.Register_StringParam("Material Name", "M", "The name of the object's render material");
            pManager.Register_StringParam("Linetype Name", "LT", "The name of the object's linetype");
            pManager.Register_IntegerParam("Group Indices", "GI", "The indices of the groups to which each object belongs", GH_ParamAccess.list);
            pManager.AddNumberParameter("Plot Weight", "PW", "The object plot weight in mm", GH_ParamAccess.item);
            pManager.AddColourParameter("Plot Color", "PC", "The object plot color", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Visibility", "V", "True if the object is visible, false if it's hidden", GH_ParamAccess.item);
            // Keys and values come out as two lists of equal length, and entry i of one belongs to
            // entry i of the other.
            pManager.AddTextParameter("UserData Keys", "UK", "The keys for user data attached to the object attributes", GH_ParamAccess.list);
            pManager.AddTextParameter("UserData Values", "UV", "The values of user data attached to the object attributes", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            // Initiate Vars
            IGH_Goo objAtt = null;
            // With no input, only Group Indices is set, to null, and every other output stays
            // empty.
            if (!DA.GetData("Attributes", ref objAtt)) { DA.SetDataList("Group Indices", null); return; }
            // The object lookup and all the layer, material and linetype tables below come from
            // the active document.
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            #region Code

            // if object attributes, we can select them directly. If not select it from doc
            GH_ObjectWrapper objWrap = objAtt as GH_ObjectWrapper;
            // Starts as fresh default attributes, so an input that is neither wrapped attributes
            // nor geometric goo falls through both branches and the defaults are reported instead
            // of nothing.
            ObjectAttributes objAttribute = new ObjectAttributes();
            if (objWrap?.Value is ObjectAttributes) objAttribute = (objWrap.Value as ObjectAttributes);
            else
            {
                IGH_GeometricGoo geo = objAtt as IGH_GeometricGoo;
                if (geo != null)
                {
                    Guid guid = geo.ReferenceID; 
                    // Find returns null when no document object has this ID, and the
                    // null-conditional then leaves objAttribute null.
                    objAttribute = doc.Objects.Find(guid)?.Attributes;
                }
            }
            // Returning here leaves every output unset.
            if (objAttribute == null) return;

            //get layer
            Layer layer = doc.Layers[objAttribute.LayerIndex];
           
            //get material
            Material mat = new Material();
            // A parent material source is treated like a layer source, using the layer's render
            // material; any other source keeps the default Material.
            if (objAttribute.MaterialSource == ObjectMaterialSource.MaterialFromParent || objAttribute.MaterialSource == ObjectMaterialSource.MaterialFromLayer) mat = doc.Materials[layer.RenderMaterialIndex];
            if (objAttribute.MaterialSource == ObjectMaterialSource.MaterialFromObject) mat = doc.Materials[objAttribute.MaterialIndex];

            //get color
            System.Drawing.Color col;
            // The material must be resolved first, because ColorFromMaterial reads its diffuse
            // colour; parent and any other colour source fall to black.
            switch (objAttribute.ColorSource)
            {
                case ObjectColorSource.ColorFromLayer: col = layer.Color; break;
                case ObjectColorSource.ColorFromObject: col = objAttribute.ObjectColor; break;
                case ObjectColorSource.ColorFromMaterial: col = mat.DiffuseColor; break;
                default: col = System.Drawing.Color.Black; break;
            }
            
            //Plot Color
            System.Drawing.Color plotcol = objAttribute.PlotColorSource == ObjectPlotColorSource.PlotColorFromObject ? objAttribute.PlotColor
                : objAttribute.PlotColorSource == ObjectPlotColorSource.PlotColorFromLayer ? layer.PlotColor : System.Drawing.Color.Black;

            //plot weight
            double plotweight = 0;
            // Plot weight stays 0 for any source other than layer or object.
            switch (objAttribute.PlotWeightSource)
            {
                case ObjectPlotWeightSource.PlotWeightFromLayer:
                    plotweight = layer.PlotWeight; break;
                case ObjectPlotWeightSource.PlotWeightFromObject:
                    plotweight = objAttribute.PlotWeight; break;
                default: break;
            }
            
            //UserData
            List<string> userDataKeys = new List<string>();
            List<string> userDataValues = new List<string>();
            userDataKeys.AddRange(objAttribute.GetUserStrings().AllKeys);
            foreach (string key in userDataKeys)
            {
                // Only the first value stored under each key is taken, so there is exactly one
                // value per key and the two lists stay index-aligned.
                userDataValues.Add(objAttribute.GetUserStrings().GetValues(key)[0]);
            }
            
            //Set Output
            DA.SetData("Name", objAttribute.Name);
            DA.SetData("Layer Name", layer.Name);
            DA.SetData("Layer Full Path", layer.FullPath);
            DA.SetData("Color", col);
            DA.SetData("Material Name", mat.Name);

            // "Continuous" is reported when the linetype lookup throws, for example for an index
            // outside the table; the empty catch swallows any exception.
            string linetypeName = "Continuous";
            try
            {
                linetypeName = doc.Linetypes[objAttribute.LinetypeIndex].Name;
            }
            catch
            {
            }
            DA.SetData("Linetype Name", linetypeName);
            // The group list has list access, so an object in no groups gives an empty list.
            DA.SetDataList("Group Indices", objAttribute.GetGroupList());
            DA.SetData("Plot Weight", plotweight);
            DA.SetData("Plot Color", plotcol);
            DA.SetData("Visibility", objAttribute.Visible);
            DA.SetDataList("UserData Keys", userDataKeys);
            DA.SetDataList("UserData Values", userDataValues);

            #endregion
        }

        /// <summary>
        /// This GUID identifies the component in saved Grasshopper files and must stay fixed for
        /// them to reopen it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B6EB6E1E-91A0-4C3F-B168-F5334E518B97");

        protected override System.Drawing.Bitmap Icon => explodeAttr;
    }
}
