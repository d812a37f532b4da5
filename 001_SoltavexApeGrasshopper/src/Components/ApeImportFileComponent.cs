/*
 * Loads an Ape part file picked from the component menu or restored from a saved document, builds
 * Grasshopper inputs from the element's inputs, and outputs the element's geometry oriented to a
 * plane. Input 0 is always the optional plane, and element input i sits at parameter i + 1.
 * Element is the shared state: the import menu and Read set it, Write saves it as bytes, and
 * SolveInstance replaces it with a copy holding the wired data when the license and authorization
 * checks allow. CheckValidityOfGHElement decides whether the inputs are built or cleared, and it
 * can set a flag that stops input data from being applied.
 */
using ApeCommon.ApeIO;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using Soltavex.Ape.Grasshopper.Properties;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Components;

public class ApeImportFileComponent : GH_Component, IGH_VariableParameterComponent {
    /// <summary>
    /// Null until a file is imported or a document is read. SolveInstance then checks it before
    /// doing anything else.
    /// </summary>
    private ElementBase Element { get; set; }
    public override Guid ComponentGuid => new("3889CCCB-627B-4A03-B173-930D9A665666");

    private bool displayInputs;
    /// <summary>
    /// Recomputed from the license check at the start of each solve and passed on to geometry
    /// creation, so an earlier solve never leaves it set.
    /// </summary>
    private bool runRestricted;
    /// <summary>
    /// Guards both RegisterEvents and DeregisterEvents, so the handlers are attached at most once
    /// and detached only when attached.
    /// </summary>
    private bool eventsRegistered;
    /// <summary>
    /// Set by CheckValidityOfGHElement when the element is not authenticated. While true,
    /// SolveInstance adds a warning and does not apply input data.
    /// </summary>
    private bool unauthorized = false;

    protected override Bitmap Icon => Resources.ghIcon_Import;
    /// <summary>
    /// Write and Read must use this same key, or a saved element is not found when the document is
    /// reopened.
    /// </summary>
    private const string SERIALZATION_KEY = "ElementBase";

    public ApeImportFileComponent()
      : base("Ape Import", "Ape IM", "Adaptive Parts Environment Import (Ape Import) \n" +
          "Imports an Ape file (.apt) with inputs/output", "Adaptive Parts", "Elements") {
    }

    /// <summary>
    /// CanvasFullNamesChanged is a static event, so a subscription keeps this component reachable
    /// until it is removed again.
    /// </summary>
    private void RegisterEvents(GH_Document document) {
        if(!eventsRegistered) {
            CentralSettings.CanvasFullNamesChanged += CentralSettings_CanvasFullNamesChanged;
            document.ContextChanged += Document_ContextChanged;
            eventsRegistered = true;
        }
    }

    /// <summary>
    /// Only the Open context detaches the handlers. Other context changes leave them attached.
    /// </summary>
    private void Document_ContextChanged(object sender, GH_DocContextEventArgs e) {
        if(e.Context == GH_DocumentContext.Open) {
            DeregisterEvents(e.Document);
        }
    }

    /// <summary>
    /// Detaching before base removal drops the static event's reference to this instance.
    /// </summary>
    public override void RemovedFromDocument(GH_Document document) {
        DeregisterEvents(document);
        base.RemovedFromDocument(document);
    }

    private void DeregisterEvents(GH_Document document) {
        if(eventsRegistered) {
            CentralSettings.CanvasFullNamesChanged -= CentralSettings_CanvasFullNamesChanged;
            document.ContextChanged -= Document_ContextChanged;
            eventsRegistered = false;
        }
    }

    /// <summary>
    /// Handlers are attached only when a canvas is active. Without a canvas, nickname switching is
    /// not wired up.
    /// </summary>
    public override void AddedToDocument(GH_Document document) {
        if(!eventsRegistered && Instances.ActiveCanvas is not null) {
            RegisterEvents(document);
        }

        base.AddedToDocument(document);
    }

    // Variable parameter implementation
    public bool CanInsertParameter(GH_ParameterSide side, int index) => false;

