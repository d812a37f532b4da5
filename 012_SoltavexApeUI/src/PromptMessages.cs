/*
 * Collects the user-facing strings for the application's panels, licensing dialogs, pop-ups,
 * options page and profile tool into one static class, so UI code reads a named field instead of
 * repeating text. The members are of two kinds. Some are const fields holding literal English
 * text. The others are static string fields that either copy a value from the Text, Header,
 * Licensing, PersonalData, Url or CommandLine classes or hold a literal of their own. The copied
 * values are read once, when the class's static fields are initialized, which the runtime does no
 * later than the first read of any of them. Nothing in this class reads those sources again.
 */
namespace Soltavex.Ape.UI
{
    using Soltavex.Ape.UI.Localization;
    using Soltavex.Ape.UI.Localization.UI;

    /// <summary>
    /// Being static, the class cannot be instantiated, and every member is reached as
    /// PromptMessages.Name. The const versus static split matters when editing. A const value is
    /// copied into each calling assembly at compile time, so changing its text takes effect only
    /// after the callers are rebuilt. A static field is read from this class at run time and, since
    /// none here is readonly, can also be reassigned by code.
    /// </summary>
    public static class PromptMessages
    {
        /// <summary>
        /// A const literal, so this caption stays in English whatever the localization classes
        /// return; the same holds for every const field below.
        /// </summary>
        public const string Delete = "Delete";
        /// <summary>
        /// Copied fields like this one take whatever their source returns at class initialization
        /// and keep that string afterwards. If the source would later return something else, these
        /// fields do not follow unless code assigns them again.
        /// </summary>
        public static string LicenseAgreement = Licensing.LicenseAgreement;
        public static  string LicenseCollectData = Licensing.LicenseCollectData;
        public static  string LicenseAcceptText = Licensing.LicenseAcceptText;
        public static  string LicenseAllowUpdatesInfo = Licensing.LicenseAllowUpdatesInfo;
        /// <summary>
        /// The generic captions from OK through No come from Text, not Licensing. etoPopUps_Ok
        /// further down reads the same Text.OK, so both fields start with the same string but can
        /// be reassigned independently.
        /// </summary>
        public static  string OK = Text.OK;
        public static  string Cancel = Text.Cancel;
        public static  string Agree = Text.Agree;
        public static  string Disagree = Text.Disagree;
        public static  string Yes = Text.Yes;
        public static  string No = Text.No;
        /// <summary>
        /// Update notices come from Licensing. The two NewerVersion fields are separate entries so
        /// each can carry its own wording, and this class does not choose between them.
        /// </summary>
        public static  string UpdateAvailable = Licensing.UpdateAvailable;
        public static  string Download = Licensing.Download;
        public static  string NewerVersionFood4Rhino = Licensing.NewerVersionFood4Rhino;
        public static  string NewerVersionPackageManager = Licensing.NewerVersionPackageManager;

        /* etoPanel */
        public static  string etoPanelTitle_NoSelection = Header.etoPanelTitle_NoSelection;
        /// <summary>
        /// This and the neighbouring panel titles are the only fields in the group read from
        /// Header. The warnings and labels that follow come from Text, except the missing-license
        /// warning, which comes from Licensing.
        /// </summary>
        public static  string etoPanelTitle_MultipleSelection = Header.etoPanelTitle_MultipleSelection;
        public static  string etoPanelTitle_UnnamedSelection = Header.etoPanelTitle_UnnamedSelection;
        /// <summary>
        /// Four separate script-warning strings, each read from Text; none is composed from the
        /// others here.
        /// </summary>
        public static  string etoPanelWarnings_Scripts = Text.etoPanelWarnings_Scripts;
        public static  string etoPanelWarnings_ScriptsPolicyNever = Text.etoPanelWarnings_ScriptsPolicyNever;
        public static  string etoPanelWarnings_ScriptsRun = Text.etoPanelWarnings_ScriptsRun;
        public static  string etoPanelWarnings_ScriptsAbort = Text.etoPanelWarnings_ScriptsAbort;
        public static  string etoPanelWarnings_LicenseMissing = Licensing.etoPanelWarnings_LicenseMissing;
        public static  string etoPanelWarnings_Rescale = Text.etoPanelWarnings_Rescale;
        public static  string etoPanelWarnings_RescaleUpdate = Text.etoPanelWarnings_RescaleUpdate;
        public static  string etoPanelWarnings_ChangeThirdPartyScriptsSettings = Text.etoPanelWarnings_ChangeThirdPartyScriptsSettings;
        public static  string etoPanelLabels_InstanceHandling = Text.etoPanelLabels_InstanceHandling;
        public static  string etoPanelLabels_UpdateAll = Text.etoPanelLabels_UpdateAll;

        /// <summary>
        /// Read from Text, not from Header, despite the Header in its name.
        /// </summary>
        public static  string panel_Warning_Plugins_Header = Text.panel_Warning_Plugins_Header;

        /* panel */
        public static  string panel_Warning_Permission_Title = Header.panel_Warning_Permission_Title;
        /// <summary>
        /// The permission strings mix sources by role. The title, the Header and Unauthorized
        /// entries and the dialog title come from Header. The reasons (MoreInput, Clusters, 60,
        /// Scripts, 3rdParty), the descriptions, MoreInfo and the close caption come from Text.
        /// </summary>
        public static  string panel_Warning_Permission_MoreInput = Text.panel_Warning_Permission_MoreInput;
        public static  string panel_Warning_Permission_Clusters = Text.panel_Warning_Permission_Clusters;
        public static  string panel_Warning_Permission_60 = Text.panel_Warning_Permission_60;
        public static  string panel_Warning_Permission_Scripts = Text.panel_Warning_Permission_Scripts;
        public static  string panel_Warning_Permission_3rdParty = Text.panel_Warning_Permission_3rdParty;
        public static  string panel_Warning_Permission_Header = Header.panel_Warning_Permission_Header;
        public static  string panel_Warning_Permission_Unauthorized = Header.panel_Warning_Permission_Unauthorized;
        public static  string panel_Warning_Permission_Description = Text.panel_Warning_Permission_Description;
        public static  string panel_Warning_Permission_MoreInfo = Text.panel_Warning_Permission_MoreInfo;
        public static  string panel_Warning_Permission_DialogTitle = Header.panel_Warning_Permission_DialogTitle;
        public static  string panel_Warning_Permission_DialogDescription = Text.panel_Warning_Permission_DialogDescription;
        public static  string panel_Warning_Permission_DialogClose = Text.panel_Warning_Permission_DialogClose;

