/*
 * Runs configurable checks over a Grasshopper document and records what it finds in a
 * GHAnalysisReport; the document is either extracted from a .gh or .ghx archive on disk or handed
 * in already loaded. RunAnalysis is the entry point: each check walks Document.Objects, and the
 * AnalysisSettings flags choose which checks run, in the fixed order runtime messages, input
 * components, output components, solo components, before Result.CheckForBuild is called. Within
 * this class only the runtime-message check assigns Result.OKForBuild, and RunAnalysis can first
 * collect and compute every component so that the message levels it reads come from a solution of
 * this document. LinkedToOutputComponent is a separate static query that uses no instance state.
 */
using Grasshopper.Kernel;
using GH_IO.Serialization;
using ApeCommon.Grasshopper;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;

namespace Soltavex.Ape.Core.Elements.Hopper.Analysis
{
    public class GHFileAnalysis
    {
        /// <summary>
        /// Gets or sets the Document
        /// </summary>
        GH_Document Document { get; set; }

        /// <summary>
        /// Gets or sets if analysis is carried out
        /// </summary>
        public bool Analyzed { get; set; }

        /// <summary>
        /// Gets or sets the Result object
        /// </summary>
        public GHAnalysisReport Result { get; set; }

        /// <summary>
        /// Every check reads these flags; if Settings is null, the first condition in RunAnalysis
        /// throws, the exception is logged, and no findings are added.
        /// </summary>
        public AnalysisSettings Settings { get; set; }

        /// <summary>
        /// True when document was read from an archive file
        /// </summary>
        private bool FromArchive { get; set; }

        /// <summary>
        /// Constructor for A.p.e. parts analysis from an archived Grasshopper file
        /// </summary>
        /// <param name="filePath">Path to ghx or gh file</param>
        public GHFileAnalysis(string filePath, AnalysisSettings settings)
        {
            Result = new GHAnalysisReport();

            // ReadDocument throws for a missing path, so construction fails rather than producing
            // an instance without a document.
            Document = ReadDocument(filePath);

            // store settings
            Settings = settings;

            // Set identifier
            FromArchive = true;
        }

        /// <summary>
        /// Constructor for A.p.e. parts analysis from an Read Grasshopper document
        /// </summary>
        /// <param name="gH_Document">Grasshopper Document</param>
        public GHFileAnalysis(GH_Document gH_Document, AnalysisSettings settings)
        {
            Result = new GHAnalysisReport();

            // The document is taken as it is and nothing here solves it, so pass computeAll as
            // true to RunAnalysis when runtime messages must come from a fresh solution.
            Document = gH_Document;

            Settings = settings;
        }

        /// <summary>
        /// Computes all component on the canvas
        /// </summary>
        private List<GH_Component> ComputeAllComponents()
        {
            // Only GH_Component objects are solved; parameters and other canvas objects are
            // skipped, and components are visited in Document.Objects order.
            var computedObjects = new List<GH_Component>();

            foreach (var obj in Document.Objects)
            {
                if (obj is GH_Component component)
                {
                    // CollectData gathers values from the input sources and ComputeData then runs
                    // the component, which refreshes the RuntimeMessageLevel that AnalyzeComponent
                    // reads.
                    component.CollectData();
                    component.ComputeData();

                    computedObjects.Add(component);
                }
            }

            return computedObjects;
        }

