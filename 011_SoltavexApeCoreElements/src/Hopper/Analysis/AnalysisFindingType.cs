/*
 * Names the kinds of finding a definition analysis can report; GHAnalysisReport.CheckForBuild
 * decides which of them block a build.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.Analysis
{
    public enum AnalysisFindingType
    {
        NoInputs,
        InputNotConnectedToSources,
        NoOutputs,
        MultipleOutputs,
        ComponentWithWarnings,
        ComponentWithErrors,
        ContainsCSharpComponent,
        ContainsPythonComponent,
        InputComponentsWithWarning,
        DropdownNotConnectedToSources,
        MultipleAuthors,
        StateAwareObjectError,
        MoreThanOneSoloObject,
        SoloObjectError
    }
}