        /// <summary>
        /// A literal constant, so its dots and capitals are shown exactly as written and no
        /// localization class is consulted.
        /// </summary>
        public const string panelButtons_ExportPart = "Save A.P.E. Part file";

        /// <summary>
        /// The five header-button labels come from Header, while the footer plane text and its
        /// tooltip just below come from Text.
        /// </summary>
        public static  string panelHeaderButtonSettings = Header.panelHeaderButtonSettings;
        public static  string panelHeaderButtonSolver = Header.panelHeaderButtonSolver;
        public static  string panelHeaderButtonDynamicEditing = Header.panelHeaderButtonDynamicEditing;
        public static  string panelHeaderButtonExpand = Header.panelHeaderButtonExpand;
        public static  string panelHeaderButtonHighlight = Header.panelHeaderButtonHighlight;
        public static  string panelFooterPlaneText = Text.panelFooterPlaneText;
        public static  string panelFooterPlaneTooltip = Text.panelFooterPlaneTooltip;
        /// <summary>
        /// Eight license-selection labels, each read from Text. Because each initializer names a
        /// member of Text, adding a tier here also needs a matching member in Text, or the code
        /// will not compile.
        /// </summary>
        public static  string panelLicenseSelection_Free = Text.panelLicenseSelection_Free;
        public static  string panelLicenseSelection_Trial = Text.panelLicenseSelection_Trial;
        public static  string panelLicenseSelection_Beta = Text.panelLicenseSelection_Beta;
        public static  string panelLicenseSelection_Designer = Text.panelLicenseSelection_Designer;
        public static  string panelLicenseSelection_Creator = Text.panelLicenseSelection_Creator;
        public static  string panelLicenseSelection_Corporate = Text.panelLicenseSelection_Corporate;
        public static  string panelLicenseSelection_Educational = Text.panelLicenseSelection_Educational;
        public static  string panelLicenseSelection_Internal = Text.panelLicenseSelection_Internal;
        public static  string panelFooterUnits_mm = Text.panelFooterUnits_mm;
        public static  string panelTitle_tab = Text.panelTitle_tab;
        /// <summary>
        /// Licensing supplies both license-block warnings even though they sit among the panel
        /// strings. The Developer variant is its own field, not built from the first.
        /// </summary>
        public static  string etoWarningsLicenseBlock = Licensing.etoWarningsLicenseBlock;
        public static  string etoWarningsLicenseBlockDeveloper = Licensing.etoWarningsLicenseBlockDeveloper;

        /// <summary>
        /// Single-object pick prompts. Each has its own Text entry, so the line start and end
        /// prompts can be worded apart from the general line prompt.
        /// </summary>
        public static  string etoPickPoint = Text.etoPickPoint;
        public static  string etoPickLine = Text.etoPickLine;
        public static  string etoPickCurve = Text.etoPickCurve;
        public static  string etoPickMesh = Text.etoPickMesh;
        public static  string etoPickLineStart = Text.etoPickLineStart;
        public static  string etoPickLineEnd = Text.etoPickLineEnd;
        public static  string etoPickBrep = Text.etoPickBrep;
        public static  string etoPickSurface = Text.etoPickSurface;
        public static  string etoPickBox = Text.etoPickBox;
        /// <summary>
        /// Unlike their neighbours, etoPickBlock and etoPickRectangle hold literals instead of Text
        /// values, so they stay in English while the other pick prompts follow whatever Text
        /// supplies.
        /// </summary>
        public static  string etoPickBlock = "Pick Block";
        public static  string etoPickRectangle = "Pick Rectangle";

        /// <summary>
        /// The etoListInput_ prompts have their own Text entries, separate from the single pick
        /// prompts above. The two sets can therefore differ in wording, for example PickPoint here
        /// versus etoPickPoint.
        /// </summary>
        public static  string etoListInput_PickPoint = Text.etoListInput_PickPoint;
        public static  string etoListInput_PickVector = Text.etoListInput_PickVector;
        public static  string etoListInput_PickLines = Text.etoListInput_PickLines;
        public static  string etoListInput_PickPlanes = Text.etoListInput_PickPlanes;
        public static  string etoListInput_PickCircles = Text.etoListInput_PickCircles;
        public static  string etoListInput_PickCurves = Text.etoListInput_PickCurves;
        public static  string etoListInput_PickRec = Text.etoListInput_PickRec;
        public static  string etoListInput_PickSurfs = Text.etoListInput_PickSurfs;
        public static  string etoListInput_PickBox = Text.etoListInput_PickBox;
        public static  string etoListInput_PickBreps = Text.etoListInput_PickBreps;
        public static  string etoListInput_PickMeshes = Text.etoListInput_PickMeshes;

        public static  string etoResetDefault = Text.etoResetDefault;
        /// <summary>
        /// The three etoErrors_ texts come from Text like the prompts around them. Nothing in this
        /// class checks for the conditions they describe.
        /// </summary>
        public static  string etoErrors_NoSelectionGetGeometry = Text.etoErrors_NoSelectionGetGeometry;
        public static  string etoErrors_NotSurface = Text.etoErrors_NotSurface;
        public static  string etoErrors_invalidBox = Text.etoErrors_invalidBox;
        public static  string etoSetVector = Text.etoSetVector;
        public static  string etoPickCircle = Text.etoPickCircle;
        public static  string etoGetRectangle = Text.etoGetRectangle;
        public static  string etoPickPlane = Text.etoPickPlane;
        public static  string etoSetPoint = Text.etoSetPoint;
        public static  string etoSetNormal = Text.etoSetNormal;
        /// <summary>
        /// From here through etoSparkExportHeader the captions are literals held in static,
        /// non-readonly fields. They stay in English unless code assigns them at run time.
        /// </summary>
        public static  string etoPathFolder = "Set Folder";
        public static  string etoPathFile = "Set File";
        public static  string etoPathBrowse = "Browse for File";
        public static  string etoMetaData = "MetaData";
        public static  string etoSparkSaveDialog = "Select file path";
        public static  string etoSparkExportHeader = "Export";

