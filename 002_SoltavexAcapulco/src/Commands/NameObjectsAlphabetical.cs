/*
 * Names a set of Rhino objects with a generated sequence of letters, or of letters and digits, and
 * can also lock, hide, group and mark each object with a text dot. RunCommand takes its objects
 * from the panel's shared selection, or prompts for them when that list is empty. It then builds
 * an option prompt through GetNames, seeded from values stored in SharedParameters, and mirrors
 * each option click into the ParamSingleton. When the prompt ends, NameGenerator supplies one name
 * per object and the names and attributes are written back. The final settings and the next start
 * string are then saved to SharedParameters, and the shared selection is cleared.
 */
using Soltavex.Acapulco.EtoForms;
using Soltavex.Acapulco.Helpers;
using Soltavex.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Acapulco.Commands
{
    /// <summary>
    /// The GUID attribute gives the command a fixed identity that Rhino uses to register it.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1F508AA1-9DD4-4895-B86A-C8BBFD0E705E")]
    public class NameObjectsAlphabetical : Command
    {
        /// <summary>
        /// Holds the most recently constructed command object, which the Instance property returns.
        /// </summary>
        static NameObjectsAlphabetical _instance;
        /// <summary>
        /// Opens the naming panel as soon as Rhino constructs the command, so the panel is there
        /// before the command first runs.
        /// </summary>
        public NameObjectsAlphabetical()
        {
            Panels.IsPanelVisible(typeof(EtoForms.NameObjectsPanel));
            Panels.OpenPanel(NameObjectsPanel.PanelId, true);
            _instance = this;
        }

        ///<summary>The only instance of the NameObjectsAlphabetical command.</summary>
        public static NameObjectsAlphabetical Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The name typed at the Rhino command line to start this command.
        /// </summary>
        public override string EnglishName
        {
            get { return "acNameObjectsAlphabetical"; }
        }

        /// <summary>
        /// Returns the GetObject result if picking fails, and Cancel if nothing is picked or the
        /// option prompt is cancelled; otherwise it applies names and returns Success.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("acNameObjects - Alphabetical Naming - Command Initialized");
            var panelId = NameObjectsPanel.PanelId;
            // The flag decides whether the panel is opened again below.
            bool isVisible = Panels.IsShowing(ShowPanelReason.Active);
            _ = (NameObjectsPanel)Panels.GetPanel(panelId, doc);

            if (!isVisible)
                Panels.OpenPanel(panelId, true);

            ParamSingleton paramSingleton = ParamSingleton.GetInstance();

            // Records scheme type 1 for this run, both in the in-memory singleton and in the
            // stored settings.
            paramSingleton.Type = 1;
            SharedParameters.SetInt(SharedParameters.keyType, 1);

            Log.Information("acNameObjects - Alphabetical Naming - Panel Visible");

            // Every later step works on this list; it is filled either from the prompt below or by
            // taking the panel's list.
            List<ObjRef> objRefs = new List<ObjRef>();

            // The GetObject allows preselection, so objects that are already selected are taken
            // without a prompt.
            GetObject go = PrepareObjectSelection("Get Objects");

            List<RhinoObject> selectedObjects = new List<RhinoObject>();

            // Objects picked through the hidden acNameObjectsGetObj command arrive in this list;
            // when it is non-empty, the pick prompt is skipped.
            List<ObjRef> panelSelection = SharedParameters.sharedSelection;

            if (panelSelection.Count == 0)
            {
                // Task 1: Get Objects by user
                GetResult getResult;
                // GetMultiple(0, 0) accepts any number of objects; the loop repeats only while an
                // option result comes back and leaves on the first object result.
                do
                {
                    getResult = go.GetMultiple(0, 0);

                    // Escape or a failed pick ends the command with that same result, before
                    // anything is changed.
                    if (go.CommandResult() != Result.Success)
                        return go.CommandResult();

                    if (getResult == GetResult.Object)
                    {
                        var objectRefs = go.Objects();
                        foreach (var objectRef in objectRefs)
                        {
                            selectedObjects.Add(objectRef.Object());
                        }
                        break;
                    }

                } while (getResult == GetResult.Option);

                // A pick that yields no objects cancels the command.
                if (selectedObjects.Count < 1)
                    return Result.Cancel;

                //overwrite ObjRef list with list of selected objects
                foreach (var objectRef in go.Objects())
                {
                    objRefs.Add(objectRef);
                    // Incremented once for each reference added here, the same way the hidden pick
                    // command does it.
                    SharedParameters.PanelValidator++;
                }
            }
            else
            {
                // This assigns the shared list itself rather than a copy, so the Clear at the end
                // empties the same list that objRefs may still refer to.
                objRefs = panelSelection;
            }

            // Task 2: Setup Step

            GetOption go_Options = GetNames(out GetString outPrefixOp, out string outPrefix, out GetString outSuffixOp, out string outSuffix, out OptionToggle lockObjs, out OptionToggle hideObjs, out OptionToggle createDot, out OptionToggle group, out OptionToggle overWrite, out OptionToggle append, out OptionToggle ignore, out GetString aphStart, out string outStartString, out OptionInteger alphaCharCount, out OptionToggle alphaNumbering, out List<int> optionsIndices);

            //set defaults
            string prefix = outPrefix;
            // The local prefix, suffix and start string begin as the stored values returned by
            // GetNames and change only when the user types a new string.
            string suffix = outSuffix;
            string startString = outStartString;

            // Task 3: Get Options

            GetResult getOptResult;
            // Each pass handles one option click and returns to the prompt. Enter or another
            // non-option result ends the loop, and the values gathered so far are then applied.
            // A cancel reported below ends the command without applying anything.
            while (true)
            {
                // Toggle and integer options update their own objects before Get returns, so the
                // branches below only read CurrentValue and copy it into the singleton.
                getOptResult = go_Options.Get();

                //check if Get is canceled
                if (getOptResult == GetResult.Cancel)
                {
                    RhinoApp.WriteLine("User Cancelled");
                    return Result.Cancel;
                }

                // Enter with nothing typed (the prompt accepts nothing) or any other non-option
                // result leaves the loop, and the gathered values are then applied.
                if (getOptResult != GetResult.Option)
                    break;

                // The positions in optionsIndices follow the list built in GetNames: 0 Prefix, 1
                // Suffix, 2 LockObj, 3 HideObj, 4 CreateDots, 5 GroupDots, 6 Overwrite, 7 Append,
                // 8 IgnoreNamed, 9 StartString, 10 CharCount, 11 UseNumbers.
                if (go_Options.OptionIndex() == (optionsIndices[0]))
                {
                    // Opens a second prompt; only a typed string replaces the prefix, and pressing
                    // Enter on an empty line keeps the current one.
                    if (outPrefixOp.GetLiteralString() == GetResult.String)
                    {
                        prefix = outPrefixOp.StringResult();
                        paramSingleton.Prefix = prefix;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[1]))
                {
                    if (outSuffixOp.GetLiteralString() == GetResult.String)
                    {
                        suffix = outSuffixOp.StringResult();
                        paramSingleton.Suffix = suffix;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[2]))
                {
                    // Lock and hide are kept exclusive: switching LockObj on also switches HideObj
                    // off.
                    if (lockObjs.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Locking Objects");
                        paramSingleton.Lock = true;

                        if (hideObjs.CurrentValue == true)
                        {
                            hideObjs.CurrentValue = false;
                            paramSingleton.Hide = false;
                        }
                    }
                    else if (lockObjs.CurrentValue == false)
                    {
                        paramSingleton.Lock = false;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[3]))
                {
                    // The reverse of the lock rule: switching HideObj on also switches LockObj
                    // off.
                    if (hideObjs.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Hiding Objects");
                        paramSingleton.Hide = true;
                        if (lockObjs.CurrentValue == true)
                        {
                            lockObjs.CurrentValue = false;
                            paramSingleton.Lock = false;
                        }
                    }
                    else if (hideObjs.CurrentValue == false)
                    {
                        paramSingleton.Hide = false;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[4]))
                {
                    // Switching dots off also switches GroupDots off; switching dots on leaves
                    // grouping as it was.
                    if (createDot.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Creating Dots");
                        paramSingleton.Dot = true;
                    }
                    else if (createDot.CurrentValue == false)
                    {
                        group.CurrentValue = false;
                        paramSingleton.Group = false;
                        paramSingleton.Dot = false;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[5]))
                {
                    if (group.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Grouping Dots");
                        paramSingleton.Group = true;
                    }
                    else if (group.CurrentValue == false)
                    {
                        paramSingleton.Group = false;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[6]))
                {
                    // After either Overwrite or Append is clicked, the two always hold opposite
                    // values; for example, Overwrite on sets Append off, and Overwrite off sets
                    // Append on.
                    if (overWrite.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Overwriting Names");
                        append.CurrentValue = false;
                        paramSingleton.Append = false;
                    }
                    else if (overWrite.CurrentValue == false)
                    {
                        append.CurrentValue = true;
                        paramSingleton.Append = true;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[7]))
                {
                    // Mirrors the Overwrite branch: Append on turns Overwrite off, and Append off
                    // turns it back on.
                    if (append.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Appending Names");
                        overWrite.CurrentValue = false;
                        paramSingleton.Overwrite = false;
                    }
                    else if (append.CurrentValue == false)
                    {
                        overWrite.CurrentValue = true;
                        paramSingleton.Overwrite = true;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[8]))
                {
                    if (ignore.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Numeric Naming - Ignoring Named");
                        paramSingleton.Ignore = true;
                    }
                    else if (ignore.CurrentValue == false)
                    {
                        paramSingleton.Ignore = false;
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[9]))
                {
                    // The typed start string is checked against the current UseNumbers setting; a
                    // rejected string falls back to SharedParameters.defAphStartString.
                    if (aphStart.GetLiteralString() == GetResult.String)
                    {
                        startString = aphStart.StringResult();
                        string defStart = SharedParameters.defAphStartString;
                        int charCount = alphaCharCount.CurrentValue;
                        if (alphaNumbering.CurrentValue == false)
                        {
                            if (startString.Any(c => (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') == false))
                            {
                                Log.Information("acNameObjects - Panel - User Used Digits or Special Characters");
                                RhinoApp.WriteLine("Please Only Use UpperCase Letters for A-Z option.");
                                startString = defStart;
                            }
                        }
                        else if (alphaNumbering.CurrentValue == true)
                        {
                            // With numbers on, a single character outside 0-9 and A-Z rejects the
                            // whole string: "AB12" passes, but "Ab" or "A-1" is replaced by the
                            // default.
                            if (startString.Any(c => ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z')) == false))
                            {
                                Log.Information("acNameObjects - Panel - User Used Special Characters");
                                RhinoApp.WriteLine("Please Only Use Uppercase Letters or Numbers for A-Z, 0-9 option. Please do not use symbols or other special characters.");
                                startString = defStart;
                            }
                        }

                        // The singleton receives the start string whether it was accepted or
                        // replaced by the default.
                        paramSingleton.AphStart = startString; //feed paramsingleton
                    }
                    else if (aphStart.GetLiteralString() != GetResult.String)
                    {
                        RhinoApp.WriteLine("Please input valid string");
                    }
                }
                else if (go_Options.OptionIndex() == (optionsIndices[10]))
                {
                    int countBase = 0;
                    int countCurrent = alphaCharCount.CurrentValue;
                    countBase += countCurrent;
                    Log.Information(countBase.ToString());

                    // OptionInteger keeps CharCount between 1 and 20, as set in GetNames.
                    paramSingleton.AphChar = alphaCharCount.CurrentValue;
                }
                else if (go_Options.OptionIndex() == (optionsIndices[11]))
                {
                    if (alphaNumbering.CurrentValue == true)
                    {
                        Log.Information("acNameObjects - Alphabetical Naming - Alphanumeric");
                        // AphNum stores 1 for letters and digits and 0 for letters only, the same
                        // mapping as Convert.ToInt32 after the loop.
                        paramSingleton.AphNum = 1;
                    }
                    else if (alphaNumbering.CurrentValue == false)
                    {
                        Log.Information("acNameObjects - Alphabetical Naming - Alphabetic Only");
                        paramSingleton.AphNum = 0;
                    }
                }
            }

            // After the loop, every setting is copied again from the option objects, so the
            // singleton matches the final prompt state even for options that were never clicked.
            paramSingleton.Prefix = prefix;
            paramSingleton.Suffix = suffix;
            paramSingleton.Lock = lockObjs.CurrentValue;
            paramSingleton.Hide = hideObjs.CurrentValue;
            paramSingleton.Dot = createDot.CurrentValue;
            paramSingleton.Group = group.CurrentValue;
            paramSingleton.Overwrite = overWrite.CurrentValue;
            paramSingleton.Append = append.CurrentValue;
            paramSingleton.Ignore = ignore.CurrentValue;
            paramSingleton.AphStart = startString;
            paramSingleton.AphChar = alphaCharCount.CurrentValue;
            paramSingleton.AphNum = Convert.ToInt32(alphaNumbering.CurrentValue);

            // One new group is created per run when GroupDots is on; both the named objects and
            // their dots join it.
            int groupIndex = 0;
            if (group.CurrentValue)
                groupIndex = RhinoDoc.ActiveDoc.Groups.Add();

            // This user-string key tags every dot created here, and the IgnoreNamed filter treats
            // any object carrying it as already handled.
            var customData = "acNameObjects";
            // These attributes are shared by all dots: an orange-red colour taken from the object,
            // locked when LockObj is on, grouped when GroupDots is on, and placed on the dot
            // layer.
            ObjectAttributes dotAttr = new ObjectAttributes();
            dotAttr.SetUserString(customData, "True");
            dotAttr.ObjectColor = System.Drawing.Color.OrangeRed;
            dotAttr.ColorSource = ObjectColorSource.ColorFromObject;

            if (lockObjs.CurrentValue)
                dotAttr.Mode = ObjectMode.Locked;
            if (group.CurrentValue)
                dotAttr.AddToGroup(groupIndex);

            var dotLayerName = "acNamedObjectsDots";
            // The dot layer is found by name and reused, or created if missing, so repeated runs
            // put their dots on one layer.
            Layer dotLayer = RhinoDoc.ActiveDoc.Layers.FindName(dotLayerName);
            int dotLayerIndex = 0;
            if (dotLayer == null)
                dotLayerIndex = RhinoDoc.ActiveDoc.Layers.Add(dotLayerName, System.Drawing.Color.OrangeRed);
            else
                dotLayerIndex = dotLayer.Index;
            dotAttr.LayerIndex = dotLayerIndex;

            // IgnoreNamed keeps only objects that have neither a name nor the dot tag; of five
            // objects where two already have names, three get names. The filtered result is a new
            // list, so the shared selection is not altered here.
            if (ignore.CurrentValue)
            {
                List<ObjRef> tempListObjRef = new List<ObjRef>();
                foreach (ObjRef objRef in objRefs)
                {
                    RhinoObject obj = objRef.Object();
                    if (obj.Attributes.Name == null && obj.Attributes.GetUserString(customData) == null)
                    {
                        tempListObjRef.Add(objRef);
                    }
                }
                objRefs = tempListObjRef;
            }

            // Name i in this list belongs to object i in objRefs, and the loop below depends on
            // that pairing.
            List<string> objNames = new List<string>();

            // Receives the next start string from the generator; it is saved as the start string,
            // which GetNames reads as the default on the next run.
            string strtString = "temp";
            string defString = string.Empty;

            if (!alphaNumbering.CurrentValue)
            {
                defString = SharedParameters.defAphStartString;
                int charCount = alphaCharCount.CurrentValue;
                int objCount = objRefs.Count;
                List<string> alphaNames = null;
                string newStart = null;
                // All arguments are passed by ref, so the prefix and suffix saved at the end are
                // whatever the generator leaves in them.
                NameGenerator.GetAlphabetical(ref prefix, ref suffix, ref startString, ref defString, ref charCount, ref objCount, out alphaNames, out newStart);
                objNames.AddRange(alphaNames);
                strtString = newStart;
            }
            else
            {
                defString = SharedParameters.defAphStartString;
                int charCount = alphaCharCount.CurrentValue;
                int objCount = objRefs.Count;
                List<string> alphaNumberNames = null;
                string newNumStart = null;
                // Same contract as the letters-only call, but the sequence may contain digits as
                // well as letters.
                NameGenerator.GetAlphaNumerical(ref prefix, ref suffix, ref startString, ref defString, ref charCount, ref objCount, out alphaNumberNames, out newNumStart);
                objNames.AddRange(alphaNumberNames);
                strtString = newNumStart;
            }

            // Run Each Object
            for (int i = 0; i < objRefs.Count; i++)
            {
                RhinoObject obj = objRefs[i].Object();
                // The bounding box is taken before any attribute change, and its centre is the
                // default dot position.
                BoundingBox bboxer = objRefs[i].Object().Geometry.GetBoundingBox(true);
                string name = prefix;
                string oName = obj.Attributes.Name;

                if (obj.Attributes.Name != null)
                {
                    name = obj.Attributes.Name;
                    oName = obj.Attributes.Name;
                }
                // Each object takes the generated name at its own index, whatever name it had
                // before.
                name = objNames[i]; //always use new pattern

                // Overwrite replaces the name. Append joins the old and new names with an
                // underscore, so "Wall" and "A" give "Wall_A", and an unnamed object gets "_A".
                // With both off, the old name is kept.
                if (overWrite.CurrentValue)
                {
                    obj.Attributes.Name = name;
                }
                else if (append.CurrentValue)
                {
                    obj.Attributes.Name = (oName + "_" + name);
                }
                else
                {
                    obj.Attributes.Name = oName;
                }

                // Lock and hide are applied to the object itself as well as to the dot attributes.
                if (lockObjs.CurrentValue)
                    obj.Attributes.Mode = ObjectMode.Locked;
                if (hideObjs.CurrentValue)
                    obj.Attributes.Visible = false;

                if (group.CurrentValue)
                    obj.Attributes.AddToGroup(groupIndex);

                // Attribute edits reach the document only through CommitChanges.
                obj.CommitChanges();

                Point3d dotPt = bboxer.Center;

                // A curve's dot sits at half its length rather than at its box centre, which can
                // lie off the curve.
                if(obj.ObjectType == ObjectType.Curve)
                {
                    Curve curve = (Curve)obj.Geometry;
                    dotPt = curve.PointAtLength(curve.GetLength() / 2);
                }

                if (createDot.CurrentValue)
                {
                    // The dot shows the generated name even when Append or neither mode left a
                    // different object name.
                    TextDot textDot = new TextDot(name, dotPt);

                    RhinoDoc.ActiveDoc.Objects.AddTextDot(textDot, dotAttr);
                }
            }
            // The singleton and the stored settings take the next start string from the generator,
            // not the one typed for this run.
            paramSingleton.AphStart = strtString;
            SharedParameters.SetString(SharedParameters.keyPrefix, prefix);
            SharedParameters.SetString(SharedParameters.keySuffix, suffix);

            // The saved values become the defaults that GetNames reads on the next run.
            SharedParameters.SetBool(SharedParameters.keyLock, lockObjs.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyHide, hideObjs.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyDot, createDot.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyGroup, group.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyOverwrite, overWrite.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyAppend, append.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyIgnore, ignore.CurrentValue);
            SharedParameters.SetString(SharedParameters.keyAphStart, paramSingleton.AphStart);

            SharedParameters.SetInt(SharedParameters.keyAphChar, alphaCharCount.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyAphNum, alphaNumbering.CurrentValue);

            if (go_Options.CommandResult() == Result.Success)
                Log.Information("acNameObjects - Alphabetical Naming - CommandSuccess");

            //follow up tasks
            SharedParameters.sharedSelection.Clear();

            // The shared selection was emptied just above, so the next run prompts for objects
            // unless the panel supplies new ones; the redraw shows the new names, states and dots.
            doc.Views.Redraw();
            return Result.Success;

        }

        /// <summary>
        /// Reads each stored setting, falling back to its SharedParameters default, and builds the
        /// option prompt from them. It hands back the prompt, the option objects and the indices
        /// RunCommand compares clicks against.
        /// </summary>
        protected GetOption GetNames(out GetString OutPrefixOp, out string OutPrefix, out GetString OutSuffixOp, out string OutSuffix, out OptionToggle LockObjs, out OptionToggle HideObjs, out OptionToggle CreateDot, out OptionToggle Group, out OptionToggle OverWrite, out OptionToggle Append, out OptionToggle Ignore, out GetString AphStart, out string OutStartString, out OptionInteger AlphaCharCount, out OptionToggle AlphaNumbering, out List<int> OptionsIndices)
        {
            //default values
            string prefix = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
            string suffix = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
            bool lockObj = SharedParameters.GetBool(SharedParameters.keyLock, SharedParameters.defLockObj);
            bool hideObj = SharedParameters.GetBool(SharedParameters.keyHide, SharedParameters.defHideObj);
            bool createDot = SharedParameters.GetBool(SharedParameters.keyDot, SharedParameters.defCreateDot);
            bool group = SharedParameters.GetBool(SharedParameters.keyGroup, SharedParameters.defGroup);
            bool overWrite = SharedParameters.GetBool(SharedParameters.keyOverwrite, SharedParameters.defOverwrite);
            bool append = SharedParameters.GetBool(SharedParameters.keyAppend, SharedParameters.defAppend);
            bool ignore = SharedParameters.GetBool(SharedParameters.keyIgnore, SharedParameters.defIgnore);

            string startString = SharedParameters.GetString(SharedParameters.keyAphStart, SharedParameters.defAphStartString);
            int alphaCharCount = SharedParameters.GetInt(SharedParameters.keyAphChar, SharedParameters.defAphCharCount);
            bool alphaNumbering = SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers);

            //create get option
            GetOption go_Options = new GetOption();
            go_Options.SetCommandPrompt("Alphabetic Scheme: Please Input Options");
            // Accepting an empty Enter is what lets the user finish the option loop in RunCommand.
            go_Options.AcceptNothing(true);

            //out values
            OutPrefix = prefix;
            OutSuffix = suffix;
            OutStartString = startString;

            OutPrefixOp = new GetString();
            OutPrefixOp.SetCommandPromptDefault("Enter Prefix");
            // An empty Enter here makes GetLiteralString return something other than String, so
            // the caller keeps the old value.
            OutPrefixOp.AcceptNothing(true);

            OutSuffixOp = new GetString();
            OutSuffixOp.SetCommandPromptDefault("Enter Suffix");
            OutSuffixOp.AcceptNothing(true);

            LockObjs = new OptionToggle(lockObj, "Off", "On");
            HideObjs = new OptionToggle(hideObj, "Off", "On");
            CreateDot = new OptionToggle(createDot, "Off", "On");
            Group = new OptionToggle(group, "Off", "On");
            OverWrite = new OptionToggle(overWrite, "Off", "On");
            Append = new OptionToggle(append, "Off", "On");
            Ignore = new OptionToggle(ignore, "Off", "On");

            AphStart = new GetString();
            AphStart.SetCommandPromptDefault("Input Start String");
            AphStart.AcceptNothing(true);

            // Limits the character count to 1 through 20.
            AlphaCharCount = new OptionInteger(alphaCharCount, 1, 20);
            AlphaNumbering = new OptionToggle(alphaNumbering, "Off", "On");


            // Prefix, Suffix and StartString are plain options that only show the current value;
            // clicking one makes RunCommand open its GetString prompt.
            int prefixOption = go_Options.AddOption("Prefix", OutPrefix);
            int suffixOption = go_Options.AddOption("Suffix", OutSuffix);
            int lockOption = go_Options.AddOptionToggle("LockObj", ref LockObjs);
            int hideOption = go_Options.AddOptionToggle("HideObj", ref HideObjs);
            int dotOption = go_Options.AddOptionToggle("CreateDots", ref CreateDot);
            int groupOption = go_Options.AddOptionToggle("GroupDots", ref Group);
            int overWriteOption = go_Options.AddOptionToggle("Overwrite", ref OverWrite);
            int appendOption = go_Options.AddOptionToggle("Append", ref Append);
            int ignoreOption = go_Options.AddOptionToggle("IgnoreNamed", ref Ignore);

            int aphStartOption = go_Options.AddOption("StartString", OutStartString);
            int aphCharOption = go_Options.AddOptionInteger("CharCount", ref AlphaCharCount);
            int aphNumberingOption = go_Options.AddOptionToggle("UseNumbers", ref AlphaNumbering);

            // The order here is a contract: RunCommand reads indices 0 to 11 by position, so
            // reordering this list or adding options in between breaks the branches.
            OptionsIndices = new List<int> { prefixOption, suffixOption, lockOption, hideOption, dotOption, groupOption, overWriteOption, appendOption, ignoreOption, aphStartOption, aphCharOption, aphNumberingOption };
            return go_Options;
        }

        /// <summary>
        /// Builds the fallback picker: it selects whole groups, allows no sub-object picks, refuses
        /// an empty pick and accepts preselected objects.
        /// </summary>
        private GetObject PrepareObjectSelection(string commandPrompt)
        {
            GetObject go = new GetObject();

            go.SetCommandPrompt(commandPrompt);
            go.GroupSelect = true;
            go.SubObjectSelect = false;
            go.AcceptNothing(false);
            go.EnablePreSelect(true, true);
            return go;
        }
    }
}