        /// <summary>
        /// Checks components for warnings and errors
        /// </summary>
        /// <returns></returns>
        private void AnalyzeComponent()
        {
            List<GH_Component> componentsWithErrors = new List<GH_Component>();
            List<GH_Component> componentsWithWarnings = new List<GH_Component>();

            foreach (var obj in Document.Objects)
            {
                // Levels are compared by enum name below, so only Warning and Error lead to
                // findings, and Blank or Remark components are passed over.
                if (obj is GH_Component component)
                {
                    // Warning level components
                    if (Settings.WarningObjects)
                    {
                        // Components With Warnings
                        if (component.RuntimeMessageLevel.ToString() == "Warning")
                        {
                            // HasInputs returns true only for an input component with no connected
                            // "Input" parameter, so this fires for connected input components.
                            if (component.ComponentGuid == GHElement.InputComponentID && !HasInputs(component))
                            {
                                // A connected input component with a warning therefore gets two
                                // findings: this one and the general warning finding added next.
                                GHAnalysisFinding inputComponentWarningFinding = new GHAnalysisFinding(AnalysisFindingType.InputComponentsWithWarning, component.InstanceGuid.ToString());
                                this.Result.AnalysisFindings.Add(inputComponentWarningFinding);
                            }

                            GHAnalysisFinding componentWithWarningFinding = new GHAnalysisFinding(AnalysisFindingType.ComponentWithWarnings, component.InstanceGuid.ToString());
                            this.Result.AnalysisFindings.Add(componentWithWarningFinding);

                            componentsWithWarnings.Add(component);
                        }
                    }

                    // Error level components
                    if (Settings.ErrorObjects)
                    {
                        // Components with errors
                        if (component.RuntimeMessageLevel.ToString() == "Error")
                        {
                            // RuntimeMessageLevel holds one level at a time, so for any component
                            // at most one of the warning and error branches adds findings.
                            if (component.ComponentGuid == GHElement.InputComponentID && !HasInputs(component))
                            {
                                GHAnalysisFinding inputComponentWarningFinding = new GHAnalysisFinding(AnalysisFindingType.InputComponentsWithWarning, component.InstanceGuid.ToString());
                                this.Result.AnalysisFindings.Add(inputComponentWarningFinding);
                            }

                            GHAnalysisFinding componentWithWarningFinding = new GHAnalysisFinding(AnalysisFindingType.ComponentWithWarnings, component.InstanceGuid.ToString());
                            this.Result.AnalysisFindings.Add(componentWithWarningFinding);

                            componentsWithErrors.Add(component);
                        }
                    }
                }
            }

            // Check if compenents with errors
            if (componentsWithErrors.Count > 0)
            {
                // Only errors block the build: a single errored component sets OKForBuild false,
                // while any number of warnings alone leaves it true.
                this.Result.OKForBuild = false;
                return;
            }

            // With ErrorObjects off the error list stays empty, so this line runs even when
            // components carry errors.
            this.Result.OKForBuild = true;
            return;
        }

        /// <summary>
        /// Checks for input components and a input parameter
        /// </summary>
        private void CheckInputObjects()
        {
            List<GH_Component> inputComponents = new List<GH_Component>();
            // Dropdown components count as inputs too, and are later checked through their first
            // input parameter instead of one named Input.
            List<GH_Component> inputDropdownPickerComponents = new List<GH_Component>();

            foreach (var obj in Document.Objects)
            {
                if (obj is GH_Component component)
                {
                    if (component.ComponentGuid == GHElement.InputComponentID)
                    {
                        inputComponents.Add(component);
                    }
                    else if(component.ComponentGuid == GHElement.DropdownComponentID)
                    {
                        inputDropdownPickerComponents.Add(component);
                    }
                }
            }

            // One dropdown on its own is enough to avoid the NoInputs finding.
            if (inputComponents.Count == 0 && inputDropdownPickerComponents.Count == 0)
            {
                GHAnalysisFinding noInputsFinding = new GHAnalysisFinding(AnalysisFindingType.NoInputs, "Definition should contain at least one Adaptive Parts Environment Input Component");
                this.Result.Append(noInputsFinding);
            }

            // The early returns mean one connected source anywhere satisfies the whole check: a
            // parameter named exactly Input on an input component, or the first input of a
            // dropdown.
            foreach (var inputComponent in inputComponents)
            {
                foreach (var param in inputComponent.Params.Input)
                {
                    if (param.Name == "Input" && param.Sources.Count > 0)
                    {
                        return;
                    }
                }
            }

            foreach (Grasshopper.Kernel.GH_Component component in inputDropdownPickerComponents)
            {
                if (component.Params.Input[0].Sources.Count > 0)
                {
                    return;
                }
            }

            // Reached when nothing is connected, including when no input or dropdown components
            // exist at all, so an empty definition gets both NoInputs and this finding.
            GHAnalysisFinding inputNotConnectedToSources = new GHAnalysisFinding(AnalysisFindingType.InputNotConnectedToSources, "Adaptive Parts Environment Input Component must be connected to at least one Input Parameter");
            this.Result.Append(inputNotConnectedToSources);
        }