        /// <summary>
        /// Strings for the brick feature: a line prompt and the add and remove captions for
        /// metadata, all from Text.
        /// </summary>
        public static  string brickGetLine = Text.brickGetLine;
        public static  string brickMetaDataAdd = Text.brickMetaDataAdd;
        public static  string brickMetaDataRemove = Text.brickMetaDataRemove;

        /// <summary>
        /// Labels for the colour editor's channel and hex fields, read from Text.
        /// </summary>
        public static  string etoColorRed = Text.etoColorRed;
        public static  string etoColorBlue = Text.etoColorBlue;
        public static  string etoColorGreen = Text.etoColorGreen;
        public static  string etoColorHex = Text.etoColorHex;

        /// <summary>
        /// Property labels are grouped by geometry kind, in the order point, line, vector, curve,
        /// mesh, brep, surface, box, circle, rectangle and plane. Each reads its own Text member,
        /// so a kind's labels can be reworded without touching the others.
        /// </summary>
        public static  string etoPropPointCoordinates = Text.etoPropPointCoordinates;
        public static  string etoPropLineStart = Text.etoPropLineStart;
        public static  string etoPropLineEnd = Text.etoPropLineEnd;
        public static  string etoPropLineLength = Text.etoPropLineLength;
        public static  string etoPropVectorLength = Text.etoPropVectorLength;
        public static  string etoPropCurveLength = Text.etoPropCurveLength;
        public static  string etoPropCurveStatus = Text.etoPropCurveStatus;
        public static  string etoPropCurveIsPlanar = Text.etoPropCurveIsPlanar;
        public static  string etoPropCurveDegree = Text.etoPropCurveDegree;
        public static  string etoPropMeshVertexCount = Text.etoPropMeshVertexCount;
        public static  string etoPropMeshIsClosed = Text.etoPropMeshIsClosed;
        public static  string etoPropMeshFaceCount = Text.etoPropMeshFaceCount;
        public static  string etoPropMeshHasNgons = Text.etoPropMeshHasNgons;
        public static  string etoPropMeshVolume = Text.etoPropMeshVolume;
        public static  string etoPropBrepFaceCount = Text.etoPropBrepFaceCount;
        public static  string etoPropBrepIsClosed = Text.etoPropBrepIsClosed;
        public static  string etoPropBrepNakedEdgeCount = Text.etoPropBrepNakedEdgeCount;
        public static  string etoPropSurfaceArea = Text.etoPropSurfaceArea;
        public static  string etoPropSurfaceIsPlanar = Text.etoPropSurfaceIsPlanar;
        public static  string etoPropBoxWidth = Text.etoPropBoxWidth;
        public static  string etoPropBoxDepth = Text.etoPropBoxDepth;
        public static  string etoPropBoxHeight = Text.etoPropBoxHeight;
        public static  string etoPropCircleRadius = Text.etoPropCircleRadius;
        public static  string etoPropCircleCentroid = Text.etoPropCircleCentroid;
        public static  string etoPropRectArea = Text.etoPropRectArea;
        public static  string etoPropRectWidth = Text.etoPropRectWidth;
        public static  string etoPropRectHeight = Text.etoPropRectHeight;
        public static  string etoPropRectPlane = Text.etoPropRectPlane;
        public static  string etoPropPlaneOrigin = Text.etoPropPlaneOrigin;
        public static  string etoPropPlaneNormal = Text.etoPropPlaneNormal;

