/*
 * Lets a Grasshopper definition expose the data wired into its first input as controls in the
 * Adaptive Parts panel, and warns about each source that cannot serve as one. It has no outputs;
 * each solve reads the per-source "Multiple" flags and validates every wired source against them.
 * Then it expires every Ape Output component. Changes elsewhere reach it through document events
 * and through the ObjectChanged event of each parameter in the document, and those handlers expire
 * this component or all Ape Input and Output components. Registration happens in AddedToDocument
 * when a canvas is active, or later in SolveInstance, with EventsRegistered preventing a second
 * registration.
 */
using ApeCommon.Grasshopper;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Authentication;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#nullable disable

namespace Soltavex.Ape.Grasshopper.Components
{
    /// <summary>
    /// Has no output parameters; ReCalculate is the public way to force a recompute from outside.
    /// </summary>
    public class ApeInputComponent : GH_Component, IStatusAwareObject
    {
        public override Guid ComponentGuid => GHElement.InputComponentID;

        protected override Bitmap Icon => Properties.Resources.release_Input;
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// DeregisterEvents sets this back to false, so the next SolveInstance registers the
        /// handlers again.
        /// </summary>
        private bool EventsRegistered { get; set; } = false;
        private bool SubscribedToSolutionEnd { get; set; } = false;

        /// <summary>
        /// One flag per item of the "Multiple" input, matched to the wired sources by position in
        /// CheckPluggedInComponents.
        /// </summary>
        private List<bool> ListAccesses { get; set; } = new();
        public ApeInputComponent()
            : base(
                "Ape Input",
                "Ape Input",
                "Adaptive Parts Environment Input (Ape Input) \nMakes the given Inputs available inside of the Adaptive Parts Panel.",
                "Adaptive Parts", "Elements")
        {
        }

        private void RegisterEvents(GH_Document document)
        {
            if (!EventsRegistered)
            {
                // Removing before adding leaves exactly one subscription even if the handler was
                // already attached.
                Params.ParameterSourcesChanged -= OnParamSourcesChanged;
                Params.ParameterSourcesChanged += OnParamSourcesChanged;
                document.ContextChanged += Document_ContextChanged;
                document.ObjectsDeleted += Document_ObjectsDeleted;
                document.ObjectsAdded += Document_ObjectsAdded;
                SubscribedToSolutionEnd = true;

                EventsRegistered = true;
            }
        }

        /// <summary>
        /// Newly added parameters, and every parameter of newly added components, get the
        /// ObjectChanged handler, so later edits to them recompute this component. An added
        /// authenticator or solo component triggers a recompute right away.
        /// </summary>
        private void Document_ObjectsAdded(object sender, GH_DocObjectEventArgs e)
        {
            foreach (var doc in e.Objects)
            {
                if (doc is IGH_Param param)
                {
                    param.ObjectChanged += GhDocumentObject_ObjectChanged;
                    continue;
                }
                else if (doc is GH_Component component)
                {
                    foreach (var param2 in component.Params)
                    {
                        param2.ObjectChanged += GhDocumentObject_ObjectChanged;
                    }

                    if (component is IAuthenticatorComponent || component is ISoloComponent)
                    {
                        ExpireSolution(true);
                    }
                }
            }
        }

        /// <summary>
        /// Only recomputes while this component still belongs to a document; after removal the ping
        /// returns null and the change is ignored.
        /// </summary>
        private void GhDocumentObject_ObjectChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            GH_Document document = OnPingDocument();

            if (document == null)
                return;

            ExpireSolution(true);
        }

        private void Document_ObjectsDeleted(object sender, GH_DocObjectEventArgs e)
        {
            // If a component is deleted, need to expire downstream components
            if (e.Objects.Any(x => x.ComponentGuid == GHElement.InputComponentID))
            {
                // Every remaining Ape Input revalidates, and every Ape Output recomputes, whenever
                // any Ape Input is deleted.
                ExpireInputComponents(e.Document);
                ExpireOutputComponents(e.Document);
            }
        }

        private void Document_ContextChanged(object sender, GH_DocContextEventArgs e)
        {
            // Once a document finishes loading the handlers are detached and EventsRegistered is
            // cleared, so the next solve attaches them to the loaded document.
            if (e.Context == GH_DocumentContext.Loaded)
            {
                DeregisterEvents(e.Document);
            }
        }

        // Deregister the events
        private void DeregisterEvents(GH_Document document)
        {
            // Does nothing unless RegisterEvents ran, so calling it twice is harmless.
            if (EventsRegistered)
            {
                Params.ParameterSourcesChanged -= OnParamSourcesChanged;
                document.ObjectsDeleted -= Document_ObjectsDeleted;
                document.ObjectsAdded -= Document_ObjectsAdded;

                EventsRegistered = false;
            }
        }