        /// <summary>
        /// Checks how many output components and if there are any connected to parameters
        /// </summary>
        private void CheckOutputObjects()
        {
            List<GH_Component> outputComponents = new List<GH_Component>();

            foreach (var obj in Document.Objects)
            {
                if (obj is GH_Component component)
                {
                    if (component.ComponentGuid == GHElement.OutputComponentID)
                    {
                        outputComponents.Add(component);
                    }
                }
            }

            // With no output component the NoOutputs finding carries an empty message and the
            // count check below is skipped.
            if (outputComponents.Count == 0)
            {
                GHAnalysisFinding noOutputFinding = new GHAnalysisFinding(AnalysisFindingType.NoOutputs, "");
                this.Result.Append(noOutputFinding);

                return;
            }

            // Any count above one gives a single finding; three Output components still add just
            // one MultipleOutputs entry.
            if (outputComponents.Count > 1)
            {
                GHAnalysisFinding multipleOutputFinding = new GHAnalysisFinding(AnalysisFindingType.MultipleOutputs, "Definition should contain only one Adaptive Parts Environment Output Component");
                this.Result.AnalysisFindings.Add(multipleOutputFinding);
            }
        }

        /// <summary>
        /// Groups every object that implements ISoloComponent by its ComponentGuid, so all copies
        /// of one component type share a list, then reports per type: two or more copies give a
        /// MoreThanOneSoloObject finding, and a lone copy is reported only when it carries a
        /// warning or error.
        /// </summary>
        private void CheckMultipleSoloObjects()
        {
            Dictionary<Guid, List<GH_Component>> soloObjects = new Dictionary<Guid, List<GH_Component>>();

            foreach (var obj in Document.Objects)
            {
                if (obj is ApeCommon.Grasshopper.ISoloComponent)
                {
                    if (soloObjects.ContainsKey(obj.ComponentGuid))
                    {
                        soloObjects[obj.ComponentGuid].Add(obj as GH_Component);
                    }
                    else
                    {
                        soloObjects.Add(obj.ComponentGuid, new List<GH_Component>() { obj as GH_Component});
                    }
                }
            }

            foreach (KeyValuePair<Guid, List<GH_Component>> pair in soloObjects)
            {
                if (pair.Value.Count > 1)
                {
                    // The message takes the Name of the first copy; every copy in the list has the
                    // same ComponentGuid.
                    GHAnalysisFinding multipleSoloObjectFinding = new GHAnalysisFinding(AnalysisFindingType.MoreThanOneSoloObject, $"Document contains more than one {pair.Value[0].Name} Component");
                    this.Result.AnalysisFindings.Add(multipleSoloObjectFinding);
                }
                else if(pair.Value.Count == 1)
                {
                    // This message check runs whatever WarningObjects and ErrorObjects say, and
                    // duplicated types are not checked for messages at all.
                    if(pair.Value[0].RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning || pair.Value[0].RuntimeMessageLevel == GH_RuntimeMessageLevel.Error)
                    {
                        GHAnalysisFinding errorObjectFinding = new GHAnalysisFinding(AnalysisFindingType.SoloObjectError, $"{pair.Value[0].Name} Component has errors");
                        this.Result.AnalysisFindings.Add(errorObjectFinding);
                    }
                }
            }
        }