    /// <summary>
    /// This method and the other interface members refuse every insert and remove, so users cannot
    /// change the parameters on the canvas. The inputs change only through UpdateInputs and
    /// ClearInputs.
    /// </summary>
    public bool CanRemoveParameter(GH_ParameterSide side, int index) => false;

    public IGH_Param CreateParameter(GH_ParameterSide side, int index) => null;

    public bool DestroyParameter(GH_ParameterSide side, int index) => false;

    public void VariableParameterMaintenance() {
    }
    // End of variable parameter implementation

    protected override void RegisterInputParams(GH_InputParamManager pManager) {
        pManager.AddPlaneParameter("Plane", "P", "Plane to orient the ape definition to", GH_ParamAccess.item);
        // When nothing is wired in, SolveInstance keeps Plane.WorldXY.
        pManager[0].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
        pManager.AddGeometryParameter("Element", "E", "Ape Definition from file", GH_ParamAccess.item);
    }

    // Initialize the menu additions
    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu) {
        Menu_AppendSeparator(menu);
        Menu_AppendItem(menu, "Import File", Menu_SelectImport);

        base.AppendAdditionalComponentMenuItems(menu);
    }

    // Click callback on the import file button
    void Menu_SelectImport(object sender, EventArgs e) {
        // Only a single existing .apt file is accepted. Cancelling the dialog or choosing a
        // missing path changes nothing.
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = "apt files (*.apt)|*.apt";
        dialog.MultiSelect = false;
        dialog.Title = "Please select the apt file to import";

        if (dialog.ShowOpenDialog()) {
            string path = dialog.FileName;
            if(File.Exists(path)) {
                // A null result is reported to the user, and the current element is kept.
                ApePartFile aptFile = ApePartFile.Read(path);

                if(aptFile is null) {
                    Dialogs.ShowMessage("Couldnt read given path", "Warning");
                    return;
                }

                ElementBase element = aptFile.ElementBase;

                // A failed load leaves the current element as it was.
                if(!element.Loaded) {
                    try {
                        element.Load();
                    } catch(Exception ex) {
                        Dialogs.ShowMessage("Couldnt load given part", "Warning");
                        Serilog.Log.Error(ex, "Element load Error");
                        return;
                    }
                }

                Element = element;

                // The output is renamed from the new element before the inputs are rebuilt or
                // cleared.
                UpdateOutput();

                // Non-GH elements always get their inputs rebuilt, which only clears them. A GH
                // element has its inputs cleared when the check fails on missing plugins or
                // untrusted scripts.
                if(Element is not GHElement ghElement || CheckValidityOfGHElement(ghElement)) {
                    UpdateInputs();
                } else {
                    ClearInputs();
                }

                Params.OnParametersChanged();
                // Expiring forces a new solve with the new element and its parameter layout.
                ExpireSolution(true);

                // This is reached when Load returned without throwing but the element still
                // reports that it is not loaded.
                if(!Element.Loaded) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to load definition {Element.Id}");
                }
            }
        }
    }

    private void ClearInputs() {
        // The sync object records the existing wires, and Sync reattaches them to the parameters
        // that remain. Removing from index 1 keeps the plane input; with only the plane present,
        // RemoveRange(1, 0) removes nothing.
        var syncObject = Params.EmitSyncObject();
        Params.Input.RemoveRange(1, Params.Input.Count - 1);
        Params.Sync(syncObject);
        Params.OnParametersChanged();
    }

    private void UpdateOutput() {
        // Falls back to the block name root when Name is blank. For a name such as "Door", the
        // nickname is "D" when full names are off; an empty name gives "_".
        string name = string.IsNullOrWhiteSpace(Element.Name) ? Element.GetBlockNameRoot() : Element.Name;
        bool useFullName = CentralSettings.CanvasFullNames;
        string nickName = !string.IsNullOrWhiteSpace(name) ? name[0].ToString() : "_";

        Params.Output[0].Name = name;
        Params.Output[0].NickName = useFullName ? name : nickName;
    }

    private void CentralSettings_CanvasFullNamesChanged() {
        UpdateParamNames();
    }

    private void UpdateParamNames() {
        bool useFullName = CentralSettings.CanvasFullNames;

        // The loop runs to Count - 1 and reads index i + 1, which skips the plane. With three
        // inputs it renames inputs 1 and 2, and the plane keeps "P".
        for(int i = 0; i < Params.Input.Count - 1; i++) {
            SwapParamNickname(Params.Input[i + 1], useFullName);
        }

        SwapParamNickname(Params.Output[0], useFullName);
    }

    private void SwapParamNickname(IGH_Param param, bool fullName) {
        // Uses the same rule as UpdateOutput: the full name, or else its first character, or "_"
        // when the name is blank.
        param.NickName = fullName ? param.Name : string.IsNullOrWhiteSpace(param.Name) ? "_" : param.Name[0].ToString();
    }

    // Update input parameters based on current element
    private void UpdateInputs() {
        // Inputs are always cleared first, so a non-GH element ends up with only the plane.
        ClearInputs();

        if(Element is not GHElement ghElement) {
            return;
        }

        // Parameters are registered at i + 1 to keep the offset after the plane. Inputs that fail
        // to load or that convert to null get a generic placeholder, so each parameter position
        // matches the element input index.
        for(int i = 0; i < ghElement.Inputs.Count; i++) {
            var input = ghElement.Inputs[i];

            if(input.LoadState != GHComponentLoadState.Loaded) {
                Serilog.Log.Error($"Failed to load input '{input.Name}' for definition {ghElement.Id}");
                Params.RegisterInputParam(CreatePlaceholderParam(input.Name, input.ParamAccess), i + 1);
                continue;
            }

            var param = Helpers.InputHelper.ConvertDefinitionInput(input);
            
            if(param is not null) {
                Params.RegisterInputParam(param, i + 1);
            } else {
                Params.RegisterInputParam(CreatePlaceholderParam(input.Name, input.ParamAccess), i + 1);
            }
        }

        // This expires again after the rebuild. The import menu callback also expires afterwards.
        ExpireSolution(true);
    }

    /// <summary>
    /// Marked optional because Grasshopper does not run a component while a required input has no
    /// data, and an unconnected placeholder would otherwise block every solve.
    /// </summary>
    private static IGH_Param CreatePlaceholderParam(string name, GH_ParamAccess access) =>
        new Param_GenericObject { Name = name, NickName = name, Description = name, Optional = true, Access = access };

    // Check element for its validity
    private bool CheckValidityOfGHElement(GHElement ghElement) {
        // Every missing plugin gets its own warning. The false result makes the callers clear the
        // inputs.
        if(ghElement.HasMissingPlugins) {
            foreach(GHMissingPluginItem item in ghElement.GHMissingPluginItems) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Misssing plugin: " + item.PluginName + "," + item.AssemblyName + "," + item.VersionName);
            }
            return false;
        }

        ApeDefinitionTable.Verify(ghElement);

        if(ghElement.UnverifiedScriptComponentsExist) {
            // Yes passes the element to VerifyGHElement and keeps the inputs. No adds a warning,
            // and the import callback clears the inputs. Read also reaches this prompt when a
            // document is opened.
            if(Dialogs.ShowMessage("This definition contains unverified script components. Do you want to trust these components?", "Warning", ShowMessageButton.YesNo, ShowMessageIcon.Question) == ShowMessageResult.Yes) {
                VerifyGHElement(ghElement);
                return true;
            }

            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "This definition contains unverified script components");
            return false;
        }

        // Do authentication
        if(!ghElement.IsAuthenticated()) {
            unauthorized = true;
            return true;
        }

        return true;
    }

    private bool VerifyGHElement(GHElement ghElement) {
        try {
            // Looks up a plugin by a fixed id and calls it through dynamic, so the method is bound
            // at runtime. An absent plugin gives false, and any binding or call exception is
            // logged and gives false.
            dynamic prt = Rhino.PlugIns.PlugIn.Find(new Guid("15608752-1e6b-4673-a6ce-6eb2aff6e09f"));
            if (prt != null) {
                prt.AuthenticateGHScriptElement(ghElement);
                return true;
            }
            return false;
        } catch(Exception ex) {
            Serilog.Log.Error(ex, "Failed to verify GHElement from Import component: " + ex.Message);
            return false;
        }
    }

    // Check if we have any connected inputs
    // these need to go over license
    private bool HasInputs() => Params.Input.Skip(1).Where(p => p.SourceCount > 0).Any();

    // Process input data and input data values to the element
    // then provide it as an output value
    protected override void SolveInstance(IGH_DataAccess DA) {
        Plane plane = Plane.WorldXY;
        // GetData leaves plane unchanged when the input has no data, so WorldXY stays in effect.
        DA.GetData(0, ref plane);

        if(Element is null) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please import an A.p.e definition");
            return;
        }

        //Check input license
        runRestricted = !Helpers.InputHelper.HasLicense();

        if(runRestricted) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "This definition cannot be baked without a proper license");
        }

        if(HasInputs() && runRestricted) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "To change the inputs of ape definitions you need a 'Creator' or 'Designer' license");
            runRestricted = true;
        }

        if(unauthorized) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Current user is not authorized to edit this element");
        }

        // Input data is applied only for a GH element that is both authorized and licensed. Any
        // other case produces geometry from the stored element unchanged.
        if(Element is GHElement ghElement && !unauthorized && !runRestricted) {
            //Create a copy of the element so that it does not affect other instances of the same id
            ghElement = Element.CopyWithNewID() as GHElement;

            for(int i = 0; i < ghElement.Inputs.Count; i++) {
                object data = null;

                // Stops reading inputs, while still producing output, when the component has fewer
                // inputs than the element, for example after a document restored fewer parameters.
                if(i + 1 >= Params.Input.Count) {
                    break;
                }

                // Parameter index i + 1 is read for element input i. List access lets the helper
                // read from DA itself.
                switch(ghElement.Inputs[i].ParamAccess) {
                    case GH_ParamAccess.item:
                        _ = DA.GetData(i + 1, ref data);
                        Helpers.InputHelper.ProcessInput(this, ghElement, data, i, 1);
                        break;
                    case GH_ParamAccess.list:
                        Helpers.InputHelper.ProcessInputList(this, DA, ghElement, i, 1);
                        break;
                    case GH_ParamAccess.tree:
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tree input not supported, please remove '" + Params.Input[i].Name + "' input");
                        break;
                    default:
                        break;
                }
            }

            // Later solves copy this copy, so they start from the values applied here.
            Element = ghElement;
        }

        try {
            // runRestricted is passed through, so a restricted run still produces geometry.
            var res = Element.GetApeGeometryGoo(plane, runRestricted);

            if(res is IGH_GeometricGoo gooRes) {
                // Invalid geometry sets no output data, so the output stays empty for this solve.
                if(!gooRes.IsValid) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Resulting geometry is invalid");
                    return;
                }
                
                DA.SetData(0, gooRes);
            } else {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Resulting geometry is invalid");
            }
        } catch(Exception ex) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create geometry: " + ex.Message);
            Serilog.Log.Error(ex, "Element geometry Error");
        }
    }

    public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) {
        // Supplies default attributes and uses the attribute overload, which leaves baking to the
        // base component.
        BakeGeometry(doc, doc.CreateDefaultAttributes(), obj_ids);
    }

    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids) {
        base.BakeGeometry(doc, att, obj_ids);
    }

    public override bool Write(GH_IWriter writer) {
        if(Element is not null) {
            // When Element is null, nothing is written under the key, and Read then leaves Element
            // null.
            writer.SetByteArray(SERIALZATION_KEY, ElementBase.ConvertToBytes2(Element));
        }

        return base.Write(writer);
    }
    public override bool Read(GH_IReader reader) {
        // The element is restored and loaded here, but the inputs are not rebuilt, so base.Read
        // restores the saved parameters. A failed validity check only adds messages, and a load
        // exception is logged while the unloaded element stays set.
        var item = reader.FindItem(SERIALZATION_KEY);
        if(item is not null) {
            if(item.InternalData is byte[] arr) {
                Element = ElementBase.CreateFromBytes2(arr);
                if(!Element.Loaded) {
                    try {
                        Element.Load();

                        if(Element is GHElement ghElement) {
                            CheckValidityOfGHElement(ghElement);
                        }
                    } catch(Exception ex) {
                        Serilog.Log.Error(ex, "Element load Error");
                    }
                }
            }
        }

        return base.Read(reader);
    }
}