        /// <summary>
        /// The object-panel strings in this long block are all const literals. Editing any of them
        /// therefore only reaches code in other assemblies once that code is recompiled.
        /// </summary>
        public const string etoPanel_RhinoObj_Title_Default = "Rhino Object";
        public const string etoPanel_RhinoObj_Title_Box = "Box";
        public const string etoPanel_RhinoObj_Title_Extrusion = "Extrusion";
        public const string etoPanel_RhinoObj_Title_Cylinder = "Cylinder";
        public const string etoPanel_RhinoObj_Title_Tube = "Tube";
        public const string etoPanel_RhinoObj_Title_Cone = "Cone";
        public const string etoPanel_RhinoObj_Title_Sphere = "Sphere";
        public const string etoPanel_RhinoObj_Title_Brep = "Brep";
        public const string etoPanel_RhinoObj_Title_Circle = "Circle";
        public const string etoPanel_RhinoObj_Title_Arc = "Arc";
        public const string etoPanel_RhinoObj_Title_Curve = "Curve";
        public const string etoPanel_RhinoObj_Title_Line = "Line";
        public const string etoPanel_RhinoObj_Title_Mesh = "Mesh";
        public const string etoPanel_RhinoObj_Title_Surface = "Surface";
        /// <summary>
        /// Non-planar surfaces get a title of their own, separate from the plain Surface title
        /// above.
        /// </summary>
        public const string etoPanel_RhinoObj_Title_SurfaceNonPLanar = "Non-Planar Surface";
        public const string etoPanel_RhinoObj_Title_Point = "Point";
        public const string etoPanel_RhinoObj_Title_Polyline = "Polyline";
        public const string etoPanel_RhinoObj_Title_Rectangle = "Rectangle";
        public const string etoPanel_RhinoObj_Title_SubD = "SubD";
        /// <summary>
        /// The field named for an instance shows the text Block.
        /// </summary>
        public const string etoPanel_RhinoObj_Title_Instance = "Block";
        public const string etoPanel_RhinoObj_CreateCopy = "Create Copy";
        /// <summary>
        /// The title used when more than one geometry is selected, as opposed to the per-kind
        /// titles above.
        /// </summary>
        public const string etoPanel_RhinoObj_TitleMultiple = "Multiple Geometries Selected";
        /// <summary>
        /// Caption for the minimal bounding box action. Its computation-mode and step labels appear
        /// further down in this block.
        /// </summary>
        public const string etoPanel_MinBBox = "Try Get Minimal BBox";
        public const string etoPanel_GroupTitle_Properties = "Properties";
        public const string etoPanel_GroupTitle_Functions = "Functions";
        public const string etoPanel_GroupTitle_Transform = "Transform";
        public const string etoPanel_RhinoObj_SetStartPt = "Set Start Pt";
        public const string etoPanel_RhinoObj_SetEndPt = "Set End Pt";
        /// <summary>
        /// Line-panel actions: adding a mid, start or end point or division points, with a separate
        /// label for the number of divisions.
        /// </summary>
        public const string etoPanel_RhinoLine_AddMid = "Add Mid Pt";
        public const string etoPanel_RhinoLine_AddStart = "Add Start Pt";
        public const string etoPanel_RhinoLine_AddEnd = "Add End Pt";
        public const string etoPanel_RhinoLine_AddDivision = "Add Division Pts";
        public const string etoPanel_RhinoLine_DivisionNr = "Number of Divisions";
        public const string etoPanel_RhinoLine_ExtendLabel = "Extension Location";
        public const string etoPanel_RhinoLine_Extend = "Extend";
        /// <summary>
        /// The three extension locations offered for a line. The centre option's text states that
        /// both ends are extended.
        /// </summary>
        public const string etoPanel_RhinoLine_ExtendStart = "Start";
        public const string etoPanel_RhinoLine_ExtendCenter = "Center (Both Ends)";
        public const string etoPanel_RhinoLine_ExtendEnd = "End";
        /// <summary>
        /// Texts with CommandLine in their name are separate constants per object kind, not one
        /// template filled with a title.
        /// </summary>
        public const string etoPanel_RhinoLine_CommandLine_Update = "Updating Line Object";
        public const string etoPanel_RhinoLine_CommandLine_ExtendLine = "Extend Line";
        public const string etoPanel_RhinoArc_CommandLine_Update = "Updating Arc Object";
        /// <summary>
        /// The rotate prompt only names the unit, degrees, and carries no value of its own.
        /// </summary>
        public const string etoPanel_RhinoArc_Prompt_Rotate = "In Degrees";
        public const string etoPanel_RhinoArc_Center = "Center";
        public const string etoPanel_RhinoArc_Radius = "Radius";
        public const string etoPanel_RhinoArc_SetCenter = "Set Center";
        public const string etoPanel_RhinoArc_Length = "Length";
        public const string etoPanel_RhinoArc_Rotate = "Rotate";
        public const string etoPanel_RhinoArc_AddCenter = "Add Center";
        public const string etoPanel_RhinoArc_AddAxis = "Add Axis";
        public const string etoPanel_RhinoCircle_Area = "Area";
        public const string etoPanel_RhinoCircle_AddCenter = "Add Center Pt";
        public const string etoPanel_RhinoCircle_CreateAxisLine = "Create Axis Line";
        public const string etoPanel_RhinoCircle_Circumference = "Circumference";
        public const string etoPanel_RhinoCircle_CommandLine_Update = "Updating Circle Object";
        /// <summary>
        /// These two prompts tell the user that the circumference and area fields are rounded using
        /// the document's absolute tolerance. No rounding happens in this class.
        /// </summary>
        public const string etoPanel_RhinoCircle_Prompt_Circumference = "Circumference field applies a rounding according to document Absolute Tolerance.";
        public const string etoPanel_RhinoCircle_Prompt_Area = "Area field applies a rounding according to document Absolute Tolerance.";
        /// <summary>
        /// A generic message for rejected input, not tied to any one object kind.
        /// </summary>
        public const string etoPanel_Input_Invalid = "Entered invalid value.";
        /// <summary>
        /// The array strings pair a count and a spacing for each axis (Number in X/Y/Z and Distance
        /// in X/Y/Z), alongside the create caption and its failure message.
        /// </summary>
        public const string etoPanel_RhinoObj_Create = "Create Array";
        public const string etoPanel_RhinoObj_Error = "Cannot Create Array";
        public const string etoPanel_RhinoObj_Array_X = "Number in X";
        public const string etoPanel_RhinoObj_Array_Y = "Number in Y";
        public const string etoPanel_RhinoObj_Array_Z = "Number in Z";
        public const string etoPanel_RhinoObj_Array_Xdistance = "Distance in X";
        public const string etoPanel_RhinoObj_Array_Ydistance = "Distance in Y";
        public const string etoPanel_RhinoObj_Array_Zdistance = "Distance in Z";
        public const string etoPanel_RhinoBrep_CommandLine_Update = "Updating Brep Object";
        /// <summary>
        /// Cone labels: a base radius, a height, and a combined field whose text covers both a
        /// trunk radius and the apex.
        /// </summary>
        public const string etoPanel_RhinoBrep_Cone_Apex = "Trunk Radius / Cone Apex";
        public const string etoPanel_RhinoBrep_Cone_Base = "Base Radius";
        public const string etoPanel_RhinoBrep_Cone_Height = "Cone Height";
        public const string etoPanel_RhinoMesh_CommandLine_Update = "Updating Brep Object";
        public const string etoPanel_RhinoBox_CommandLine_Update = "Updating Box Object";
        /// <summary>
        /// Caption for offsetting a box, next to the box update text.
        /// </summary>
        public const string etoPanel_RhinoBox_Offset = "Offset Box Object";
        public const string etoPanel_RhinoCylinder_CommandLine_Update = "Updating Cylinder Object";
        public const string etoPanel_RhinoObj_Extrusion_Update = "Updating Extrusion Object";
        /// <summary>
        /// Extrusion actions: getting a profile curve, adding an axis, capping the top and bottom
        /// ends separately, and creating a pipe.
        /// </summary>
        public const string etoPanel_RhinoObj_Extrusion_GetProfile = "Get Profile Curve";
        public const string etoPanel_RhinoObj_Extrusion_AddAxis = "Add Axis";
        public const string etoPanel_RhinoObj_Extrusion_CapTop = "Cap Top";
        public const string etoPanel_RhinoObj_Extrusion_CapBottom = "Cap Bottom";
        public const string etoPanel_RhinoObj_Extrusion_CreatePipe = "Create Pipe";
        public const string etoPanel_RhinoRect_CommandLine_Update = "Updating Rectangle Object";
        public const string etoPanel_RhinoRect_SetCentroid = "Set Centroid";
        public const string etoPanel_RhinoCurve_AddDivision = "Add Division Pts";
        public const string etoPanel_RhinoCurve_CommandLine_Update = "Updating Curve Object";
        /// <summary>
        /// Polyline texts, including the label shown when a polyline has no area and the actions
        /// that extract mid points and vertices.
        /// </summary>
        public const string etoPanel_RhinoPolyline_NoArea = "No Area";
        public const string etoPanel_RhinoPolyline_Segments = "Segments";
        public const string etoPanel_RhinoPolyline_Highlights = "Highlight Subobjects";
        public const string etoPanel_RhinoPolyline_Close = "Close Polyline";
        public const string etoPanel_RhinoPolyline_GetMid = "Extract Mid Points";
        public const string etoPanel_RhinoPolyline_ExtractVertices = "Extract Vertices";
        /// <summary>
        /// PlaneSurf and PlanarSurf have separate update texts, so the two surface kinds are
        /// announced differently on the command line.
        /// </summary>
        public const string etoPanel_RhinoCurve_PlaneSurfRecord = "Updating PlaneSurf Object";
        public const string etoPanel_RhinoCurve_PlanarSurfRecord = "Updating PlanarSurf Object";
        public const string etoPanel_RhinoCurve_PlanarSurf_Trim = "Is Trimmed";
        public const string etoPanel_RhinoObj_DubBorder = "Dub Border";
        public const string etoPanel_RhinoObj_AddCenterPt = "Add CenterPoint";
        public const string etoPanel_RhinoObj_Flip = "Flip";
        public const string etoPanel_RhinoObj_AddDiagonals = "Add Diagonals";
        /// <summary>
        /// The text Add Axis is held by three separate constants (arc, extrusion and this generic
        /// one). Changing one leaves the other two as they are.
        /// </summary>
        public const string etoPanel_RhinoObj_AddAxis = "Add Axis";
        public const string etoPanel_Sphere_CommandLine_Update = "Updating Sphere Object";
        /// <summary>
        /// Labels for the bounding box computation mode, Quick or Heavy, followed by the step
        /// choices. Each step label carries its own slowness note. As plain arithmetic, 360 degrees
        /// hold 72 steps of 5, 180 of 2, 360 of 1 and 720 of 0.5.
        /// </summary>
        public const string etoPanel_RhinoObj_BBoxLabel = "Computation Mode";
        public const string etoPanel_RhinoObj_BBoxModeQuick = "Quick";
        public const string etoPanel_RhinoObj_BBoxModeSlow = "Heavy";
        public const string etoPanel_RhinoObj_BBox_Step5 = "5 degree steps (Slow)";
        public const string etoPanel_RhinoObj_BBox_Step2 = "2 degree steps (Slow)";
        public const string etoPanel_RhinoObj_BBox_Step1 = "1 degree steps (Slow)";
        public const string etoPanel_RhinoObj_BBox_Step05 = "0.5 degree steps (Very Slow)";
        /// <summary>
        /// A warning for planar curves: their bounding box comes out with zero height.
        /// </summary>
        public const string etoPanel_RhinoObj_BBox_PromptPlanar = "Curve is planar. Resulting Bounding Box will have 0 height.";
        public const string etoPanel_RhinoObj_NonPlanarSurface_Info = "Updating Non-Planar Object";

