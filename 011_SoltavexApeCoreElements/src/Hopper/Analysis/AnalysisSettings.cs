/*
 * Holds the switches that decide which checks GHFileAnalysis.RunAnalysis performs. The field
 * initialisers show defaults, but the only constructor assigns all eight fields from its
 * arguments, so every instance starts from the caller's values.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.Analysis
{
    public class AnalysisSettings
    {
        public bool WarningObjects = true;
        public bool ErrorObjects = true;
        public bool InputComponent = true;
        public bool OutputComponent = true;
        public bool SoloObjects = true;
        public bool CSharpComponentObjects = false;
        public bool PythonComponentObjects = false;
        public bool ExternalPluginObjects = false;
        public AnalysisSettings(bool warningObjects,
                                bool errorObjects,
                                bool inputComponent,
                                bool outputComponent,
                                bool authorComponent,
                                bool cSharpComponentObjects,
                                bool pythonComponentObjects,
                                bool externalPluginObjects)
        {
            WarningObjects = warningObjects;
            ErrorObjects = errorObjects;
            InputComponent = inputComponent;
            OutputComponent = outputComponent;
            // SoloObjects is filled from the authorComponent argument, the fifth one, so that
            // position turns the duplicate solo-component check on or off.
            SoloObjects = authorComponent;
            CSharpComponentObjects = cSharpComponentObjects;
            PythonComponentObjects = pythonComponentObjects;
            ExternalPluginObjects = externalPluginObjects;
        }
    }
}
