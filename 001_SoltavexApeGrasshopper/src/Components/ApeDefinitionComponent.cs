/*
 * A Grasshopper component that places an element definition, read from a Rhino block, at a plane
 * and adds that definition's inputs as extra input parameters after the fixed plane input. The
 * user picks a block from the context menu, its element is loaded and kept in `definition`, and
 * the input parameters are rebuilt from the element's inputs. Each solve copies the definition,
 * passes wired values into the copy through InputHelper, moves the copy's block geometry from
 * world XY onto the plane, and outputs the geometry and a wrapped element with its transform. A
 * restricted flag set during the solve withholds the geometry output and baking, and switches the
 * viewport preview to wireframes. The definition, the display-inputs toggle and the block name are
 * saved and restored through Write and Read.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using Soltavex.Ape.Grasshopper.Helpers;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.Outputs;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Grasshopper;
using GH_IO.Serialization;
using System.Collections;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino;
using ApeCommon.Elements;
using ApeCommon.MetaData;
using Rhino.Input.Custom;
using Rhino.Input;
using System.Drawing;
using System.Windows.Forms;

namespace Soltavex.Ape.Grasshopper.Components
{
	/// <summary>
	/// The variable-parameter hooks below all refuse to insert, create or remove parameters, so the
	/// input list changes only through ClearInputs and UpdateInputParams.
	/// </summary>
	public class ApeDefinitionComponent : GH_Component, IGH_VariableParameterComponent
	{
		/// <summary>
		/// Archive keys used by Write and Read; Write stores them only while a definition is set.
		/// </summary>
		private const string SERIALIZATION_KEY = "ElementBase";
		private const string DISPLAYINPUTS_KEY = "DisplayInputs";

		//Retain first parameter as the static inputs
		private const int STATIC_INPUTS_COUNT = 1;

		/// <summary>
		/// This fixed GUID is how Grasshopper matches saved instances to this component type, so
		/// changing it breaks existing files.
		/// </summary>
		public override Guid ComponentGuid => new Guid("85F3DF9F-FDA3-4F62-99FB-90F50E497221");
		protected override Bitmap Icon => Properties.Resources.release_forklift;

		/// <summary>
		/// The template element chosen by the user or read from the file; SolveInstance works only
		/// on copies of it.
		/// </summary>
		private GHElement definition;
		/// <summary>
		/// The copy built by the latest solve; it is what the Definition output wraps and what
		/// BakeGeometry adds to the document.
		/// </summary>
		private GHElement inSolveDefinition;
		/// <summary>
		/// Guards against attaching the handlers twice and against detaching handlers that were
		/// never attached.
		/// </summary>
		private bool eventsRegistered { get; set; }
		/// <summary>
		/// Block name used when baking, both to find an existing instance definition and to name a
		/// new one; Read restores this default when the key is absent.
		/// </summary>
		private string definitionName = "GHElement";

		//Filled while solving and used in DrawViewportMeshes
		private List<GeometryBase> previewGeometry = new List<GeometryBase>();
		/// <summary>
		/// When false, every parameter after the plane is removed and SolveInstance skips input
		/// processing, so the geometry comes from the unmodified copy.
		/// </summary>
		private bool displayInputs = true;

		public ApeDefinitionComponent() : base("Ape Place", "Ape PLC",
			"Adaptive Parts Environment Place (Ape Place) \nPlaces a full Ape definition with inputs/output",
			"Adaptive Parts", "Elements")
		{
		}

		/// <summary>
		/// Keeps parameter nicknames in step with the global full-names setting, and drops the
		/// handlers once the document unloads.
		/// </summary>
		private void RegisterEvents(GH_Document document)
		{
			if (!eventsRegistered)
			{
				CentralSettings.CanvasFullNamesChanged += CentralSettings_CanvasFullNamesChanged;
				document.ContextChanged += Document_ContextChanged;
				eventsRegistered = true;
			}
		}

		private void CentralSettings_CanvasFullNamesChanged()
		{
			UpdateParamNames();
		}

		/// <summary>
		/// Starts at STATIC_INPUTS_COUNT so the plane input keeps its "P" nickname.
		/// </summary>
		private void UpdateParamNames()
		{
			bool fullName = CentralSettings.CanvasFullNames;

			//Definition inputs
			for (int i = STATIC_INPUTS_COUNT; i < Params.Input.Count; i++)
			{
				SwapParamNickname(Params.Input[i], fullName);
			}

			//Outputs
			for (int i = 0; i < Params.Output.Count; i++)
			{
				SwapParamNickname(Params.Output[i], fullName);
			}
		}

		private void SwapParamNickname(IGH_Param gH_Param, bool fullName)
		{
			// Example: the name "Width" becomes nickname "W" when full names are off; an empty or
			// whitespace name becomes "_".
			gH_Param.NickName = fullName ? gH_Param.Name : string.IsNullOrWhiteSpace(gH_Param.Name) ? "_" : gH_Param.Name[0].ToString();
		}

		private void Document_ContextChanged(object sender, GH_DocContextEventArgs e)
		{
			// The static settings event would otherwise keep holding this component after its
			// document is gone.
			if (e.Context == GH_DocumentContext.Unloaded)
			{
				DeregisterEvents(e.Document);
			}
		}

		private void DeregisterEvents(GH_Document document)
		{
			if (eventsRegistered)
			{
				CentralSettings.CanvasFullNamesChanged -= CentralSettings_CanvasFullNamesChanged;
				document.ContextChanged -= Document_ContextChanged;
				eventsRegistered = false;
			}
		}

		public override void AddedToDocument(GH_Document document)
		{
			// When no canvas is active, no handlers are attached here.
			if (!eventsRegistered && Instances.ActiveCanvas != null)
			{
				RegisterEvents(document);
			}
			base.AddedToDocument(document);
		}

		public override void RemovedFromDocument(GH_Document document)
		{
			DeregisterEvents(document);
			base.RemovedFromDocument(document);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// Cleared on every solve and set again below if a check fails; BakeGeometry and
			// DrawViewportMeshes both read it.
			runRestricted = false;
			if (definition == null)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No A.P.E. definition defined for this component");
				return;
			}

			// True when any parameter after the plane has a wire; only then is the copy also
			// passed through MakeUnique.
			bool hasInputs = HasInputs();
			if(hasInputs)
			{
				inSolveDefinition = definition.Copy().MakeUnique() as GHElement;
			} else
			{
				inSolveDefinition = definition.Copy() as GHElement;
			}

			//Location input
			Plane locationPlane = Plane.WorldXY;
			DA.GetData(0, ref locationPlane);

			// The license and authorization checks only warn and set runRestricted; the inputs are
			// still applied to the copy.
			if (displayInputs)
			{
				if (hasInputs && !InputHelper.HasLicense())
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "To change the inputs of ape definitions you need a 'Creator' or 'Designer' license");
					runRestricted = true;
				}

				if (!inSolveDefinition.IsAuthenticated())
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Current user is not authorized to edit this ape definition");
					runRestricted = true;
				}

				//Input parameters
				for (int i = 0; i < definition.Inputs.Count; i++)
				{
					if (definition.Inputs[i].LoadState != GHComponentLoadState.Loaded)
					{
						continue;
					}

					switch (definition.Inputs[i].ParamAccess)
					{
						case GH_ParamAccess.item:
							object item = null;
							DA.GetData(i + STATIC_INPUTS_COUNT, ref item);
							InputHelper.ProcessInput(this, inSolveDefinition, item, i, STATIC_INPUTS_COUNT);
							break;

						case GH_ParamAccess.list:
							InputHelper.ProcessInputList(this, DA, inSolveDefinition, i, STATIC_INPUTS_COUNT);
							break;

						case GH_ParamAccess.tree:
							// Tree access only raises an error; the remaining inputs and the
							// geometry are still processed.
							AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Tree input not supported, please remove '{Params.Input[i].Name}' input");
							break;

						default:
							break;
					}
				}
			}

			//Geometry
			inSolveDefinition.GetGeometryForBlock(RhinoDoc.ActiveDoc, out List<GeometryBase> geometries, out List<ObjectAttributes> _);
			Transform moveTransform = Transform.PlaneToPlane(Plane.WorldXY, locationPlane);
			foreach (GeometryBase geometryBase in geometries)
			{
				geometryBase.Transform(moveTransform);
			}

			// When restricted, output 0 stays empty, but the geometry is still collected so
			// DrawViewportMeshes can show it as wires.
			if (!runRestricted)
			{
				DA.SetDataList(0, geometries);
				previewGeometry.AddRange(geometries);
			} else
			{
				previewGeometry.AddRange(geometries);
			}

			//Output definition
			DA.SetData(1, new ApeGeometryObjectGoo(new ApeGeometryElementObject { ElementObject = new ApeGHElementObject {Element = inSolveDefinition, Transform = moveTransform } }));
		}

		public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
		{
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Select A.P.E. Block", Menu_SelectClicked);
			// The check mark mirrors displayInputs.
			Menu_AppendItem(menu, "Display Inputs", Menu_DisplayInputsClicked, true, displayInputs);

			base.AppendAdditionalMenuItems(menu);
		}

		private void Menu_DisplayInputsClicked(object sender, EventArgs e)
		{
			if (!(sender is ToolStripMenuItem item))
			{
				return;
			}

			// The undo record is taken before the toggle. Turning inputs off removes them and
			// re-solves; turning them on rebuilds them, and UpdateInputParams then expires the
			// solution itself.
			RecordUndoEvent("InputDisplay");
			displayInputs = !displayInputs;

			if(!displayInputs)
			{
				ClearInputs();
				ExpireSolution(true);
			} else if (definition != null)
			{
				UpdateInputParams();
			}
		}

		private void Menu_SelectClicked(object sender, EventArgs e)
		{
			// The out value shadows the field; the field is assigned only after the element has
			// loaded.
			GHElement elementFound = SelectApeElement(out string definitionName);
			if (elementFound == null)
			{
				return;
			}

			// Nothing happens unless the returned object differs by reference from the current
			// definition.
			if (elementFound != definition)
			{
				try
				{
					// A thrown load error is only logged. Loaded is then checked again, so a
					// thrown error and a silent failure both end here and keep the previous
					// definition.
					if(!elementFound.Loaded)
					{
						elementFound.LoadComponents(true);
					}
				} catch (Exception ex)
				{
					Serilog.Log.Error($"Failed to properly load element {elementFound} because of: {ex.Message}");
				}

				if(!elementFound.Loaded)
				{
					Serilog.Log.Error($"Failed to load inputs for definition {elementFound.Id}");
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to load inputs for definition {elementFound.Id}");
					return;
				}

				definition = elementFound;
				this.definitionName = definitionName;

				//Update params
				UpdateInputParams(displayInputs);

				//Recompute the objects
				if(!displayInputs)
				{ 
					ClearInputs();
				}
				// UpdateInputParams above skipped its own expire because it was given
				// displayInputs; this call re-solves in both cases.
				ExpireSolution(true);
				ClearRuntimeMessages();
			}
		}

		private GHElement SelectApeElement(out string definitionName)
		{
			definitionName = null;
			GetObject go = new GetObject();
			// The filter accepts only block instances whose definition yields a GHElement, so no
			// other object can be picked.
			go.SetCustomGeometryFilter((RhinoObject o, GeometryBase g, ComponentIndex ci) =>
			{
				if (o is InstanceObject ib)
				{
					if (TryReadFromInstance(ib, out GHElement _))
					{
						return true;
					}
				}

				return false;
			});

			go.SetCommandPrompt("Please select Adaptive Parts Block");
			go.EnablePreSelect(true, true);
			go.AcceptEnterWhenDone(true);
			go.Get();

			go.SubObjectSelect = false;
			GetResult result = go.Result();
			// Cancelling or finishing without a pick returns null and leaves the component
			// unchanged.
			if (result != GetResult.Object)
			{
				return null;
			}

			if (go.Object(0).Object() is InstanceObject ie)
			{
				// This block name becomes definitionName, which baking uses to look up or name the
				// block.
				definitionName = ie.InstanceDefinition.Name;
				if (TryReadFromInstance(ie, out GHElement element))
				{
					return element;
				}
			}

			return null;
		}

		private bool TryReadFromInstance(InstanceObject instance, out GHElement element)
		{
			element = null;
			// GetFromBlock returns the base type; the as-cast gives null for any other element
			// kind.
			element = ElementBase.GetFromBlock(instance.InstanceDefinition) as GHElement;
			
			if(element == null)
			{
				return false;
			}

			return true;
		}

		private void ClearInputs()
		{
			// Removes every parameter after the plane input; the emit/sync pair around the removal
			// is the Grasshopper pattern for changing a parameter list while keeping existing
			// connections consistent.
			GH_ComponentParamServer.IGH_SyncObject sync = Params.EmitSyncObject();

			Params.Input.RemoveRange(STATIC_INPUTS_COUNT, (Params.Input.Count - STATIC_INPUTS_COUNT));
			Params.Sync(sync);
			Params.OnParametersChanged();
		}

		/// <summary>
		/// Menu_SelectClicked passes false when inputs are hidden and then expires the solution
		/// itself.
		/// </summary>
		private void UpdateInputParams(bool refresh = true)
		{
			ClearInputs();
			//Update input parameters
			for (int i = 0; i < definition.Inputs.Count; i++)
			{
				GHInputBase defInputBase = definition.Inputs[i];
				// Inputs that failed to load get an optional placeholder parameter so they keep their
				// index, and later parameters are registered at i + STATIC_INPUTS_COUNT.
				if (defInputBase.LoadState != GHComponentLoadState.Loaded)
				{
					Serilog.Log.Error($"Failed to load input '{defInputBase.Name}' for definition {definition.Id}");
					Params.RegisterInputParam(new Param_GenericObject { Name = defInputBase.Name, NickName = defInputBase.Name, Optional = true }, i + STATIC_INPUTS_COUNT);
					Params.OnParametersChanged();
				}
				else
				{
					IGH_Param parameter = InputHelper.ConvertDefinitionInput(defInputBase);

					if (parameter != null)
					{
						Params.RegisterInputParam(parameter, i + STATIC_INPUTS_COUNT);
						Params.OnParametersChanged();
					}
				}
			}

			//Expire the solution
			if (refresh)
			{
				ExpireSolution(true);
			}
		}

		private bool HasInputs()
		{
			// Skip(1) passes over the plane. A wired placeholder for an input that failed to load
			// also counts.
			return Params.Input.Skip(1).Where(p => p.SourceCount > 0).Any();
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddPlaneParameter("Plane", "P", "Plane to orient the ape definition to", GH_ParamAccess.item);
			// An unwired plane leaves WorldXY, the default set in SolveInstance.
			pManager[0].Optional = true;
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			// Output 0 is the geometry list and output 1 the definition; BakeGeometry reads
			// Params.Output[1] by that index.
			pManager.AddGeometryParameter("Output", "O", "", GH_ParamAccess.list);

			pManager.AddParameter(new ApeGeometryObjectParam(Category, SubCategory), "Definition", "D", "Loaded A.P.E. definition", GH_ParamAccess.item);
		}

		public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, new ObjectAttributes(), obj_ids);

		private bool runRestricted;
		public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
		{
			// A restricted solve blocks baking entirely, not just the geometry output.
			if (runRestricted)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Can not bake ape objects without a proper license.");
				return;
			}

			IGH_Param outputParameter = Params.Output[1];
			if (outputParameter == null)
			{
				return;
			}

			bool hasInputs = HasInputs();

			// Only ApeGeometryObjectGoo items from the Definition output are baked; other data
			// types are ignored.
			IEnumerable<ApeGeometryObjectGoo> outputData = outputParameter.VolatileData.AllData(true).OfType<ApeGeometryObjectGoo>();
			foreach (ApeGeometryObjectGoo elementObject in outputData)
			{
				if (elementObject.Value is ApeGeometryElementObject data)
				{
					GHElement elementToBake = data.ElementObject.Element;
					Guid objectId = Guid.Empty;
					// With wired inputs a new block is always added and the element made unique
					// afterwards. Without them, an existing block named definitionName is reused.
					// Example: baking an unwired component twice gives two instances of one block.
					if (hasInputs)
					{
						objectId = elementToBake.AddToDocument(doc, data.ElementObject.Transform, att, definitionName);
						//Ensure the definition is unique
						elementToBake.MakeUnique();
					} else
					{
						InstanceDefinition definition = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(definitionName);
						if(definition == null)
						{
							objectId = elementToBake.AddToDocument(doc, data.ElementObject.Transform, att, definitionName);
							//Ensure the definition is unique
							elementToBake.MakeUnique();
						} else
						{
							objectId = RhinoDoc.ActiveDoc.Objects.AddInstanceObject(definition.Index, data.ElementObject.Transform);
						}
					}

					// Metadata is attached only when the new object is a block instance and the
					// element has a GHMetaDataOutput.
					InstanceObject instanceObject = doc.Objects.FindId(objectId) as InstanceObject;
					if(instanceObject != null)
					{
						GHMetaDataOutput metaDataOutput = elementToBake.MetaDataOutput as GHMetaDataOutput;
						if(metaDataOutput != null)
						{
							ApeMetaDataTable metaDataTable = new ApeMetaDataTable(metaDataOutput.ReadValues());
							metaDataTable.AddInformationTo(instanceObject);
						}
					}
				}
			}
		}

		/// <summary>
		/// Wire color used by DrawViewportMeshes for the restricted preview.
		/// </summary>
		public static Color previewColor { get; } = Color.FromArgb(100, 149, 237);
		public override bool Write(GH_IWriter writer)
		{
			if (definition != null)
			{
				// Written with ConvertToBytes2. Read tries CreateFromBytes first and falls back to
				// CreateFromBytes2 if that throws.
				writer.SetByteArray(SERIALIZATION_KEY, ElementBase.ConvertToBytes2(definition));
				writer.SetBoolean(DISPLAYINPUTS_KEY, displayInputs);
				writer.SetString(nameof(definitionName), definitionName);
			}

			return base.Write(writer);
		}

		public override bool Read(GH_IReader reader)
		{
			if (reader.FindItem(SERIALIZATION_KEY) != null)
			{
				try
				{
					definition = ElementBase.CreateFromBytes(reader.GetByteArray(SERIALIZATION_KEY)) as GHElement;
				} catch
				{
					definition = ElementBase.CreateFromBytes2(reader.GetByteArray(SERIALIZATION_KEY)) as GHElement;
				}
			}

			// When the key is absent, displayInputs keeps its current value.
			reader.TryGetBoolean(DISPLAYINPUTS_KEY, ref displayInputs);
			if (!reader.TryGetString(nameof(definitionName), ref definitionName))
			{
				definitionName = "GHElement";
			}

			return base.Read(reader);
		}

		public bool CanInsertParameter(GH_ParameterSide side, int index)
		{
			return false;
		}

		public bool CanRemoveParameter(GH_ParameterSide side, int index)
		{
			return false;
		}

		public IGH_Param CreateParameter(GH_ParameterSide side, int index)
		{
			return null;
		}

		public bool DestroyParameter(GH_ParameterSide side, int index)
		{
			return false;
		}

		public void VariableParameterMaintenance()
		{
		}

		/// <summary>
		/// SolveInstance appends to the preview list on every iteration, so without this clear,
		/// geometry would pile up across solves.
		/// </summary>
		protected override void BeforeSolveInstance()
		{
			//Clear the preview geometry
			previewGeometry.Clear();
		}

		private BoundingBox _clippingBox = BoundingBox.Empty;
		/// <summary>
		/// The box is the union of the fast bounding boxes of all preview geometry, and it stays
		/// Empty when there is none.
		/// </summary>
		protected override void AfterSolveInstance()
		{
			//Update the clipping box
			_clippingBox = BoundingBox.Empty;
			foreach (GeometryBase geometry in previewGeometry)
			{
				_clippingBox.Union(geometry.GetBoundingBox(accurate: false));
			}
		}

		public override BoundingBox ClippingBox => _clippingBox;

		public override void DrawViewportMeshes(IGH_PreviewArgs args)
		{
			base.DrawViewportMeshes(args);

			// When unrestricted, the base call previews the outputs. When restricted, output 0 is
			// empty, so curves, breps and meshes are drawn here as wires and any other geometry
			// type is not drawn.
			if (runRestricted)
			{
				foreach (GeometryBase geometry in previewGeometry)
				{
					switch (geometry)
					{
						case Curve curve:
							args.Display.DrawCurve(curve, previewColor);
							break;
						case Brep brep:
							args.Display.DrawBrepWires(brep, previewColor);
							break;
						case Mesh mesh:
							args.Display.DrawMeshWires(mesh, previewColor);
							break;
						default:
							break;
					}
				}
			}
		}
	}
}