        /// <summary>
        /// Two literal status texts kept as static fields, so code can replace either at run time.
        /// Nothing here ties them to etoPropCurveStatus.
        /// </summary>
        public static string etoProp_StatusClosed = "Closed";
        public static string etoProp_StatusNotClosed = "Not Closed";

        /// <summary>
        /// Agreement dialog title and header, both read from Header.
        /// </summary>
        public static string agreementDialog_Title = Header.agreementDialog_Title;
        public static string agreementDialog_Header = Header.agreementDialog_Header;

        /// <summary>
        /// The evaluation form labels for first name, last name and email come from PersonalData,
        /// not from Licensing.
        /// </summary>
        public static string etoLicensing_EvaluationLabelFirst = PersonalData.Firstname;
        public static string etoLicensing_EvaluationLabelLast = PersonalData.LastName;
        public static string etoLicensing_EvaluationLabelEmail = PersonalData.Email;
        public static string etoLicensing_Title = Licensing.etoLicensing_Title;
        public static string etoLicensing_DialogTitle_Activation = Licensing.etoLicensing_DialogTitle_Activation;
        /// <summary>
        /// BuyApeLink is also the source for licen_RunMode_Button_BuyLink below. The two fields
        /// start with the same value but are independent afterwards.
        /// </summary>
        public static string etoLicensing_BuyApeLink = Url.BuyApeLink;
        public static string etoLicensing_RhinoAccountsLink = Url.etoLicensing_RhinoAccountsLink;

        /// <summary>
        /// Each of the three run modes, Free, Licensed and Trial, has a header and a description
        /// field, all read from Licensing.
        /// </summary>
        public static string licen_License_PurchasedMode = Licensing.licen_License_PurchasedMode;
        public static string licen_License_ModeSelection = Licensing.licen_License_ModeSelection;
        public static string licen_RunMode_Header_Free = Licensing.licen_RunMode_Header_Free;
        public static string licen_RunMode_Header_Licensed = Licensing.licen_RunMode_Header_Licensed;
        public static string licen_RunMode_Header_Trial = Licensing.licen_RunMode_Header_Trial;
        public static string licen_RunMode_Description_Free = Licensing.licen_RunMode_Description_Free;
        public static string licen_RunMode_Description_Licensed = Licensing.licen_RunMode_Description_Licensed;
        public static string licen_RunMode_Description_Trial = Licensing.licen_RunMode_Description_Trial;

        /// <summary>
        /// Run-mode buttons: one run button per mode, plus separate buttons for requesting a trial
        /// and buying a license.
        /// </summary>
        public static string licen_RunMode_Button_FreeRun = Licensing.licen_RunMode_Button_FreeRun;
        public static string licen_RunMode_Button_TrialRun = Licensing.licen_RunMode_Button_TrialRun;
        public static string licen_RunMode_Button_TrialRequest = Licensing.licen_RunMode_Button_TrialRequest;
        public static string licen_RunMode_Button_LicensedRun = Licensing.licen_RunMode_Button_LicensedRun;
        public static string licen_RunMode_Button_LicensedBuy = Licensing.licen_RunMode_Button_LicensedBuy;
        public static string licen_RunMode_Button_BuyLink = Url.BuyApeLink;