        /// <summary>
        /// Checks for objects from C# components marked as a part
        /// </summary>
        private void CheckCSharpObjects()
        {

        }

        /// <summary>
        /// Checks for objects from python components marked as a part
        /// </summary>
        private void CheckPythonObjects()
        {

        }

        /// <summary>
        /// Checks for other objects and custom components marked as a part and not from A.p.e.
        /// </summary>
        private void CheckExternalObjects()
        {

        }

        /// <summary>
        /// Return true if component is isolated
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        private static bool IsComponentIsolated(GH_Component component)
        {
            // Returns false as soon as any input or output parameter reports a source; a component
            // with no parameters counts as isolated.
            foreach (var input in component.Params.Input)
            {
                if (input.SourceCount > 0)
                {
                    return false;
                }
            }

            foreach (var output in component.Params.Output)
            {
                if (output.SourceCount > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true if input component has no source connected to its Input
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        private static bool HasInputs(GH_Component component)
        {
            // For any other component the result is false, so callers that negate it must test the
            // ComponentGuid themselves, as AnalyzeComponent does.
            if (component.ComponentGuid != GHElement.InputComponentID)
            {
                return false;
            }

            foreach (var input in component.Params.Input)
            {
                // Only a parameter named exactly Input counts, so the method is true for an input
                // component whose Input is unconnected or missing.
                if (input.Name == "Input" && input.SourceCount > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs analysis by computing and checking all components
        /// </summary>
        public void RunAnalysis(bool computeAll)
        {
            try
            {
                try
                {
                    // Error/Warning check
                    if (Settings.WarningObjects || Settings.ErrorObjects)
                    {
                        // computeAll matters only when a message check runs; with both
                        // WarningObjects and ErrorObjects off, nothing is solved.
                        if (computeAll)
                            ComputeAllComponents();

                        AnalyzeComponent();
                    }

                    // Input check
                    if (Settings.InputComponent)
                    {
                        CheckInputObjects();
                    }

                    // Output check
                    if (Settings.OutputComponent)
                    {
                        CheckOutputObjects();
                    }

                    // Only one component of type check
                    if (Settings.SoloObjects)
                    {
                        CheckMultipleSoloObjects();
                    }

                    // CheckForBuild runs after every enabled check has added its findings.
                    this.Result.CheckForBuild();
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed here, so findings added before the
                    // failure stay in Result and Analyzed is still set to true below.
                    Log.Error(ex, "Run Analysis: " + ex.Message);
                }

                Analyzed = true;
            }
            catch
            {
                Analyzed = false;
            }
        }

        /// <summary>
        /// Checks if active object is linked to output component
        /// </summary>
        /// <param name="gH_ActiveObject"></param>
        public static bool LinkedToOutputComponent(IGH_ActiveObject gH_ActiveObject, GH_Document gH_Document)
        {
            // FindAllDownstreamObjects collects the objects that receive data from the given
            // object, directly or through others.
            var list = gH_Document.FindAllDownstreamObjects(gH_ActiveObject);

            // The null-conditional operators turn a null list into false; any downstream object
            // whose ComponentGuid is the Output component makes it true.
            if (list?.Where(x => x.ComponentGuid == GHElement.OutputComponentID)?.FirstOrDefault() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read file and get Grasshopper GH_Document object
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        /// <exception cref="FileNotFoundException"></exception>
        private static GH_Document ReadDocument(string filePath)
        {
            // The existence check raises FileNotFoundException before GH_Archive reads anything.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }
            //Read an archived file
            GH_Archive archive = new GH_Archive();
            archive.ReadFromFile(filePath);

            GH_Document document = new GH_Document();
            // The definition is stored in the archive chunk named Definition, and ExtractObject
            // fills the new document from it.
            archive.ExtractObject(document, "Definition");

            return document;
        }
    }
}