        public override void AddedToDocument(GH_Document document)
        {
            // Register the events, if not already
            if (!EventsRegistered && Instances.ActiveCanvas != null)
            {
                RegisterEvents(document);
            }

            // Subscribes to the parameters already in the document; each call adds another
            // subscription, and RemovedFromDocument walks the same objects to undo them.
            foreach (var doc in document.Objects)
            {
                if (doc is IGH_Param param)
                {
                    param.ObjectChanged += GhDocumentObject_ObjectChanged;
                    continue;
                }
                else if (doc is GH_Component component)
                {
                    foreach (var param2 in component.Params)
                    {
                        param2.ObjectChanged += GhDocumentObject_ObjectChanged;
                    }
                }
            }
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            foreach (var doc in document.Objects)
            {
                if (doc is IGH_Param param)
                {
                    param.ObjectChanged -= GhDocumentObject_ObjectChanged;
                    continue;
                }
                else if (doc is GH_Component component)
                {
                    foreach (var param2 in component.Params)
                    {
                        param2.ObjectChanged -= GhDocumentObject_ObjectChanged;
                    }
                }
            }

            base.RemovedFromDocument(document);
        }

        /// <summary>
        /// All five inputs are lists; items of the last four pair with the sources of "Input" by
        /// index. Name and Category default to empty text, Anchored and Multiple to false.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Input", "I", "", GH_ParamAccess.list);
            // The nickname is the first letter of the matching GHInputBase name constant, for example "N"
            // for Name.
            pManager.AddTextParameter("Name", GHInputBase.ComponentValue_Name[..1], "Name of the control to be shown in UI", GH_ParamAccess.list, "");
            pManager.AddBooleanParameter("Anchored", GHInputBase.ComponentValue_Global[..1], "If true, this input will be a global parameter, and will not be transformed based on the block transformation", GH_ParamAccess.list, false);
            pManager.AddBooleanParameter("Multiple", GHInputBase.ComponentValue_ListAccess[..1], "If true, the input can be a list, otherwise single parameter (Datatrees cannot be used)", GH_ParamAccess.list, false);
            pManager.AddTextParameter("Category", GHInputBase.ComponentValue_Category[..1], "Categorize controls under one name in UI Panel", GH_ParamAccess.list, "");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //We redo here to account for saved documents, where instantiate is not called
            if (!EventsRegistered && OnPingDocument() != null)
            {
                RegisterEvents(OnPingDocument());
            }
            List<GH_Boolean> listaccessGoos = new List<GH_Boolean>();
            // Without the Multiple flags nothing is validated and no Ape Output is expired.
            if (!DA.GetDataList(3, listaccessGoos))
                return;
            ListAccesses = listaccessGoos.Select(x => x.Value).ToList();
            // Must run after ListAccesses is refreshed, because the validation reads it for each
            // source.
            CheckPluggedInComponents();
            if (OnPingDocument() != null)
            {
                // Output components depend on the current inputs, so they recompute after every
                // solve of this component.
                ExpireOutputComponents(OnPingDocument());
            }
        }

        /// <summary>
        /// Matches by ComponentGuid, so the result includes this instance too; a null document
        /// gives an empty list.
        /// </summary>
        private List<IGH_DocumentObject> GetInputComponentsInDoc(GH_Document document)
        {
            if (document == null)
                return new List<IGH_DocumentObject>();

            var query = document.Objects.Where(x => x.ComponentGuid == GHElement.InputComponentID);

            if (query == null)
                return null;

            return query.ToList();
        }

        private List<IGH_DocumentObject> GetOutputComponentsInDoc(GH_Document document)
        {
            if (document == null)
                return new List<IGH_DocumentObject>();

            var query = document.Objects.Where(x => x.ComponentGuid == GHElement.OutputComponentID);

            if (query == null)
                return null;

            return query.ToList();
        }

        private void ExpireOutputComponents(GH_Document document)
        {
            var components = GetOutputComponentsInDoc(document);

            foreach (var output in components)
            {
                output.ExpireSolution(true);
            }
        }

        private void ExpireInputComponents(GH_Document document)
        {
            var components = GetInputComponentsInDoc(document);

            foreach (var output in components)
            {
                output.ExpireSolution(true);
            }
        }

        // Create an event handler for when the sources of the parameters of the component changes
        private void OnParamSourcesChanged(object sender, GH_ParamServerEventArgs e)
        {
            // Expire components
            var components = GetInputComponentsInDoc(OnPingDocument());
            // Rewiring this component's parameters revalidates every Ape Input in the document,
            // this one included.
            foreach (var inputs in components)
            {
                ((inputs as GH_Component)).ExpireSolution(true);
            }
        }

        // Create an event handler for when the sources of the parameters of the component changes
        private void OnParamSourcesChanged_External(object sender, GH_ParamServerEventArgs e)
        {
            var query = OnPingDocument().FindAllDownstreamObjects(this, x => x.ComponentGuid == GHElement.InputComponentID);

            if (query != null)
            {
                ExpireSolution(true);
            }
        }

        public void ReCalculate()
        {
            ExpireSolution(true);
        }

        private void Test(IGH_Param param)
        {
            var parent = param.Attributes.Parent;
        }

        /// <summary>
        /// Collects (source, owner) pairs for sources that also feed some object other than the
        /// starting one. When the parameter has a parent component, the sources of all that
        /// component's inputs are examined; otherwise only the parameter's own sources are. It then
        /// recurses into each source. Example: component X's output is wired in, and slider S feeds
        /// X and also component Y; S's recipient on Y has a different parent than X, so (S, null)
        /// is added, and the count is greater than zero.
        /// </summary>
        private List<Tuple<IGH_Param, GH_Component>> GetAllUpstreamSources(IGH_Param param)
        {
            List<Tuple<IGH_Param, GH_Component>> upstreamComponents = new();

            List<IGH_Param> sources = new();
            var parent = param.Attributes.Parent;
            IGH_DocumentObject currentComponent = parent?.DocObject;
            if (currentComponent == null)
            {
                sources.AddRange(param.Sources);
            }
            else if (currentComponent is GH_Component c1)
            {
                foreach (var param2 in c1.Params.Input)
                {
                    sources.AddRange(param2.Sources);
                }
            }

            foreach (var param2 in sources)
            {
                foreach (var param3 in param2.Recipients)
                {
                    IGH_DocumentObject currentComponent2 = param3.Attributes.Parent?.DocObject;
                    if (currentComponent2 != null && currentComponent != null) //If not null
                    {
                        if (currentComponent2.InstanceGuid != currentComponent.InstanceGuid)
                        {
                            upstreamComponents.Add(new Tuple<IGH_Param, GH_Component>(param2, param2.Attributes.Parent?.DocObject as GH_Component));
                        }
                    }
                    else
                    {
                        if (param3.InstanceGuid != param.InstanceGuid)
                        {
                            upstreamComponents.Add(new Tuple<IGH_Param, GH_Component>(param2, param2.Attributes.Parent?.DocObject as GH_Component));
                        }
                    }
                }
            }
            foreach (var param2 in sources)
            {
                List<Tuple<IGH_Param, GH_Component>> add = GetAllUpstreamSources(param2);
                upstreamComponents.AddRange(add);
            }

            return upstreamComponents;
        }

        /// <summary>
        /// Validates the sources of "Input" in wiring order, adding one warning per problem found.
        /// </summary>
        private void CheckPluggedInComponents()
        {
            var inputs = Params.Input[0].Sources.ToList();
            List<string> upstreamNames = new();

            for (int i = 0; i < inputs.Count; i++)
            {
                var input = inputs[i];
                // Past the end of the flag list the last flag applies; for example, 3 sources with
                // Multiple = {true} all count as list access.
                bool thisListAccess = i >= ListAccesses.Count ? ListAccesses[^1] : ListAccesses[i];
                string possibleName = input.Name;

                string parentName = input.Attributes?.Parent?.DocObject?.Name;

                // A floating parameter has no parent, so its own Name is used unless that is only
                // its type name.
                if (parentName == null && possibleName != input.TypeName)
                {
                    parentName = possibleName;
                }

                // For example, a parent named "Slider" gives the suffix " from Slider"; without a
                // name the suffix is empty.
                parentName = parentName != null ? $" from {parentName}" : "";

                var ups = GetAllUpstreamSources(input);
                if (ups.Count > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{input.TypeName}{parentName} cannot be used as Input, as it depends on components that are also used by other components.");
                    // The first shared-dependency warning ends validation, so later sources are
                    // not checked in this solve.
                    return;
                }

                // A null result means the source type has no control equivalent in the panel.
                var ghInput = GHElement.GetInputBase(input);
                if (ghInput == null)
                {
                    if (input.ComponentGuid == Guid.Parse("{00027467-0D24-4fa7-B178-8DC0AC5F42EC}"))
                    {
                        //Value List but has Check list mode
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Check list mode in ValueList is currently not supported");
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{input.TypeName}{parentName} is currently not supported as Input");
                    }
                }
                else
                {
                    if (input.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error || input.RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{input.TypeName}{parentName} contains warning or error");
                    }
                    else if (Utilities.IsSubclassOfRawGeneric(typeof(GH_PersistentParam<>), input.GetType()))
                    {
                        //This is done for cases when DataListType is checked, but only single value is provided
                        if (!thisListAccess)
                        {
                            // PersistentDataCount is read by property name, because the generic
                            // argument of GH_PersistentParam is not known here.
                            int persistentCount = (int)Utility.InvokeGetter(input, "PersistentDataCount");
                            int volatileCount = input.VolatileDataCount;

                            // Either stored or flowing data with more than one item triggers the
                            // warning.
                            if (persistentCount > 1 || volatileCount > 1)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{input.TypeName}{parentName} cannot have multiple items, when ListAccess set to false");
                            }
                        }
                    }

                    // A source wired into a second Ape Input is reported; the recipient belonging
                    // to this instance is skipped by comparing InstanceGuid.
                    foreach (var recipient in input.Recipients)
                    {
                        var parent = recipient.Attributes.Parent;
                        if (parent?.DocObject is GH_Component c)
                        {
                            if (c.ComponentGuid == GHElement.InputComponentID)
                            {
                                if (c.InstanceGuid != InstanceGuid)
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{input.TypeName}{parentName} is connected to more than one Input Components!");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing beyond the base state is saved; ListAccesses and the event flags are rebuilt on
        /// the next solve.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }
    }
}