        /// <summary>
        /// Strings for the trial request form and its confirmation step, including the industry
        /// drop-down label and the add-to-Zoo button.
        /// </summary>
        public static string licen_Request_Title = Licensing.licen_Request_Title;
        public static string licen_Request_Header = Licensing.licen_Request_Header;
        public static string licen_Request_Drop_IndustryLabel = Licensing.licen_Request_Drop_IndustryLabel;
        public static string licen_Request_Button_Req = Licensing.licen_Request_Button_Req;
        public static string licen_Request_Button_Back = Licensing.licen_Request_Button_Back;
        public static string licen_Request_Description_Confirmation = Licensing.licen_Request_Description_Confirmation;
        public static string licen_Request_Button_AddZoo = Licensing.licen_Request_Button_AddZoo;
        public static string licen_Request_Title_Confirmation = Licensing.licen_Request_Title_Confirmation;
        public static string licen_Request_Buttton_Added = Licensing.licen_Request_Buttton_Added;

        /// <summary>
        /// The default entry text for the country drop-down, read from Licensing as the field name
        /// is written.
        /// </summary>
        public static string licen_Activatiob_Drop_DefaultCountry = Licensing.licen_Activatiob_Drop_DefaultCountry;

        /// <summary>
        /// Activation dialog captions: activate, skip and update, under one title.
        /// </summary>
        public static string licen_License_ActivateTitle = Licensing.licen_License_ActivateTitle;
        public static string licen_License_Activate = Licensing.licen_License_Activate;
        public static string licen_License_ActivateSkip = Licensing.licen_License_ActivateSkip;
        public static string licen_License_ActivateUpdate = Licensing.licen_License_ActivateUpdate;

        /// <summary>
        /// Three radio-option captions named only by number. Their meaning lies in the Licensing
        /// values they copy.
        /// </summary>
        public static string licen_License_Radio_opt1 = Licensing.licen_License_Radio_opt1;
        public static string licen_License_Radio_opt2 = Licensing.licen_License_Radio_opt2;
        public static string licen_License_Radio_opt3 = Licensing.licen_License_Radio_opt3;

        /// <summary>
        /// Header and description pairs for the Types and Zoo sections.
        /// </summary>
        public static string licen_License_Header_Types = Licensing.licen_License_Header_Types;
        public static string licen_License_Header_Zoo = Licensing.licen_License_Header_Zoo;
        public static string licen_License_Description_Types = Licensing.licen_License_Description_Types;
        public static string licen_License_Description_Zoo = Licensing.licen_License_Description_Zoo;

        /// <summary>
        /// Navigation and retry buttons for the licensing and not-found screens, all from
        /// Licensing.
        /// </summary>
        public static string licen_Licensing_Button_Back = Licensing.licen_Licensing_Button_Back;
        public static string licen_Licensing_Button_Fetch = Licensing.licen_Licensing_Button_Fetch;
        public static string licen_notFound_Button_ManageZoo = Licensing.licen_notFound_Button_ManageZoo;
        public static string licen_notFound_Button_RunFree = Licensing.licen_notFound_Button_RunFree;
        public static string licen_notFound_Button_TryAgain = Licensing.licen_notFound_Button_TryAgain;

        public static string licen_notFound_Title_NoLicense = Licensing.licen_notFound_Title_NoLicense;

        public static string licen_cloudzoo_info = Licensing.licen_cloudzoo_info;

        /// <summary>
        /// These Licensing_ constants sit beside the licen_ fields but do not read the Licensing
        /// class. Their English text is fixed at compile time.
        /// </summary>
        public const string Licensing_General_GoBack = "Go Back";
        public const string Licensing_General_Next = "Next";
        public const string Licensing_Mode_Title = "Ape License Mode";
        public const string Licensing_Mode_SubHeader = "Please Choose a Licensing Option";
        public const string Licensing_Mode_EnterKey = "Enter License Key";
        public const string Licensing_Mode_RequestTrial = "Request Trial License";
        public const string Licensing_Mode_RunFree = "Run in Free Mode";
        public const string Licensing_RequestTrial_SubHeader = "Request Trial License";
        public const string Licensing_Administration_SubHeader = "Please Choose how you want to administer your License";
        public const string Licensing_Administration_Soltavex = "Soltavex Licensing (Recommended)";
        public const string Licensing_Administration_CloudZoo = "McNeel CloudZoo (Some Restrictions Apply)";
        /// <summary>
        /// The embedded \n splits this pop-up text into two lines wherever it is displayed as is.
        /// </summary>
        public const string Licensing_Administration_CloudZooPopUp = "Your License Key will be administered through the McNeel CloudZoo.\nPlease Add the License key to the CloudZoo";
        public const string Licensing_LicenseEntry_SubHeader = "Enter License Key";
        public const string Licensing_LicenseEntry_NeedKey = "Need a Key?";
        public const string Licensing_LicenseEntry_RequestText = "Request Form";
        /// <summary>
        /// RequestLink and ShopLink hold identical text but are separate constants, so either can
        /// be changed without affecting the other.
        /// </summary>
        public const string Licensing_LicenseEntry_RequestLink = "https://shop.soltavex.example/";
        public const string Licensing_LicenseEntry_ShopLinkText = "Buy License";
        public const string Licensing_LicenseEntry_ShopLink = "https://shop.soltavex.example/";
        /// <summary>
        /// Messages for the outcome of a license check: no connection, a check error and a
        /// successful add.
        /// </summary>
        public const string Licensing_LicenseEntry_NoConnection = "Please make sure that the device is connected to the internet, in order to perform license check.";
        public const string Licensing_LicenseEntry_ErrorCheck = "An error occured when checking license.";
        public const string Licensing_LicenseEntry_Added = "Your License has been added succesfully.";
        /// <summary>
        /// This text ends in a colon and a space, so any text joined after it needs no extra
        /// separator.
        /// </summary>
        public const string Licensing_LicenseEntry_KeySent = "A license was sent to: ";

        /// <summary>
        /// Activation form labels for organisation, address and country, read from PersonalData
        /// like the evaluation labels above.
        /// </summary>
        public static string etoActivation_Org = PersonalData.OrganisationName;
        public static string etoActivation_Address = PersonalData.Address;
        public static string etoActivation_Country = PersonalData.Country;

        /// <summary>
        /// Command-line reminders about registration, followed by license-state texts, all copied
        /// from the CommandLine class.
        /// </summary>
        public static string etoActivation_CommandLineReminderNotRegistered = CommandLine.etoActivation_CommandLineReminderNotRegistered;
        public static string etoActivation_CommandLineRegistered = CommandLine.etoActivation_CommandLineRegistered;
        public static string etoActivation_CommandLineReminderSkipped = CommandLine.etoActivation_CommandLineReminderSkipped;
        public static string etoActivation_CommandLineReminderLastDay = CommandLine.etoActivation_CommandLineReminderLastDay;
        public static string etoActivation_CommandLineReminderRegistrationDays = CommandLine.etoActivation_CommandLineReminderRegistrationDays;
        public static string etoLicenseState_Trial = CommandLine.etoLicenseState_Trial;
        public static string etoLicenseState_Viewer = CommandLine.etoLicenseState_Viewer;
        public static string etoLicenseState_Internal = CommandLine.etoLicenseState_Internal;
        public static string etoLicenseState_ExpirationReminderSkipped = CommandLine.etoLicenseState_ExpirationReminderSkipped;

        /// <summary>
        /// TryAgain and Ok come from Text, while the rest of the pop-up strings come from
        /// Licensing.
        /// </summary>
        public static string etoPopUps_TryAgain = Text.TryAgain;
        public static string etoPopUps_Ok = Text.OK;
        public static string etoPopUps_BuyLicense = Licensing.etoPopUps_BuyLicense;
        public static string etoPopUps_ContinueViewer = Licensing.etoPopUps_ContinueViewer;
        public static string etoPopUps_ContinueDev = Licensing.etoPopUps_ContinueDev;
        public static string etoPopUps_ContinueDesigner = Licensing.etoPopUps_ContinueDesigner;
        public static string etoPopUps_Contact = Licensing.etoPopUps_Contact;
        public static string etoPopUps_Quotation = Licensing.etoPopUps_Quotation;
        public static string etoPopUps_NoLicense = Licensing.etoPopUps_NoLicense;
        public static string etoPopUps_EvalMode = Licensing.etoPopUps_EvalMode;
        public static string etoPopUps_EvalExpired = Licensing.etoPopUps_EvalExpired;
        /// <summary>
        /// AllInUse has three Zoo variants beside the base text, each a separate field, so every
        /// case can be worded on its own.
        /// </summary>
        public static string etoPopUps_AllInUse = Licensing.etoPopUps_AllInUse;
        public static string etoPopUps_AllInUseZoo = Licensing.etoPopUps_AllInUseZoo;
        public static string etoPopUps_AllInUseZooDev = Licensing.etoPopUps_AllInUseZooDev;
        public static string etoPopUps_AllInUseZooDesign = Licensing.etoPopUps_AllInUseZooDesign;
        public static string etoPopUps_AboutToExpire = Licensing.etoPopUps_AboutToExpire;
        public static string etoPopUps_CheckEmail = Licensing.etoPopUps_CheckEmail;

        /// <summary>
        /// Messages for a missing designer module and a missing enterprise module, read from
        /// Licensing.
        /// </summary>
        public static string designerModuleMissing = Licensing.designerModuleMissing;
        public static string enterpriseModuleMissing = Licensing.enterpriseModuleMissing;

        /// <summary>
        /// Legal texts: each third-party title (Serilog, JSON, WPF, WPFExtended) has a matching
        /// link field from Url, and the end-user and more-info entries follow the same
        /// text-plus-link pairing.
        /// </summary>
        public static string apeOptionsLegal_LicensedUnder = Text.apeOptionsLegal_LicensedUnder;
        public static string apeOptionsLegal_EndUser = Text.apeOptionsLegal_EndUser;
        public static string apeOptionsLegal_EndUserLink = Url.apeOptionsLegal_EndUserLink;
        public static string apeOptionsLegal_3rdP_Title = Text.apeOptionsLegal_3rdP_Title;
        public static string apeOptionsLegal_3rdP_Serilog = Text.apeOptionsLegal_3rdP_Serilog;
        public static string apeOptionsLegal_3rdP_JSON = Text.apeOptionsLegal_3rdP_JSON;
        public static string apeOptionsLegal_3rdP_WPF = Text.apeOptionsLegal_3rdP_WPF;
        public static string apeOptionsLegal_3rdP_WPFExtended = Text.apeOptionsLegal_3rdP_WPFExtended;
        public static string apeOptionsLegal_3rdP_Serilog_Link = Url.apeOptionsLegal_3rdP_Serilog_Link;
        public static string apeOptionsLegal_3rdP_JSON_Link = Url.apeOptionsLegal_3rdP_JSON_Link;
        public static string apeOptionsLegal_3rdP_WPF_Link = Url.apeOptionsLegal_3rdP_WPF_Link;
        public static string apeOptionsLegal_3rdP_WPFExtended_Link = Url.apeOptionsLegal_3rdP_WPFExtended_Link;
        public static string apeOptionsLegal_MoreInfo = Text.apeOptionsLegal_MoreInfo;
        public static string apeOptionsLegal_MoreInfoLink = Url.apeOptionsLegal_MoreInfoLink;

        /// <summary>
        /// Options page captions for general, security and privacy settings, all from Text. The
        /// script policy choices are Always Ask and Never Allow.
        /// </summary>
        public static string apeOptionsCheckUpdates = Text.apeOptionsCheckUpdates;
        public static string apeOptionsGeneralSettings = Text.apeOptionsGeneralSettings;
        public static string apeOptionsBakeFolder = Text.apeOptionsBakeFolder;
        public static string apeOptionsDefaultFolder = Text.apeOptionsDefaultFolder;
        public static string apeOptionsSelectFolder = Text.apeOptionsSelectFolder;
        public static string apeOptionsSecuritySettings = Text.apeOptionsSecuritySettings;
        public static string apeOptionsExecuteScripts = Text.apeOptionsExecuteScripts;
        public static string apeOptionsPolicyScripts = Text.apeOptionsPolicyScripts;
        public static string apeOptionsAlwaysAsk = Text.apeOptionsAlwaysAsk;
        public static string apeOptionsNeverAllow = Text.apeOptionsNeverAllow;
        public static string apeOptionsPrivacySettings = Text.apeOptionsPrivacySettings;
        public static string apeOptionsEnableChecks = Text.apeOptionsEnableChecks;
        public static string apeOptionsLicenseNotices = Text.apeOptionsLicenseNotices;
        public static string apeOptionsDevelopersText = Text.apeOptionsDevelopersText;

        /// <summary>
        /// The language settings list exactly two languages, English and German, together with a
        /// notice and a change caption.
        /// </summary>
        public static string apeOptionsLanguagePreference = Text.apeOptionsLanguagePreference;
        public static string apeOptionsEnglish = Text.apeOptionsEnglish;
        public static string apeOptionsGerman = Text.apeOptionsGerman;
        public static string apeOptionsLanguageNotice = Text.apeOptionsLanguageNotice;
        public static string apeOptionsLanguageSettings = Text.apeOptionsLanguageSettings;
        public static string apeOptionsLanguageChange = Text.apeOptionsLanguageChange;



        /////////////////////////////////////////////////////////////
        /////////////////// PROFILE TOOL ///////////////////////
        /////////////////////////////////////////////////////////

        public const string profileTool_Title = "Adaptive Profiles";

        /// <summary>
        /// The profile tool strings are literals throughout, but they mix const and static fields.
        /// A const change needs callers to be rebuilt, while a static one can also be reassigned at
        /// run time.
        /// </summary>
        public const string profileTool_Toolbar_CreateProfile = "Create Profile Section";
        public const string profileTool_Toolbar_CreateExtrusion = "Extrude Profile Section";
        public const string profileTool_Toolbar_Rename = "Rename Profile Section";
        public const string profileTool_Toolbar_EditMode = "Start Edit Features Mode";
        public const string profileTool_Toolbar_AddHoles = "Add Holes to Profile Extrusion";

        public static string profileTool_General_HeadDiameter = "Head Diameter";
        public static string profileTool_General_Depth = "Depth";
        /// <summary>
        /// Color is the only const among these general profile-tool labels; its neighbours are
        /// static fields.
        /// </summary>
        public const string profileTool_General_Color = "Color";
        public static string profileTool_General_ColorOther = "Other";
        public static string profileTool_General_Diameter = "Diameter";
        public static string profileTool_General_Through = "Through All";
        /// <summary>
        /// The tooltip text differs from the Diameter label it accompanies and names the hole
        /// explicitly.
        /// </summary>
        public static string profileTool_General_DiameterToolTip = "Hole Diameter";

        public const string profileTool_Section_LabelName = "Profile Section Name";
        /// <summary>
        /// Caption for the option of deleting the input when a section is created.
        /// </summary>
        public const string profileTool_Section_DeleteInput = "Delete Input on Creation";

        /// <summary>
        /// Titles for the hole properties pop-up and for its row properties.
        /// </summary>
        public static string profileTool_Popup_Title = "Hole Properties";
        public static string profileTool_Popup_TitleRow = "Row Properties";

        /// <summary>
        /// Row settings: the spacing between holes and whether the start and end points are
        /// included.
        /// </summary>
        public static string profileTool_Row_Spacing = "Spacing Between Holes";
        public static string profileTool_Row_IncludeStart = "Include Start Point";
        public static string profileTool_Row_IncludeEnd = "Include End Point";

        /// <summary>
        /// The hole type drop-down offers three types: clearance, countersunk and stepped.
        /// </summary>
        public static string profileTool_Popup_DropdownType = "Hole Type";
        public static string profileTool_Popup_DropdownType_Clearance = "Clearance Hole";
        public static string profileTool_Popup_DropdownType_Countersunk = "Countersunk Hole";
        public static string profileTool_Popup_DropdownType_Stepped = "Stepped Hole";

        /// <summary>
        /// The clearance depth label and its tooltip currently hold the same text as two separate
        /// fields.
        /// </summary>
        public static string profileTool_ClearanceHole_Depth = "Clearance Depth";
        public static string profileTool_ClearanceHole_DepthTooltip = "Clearance Depth";

        /// <summary>
        /// Label for the countersunk hole's sink angle.
        /// </summary>
        public static string profileTool_CounterSunk_SinkAngle = "Sink Angle";

        /// <summary>
        /// Label for the stepped hole's bore depth.
        /// </summary>
        public static string profileTool_Stepped_BoreDepth = "Bore Depth";

        /// <summary>
        /// Titles for the features properties and for the top-right and top-left feature panels.
        /// </summary>
        public static string features_Properties_Title = "Properties";
        public static string features_TopRight_Title = "Features - Top Right";
        public static string features_TopLeft_Title = "Features - Top Left";

        /// <summary>
        /// Each miter end has a plane label, a pick button and two angle labels, one per axis. The
        /// End fields below mirror these Start fields.
        /// </summary>
        public static string profileTool_Properties_MiterStart = "Miter Start Plane";
        public static string profileTool_Properties_MiterStart_Button = "Pick Start Plane";
        public static string profileTool_Properties_MiterStart_AngleX = "Miter Start Angle X";
        public static string profileTool_Properties_MiterStart_AngleY = "Miter Start Angle Y";

        public static string profileTool_Properties_MiterEnd = "Miter End Plane";
        public static string profileTool_Properties_MiterEnd_Button = "Pick End Plane";
        public static string profileTool_Properties_MiterEnd_AngleX = "Miter End Angle X";
        public static string profileTool_Properties_MiterEnd_AngleY = "Miter End Angle Y";

        /// <summary>
        /// Labels for the maximum length and the axis length of a profile.
        /// </summary>
        public static string profileTool_Properties_MaxLength = "Max Length";
        public static string profileTool_Properties_AxisLength = "Axis Length";

        /// <summary>
        /// Buttons for extracting the section curve and the axis curve.
        /// </summary>
        public static string profileTool_Properties_SectionButton = "Extract Section Curve";
        public static string profileTool_Properties_AxisButton = "Extract Axis Curve";

        /// <summary>
        /// Title of the edit mode window.
        /// </summary>
        public static string editForm_WindowTitle = "Edit Mode";

        public static string editForm_Buttons_Apply = "Apply Changes";
        /// <summary>
        /// Holds its own literal Cancel, independent of the Cancel field copied from Text near the
        /// top of the class.
        /// </summary>
        public static string editForm_Buttons_Cancel = "Cancel";

        /// <summary>
        /// Command prompts for subtracting solids, converting an extrusion and extracting a
        /// profile.
        /// </summary>
        public static string profileTool_Commands_Subtract = "Select solids to subtract";
        public static string profileTool_Commands_ConvertExtrusion = "Select Extrusion to Convert";
        public static string profileTool_Commands_ExtractProfile = "Extract Profile";

    }

}
