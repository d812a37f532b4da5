/*
 * Runs the numeric naming command. It collects objects from the panel's shared selection or from
 * an interactive pick, then shows an options prompt whose defaults come from SharedParameters.
 * Each object is renamed with a generated numbered name and can also be locked, hidden, grouped
 * and marked with a text dot. GetNames builds the prompt and returns its getters and toggles
 * through out parameters, and RunCommand reads their values once the prompt loop ends. Choices are
 * mirrored into the ParamSingleton during the prompt and saved back to SharedParameters at the
 * end, so the next run and the panel start from them.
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
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RGB = System.Drawing;
using Serilog;
using BB = Rhino.Geometry.BoundingBox;

namespace Soltavex.Acapulco.Commands
{
    [System.Runtime.InteropServices.Guid("E63E011D-9314-4504-9595-8DBA9CA19DF6")]
    public class NameObjectsNumerical : Command
    {
        /// <summary>
        /// Opens the Name Objects panel when Rhino creates the command and records this object for
        /// the static Instance property.
        /// </summary>
        public NameObjectsNumerical()
        {
            Panels.IsPanelVisible(typeof(NameObjectsPanel));
            Panels.OpenPanel(NameObjectsPanel.PanelId, true);
            _instance = this;
        }

        /// <summary>
        /// Returns the object last recorded by the constructor, or null before any has been
        /// created.
        /// </summary>
        public static NameObjectsNumerical Instance => _instance;
        static NameObjectsNumerical _instance;

        public override string EnglishName => "acNameObjectsNumeric";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information($"acNameObjects - Numerical Naming - Command Initialized");

            Guid panelId = NameObjectsPanel.PanelId;

            // The panel is reopened only when Panels does not report it as showing, so an open
            // panel is left as it is.
            bool visible = Panels.IsShowing(ShowPanelReason.ByUser);

            var panel = (NameObjectsPanel)Panels.GetPanel(panelId, doc);
           
            if (!visible)
            {
                Panels.OpenPanel(panelId, true);
            }

            ParamSingleton p = ParamSingleton.GetInstance();

            // Records the numerical scheme in both the in-memory parameters and the persisted
            // settings, so the two agree on the active tab type.
            p.Type = (int)TabType.numerical;
            SharedParameters.SetInt(SharedParameters.keyType, (int)TabType.numerical);

            Log.Information($"acNameObjects - Numerical Naming - Panel Visible");

            var listObjs = new List<ObjRef>();


            var go = PrepareObjectSelection($"Get Objects");

            var getSelection = new List<RhinoObject>();

            var sharedSelection = SharedParameters.sharedSelection;

            // An empty shared selection means no objects were passed from the panel, so the user
            // picks them here; otherwise that list is used and no pick prompt appears.
            if (sharedSelection.Count == 0)
            {
                GetResult res;

                do
                {
                    // A maximum of zero puts no upper limit on how many objects can be picked.
                    res = go.GetMultiple(0, 0);
                    // Escape or a failed pick ends the command with the getter's own result,
                    // before any setting or object is changed.
                    if (go.CommandResult() != Result.Success)
                    {
                        return go.CommandResult();
                    }

                    if (res == GetResult.Object)
                    {
                        foreach (ObjRef objRef in go.Objects())
                        {
                            getSelection.Add(objRef.Object());
                        }

                        break;
                    }
                }
                while (res == GetResult.Option);

                // Finishing the pick with no objects is treated as a cancel.
                if (getSelection.Count < 1)
                {
                    return Result.Cancel;
                }

                // go.Objects() is read again here because the later steps work on ObjRefs rather
                // than RhinoObjects; PanelValidator grows by one for each picked object.
                foreach (ObjRef objRef in go.Objects())
                {
                    listObjs.Add(objRef);
                    SharedParameters.PanelValidator += 1;
                }
            }
            else
            {
                // This is a reference to the shared list, not a copy, so the Clear at the end
                // empties the same list unless the IgnoreNamed filter has already replaced
                // listObjs.
                listObjs = sharedSelection;
            }

            // Display command options
            GetOption opt = GetNames(out GetString optPrefix, out string prefix,
                out GetString optSuffix, out string suffix,
                out OptionToggle lockObj, out OptionToggle hideObj, out OptionToggle createDot,
                out OptionToggle group, out OptionToggle overwrite, out OptionToggle append, out OptionToggle ignore,
                out OptionInteger numStartValue, out OptionInteger numDigits, out List<int> optionsIndices);

            // Clicking an option returns Option, and that option is handled below. Enter, which
            // AcceptNothing allows, or any other non-option result leaves the loop, while Cancel
            // aborts before anything is renamed.
            while (true)
            {
                var result = opt.Get();
                if (result == GetResult.Cancel)
                {
                    return Result.Cancel;
                }
                if (result != GetResult.Option)
                {
                    break;
                }

                // optionsIndices follows the order used in GetNames: prefix, suffix, lock, hide,
                // dots, group, overwrite, append, ignore, start value, digits. A toggle's
                // CurrentValue has already flipped when Get returns, so these branches only update
                // p and keep paired options consistent.
                if (opt.OptionIndex() == optionsIndices[0])
                {
                    // A second prompt asks for the text; pressing Enter returns Nothing and keeps
                    // the previous prefix.
                    if (optPrefix.GetLiteralString() == GetResult.String)
                    {
                        prefix = optPrefix.StringResult();
                        p.Prefix = prefix;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[1])
                {
                    if (optSuffix.GetLiteralString() == GetResult.String)
                    {
                        suffix = optSuffix.StringResult();
                        p.Suffix = suffix;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[2])
                {
                    // Lock and Hide exclude each other, so turning one on switches the other off.
                    if (lockObj.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Locking Objects");

                        p.Lock = true;
                        if (hideObj.CurrentValue == true)
                        {
                            hideObj.CurrentValue = false;
                            p.Hide = false;
                        }
                    }
                    else if (lockObj.CurrentValue == false)
                    {
                        p.Lock = false;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[3])
                {
                    if (hideObj.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Hiding Objects");

                        p.Hide = true;
                        if (lockObj.CurrentValue == true)
                        {
                            lockObj.CurrentValue = false;
                            p.Lock = false;
                        }
                    }
                    else if (hideObj.CurrentValue == false)
                    {
                        p.Hide = false;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[4])
                {
                    // Turning dots off also turns GroupDots off.
                    if (createDot.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Creating Dots");

                        p.Dot = true;
                    }
                    else if (createDot.CurrentValue == false)
                    {
                        group.CurrentValue = false;
                        p.Group = false;
                        p.Dot = false;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[5])
                {
                    if (group.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Grouping Dots");

                        p.Group = true;
                    }
                    else if (group.CurrentValue == false)
                    {
                        p.Group = false;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[6])
                {
                    // Overwrite and Append are kept opposite, so after a click on either one
                    // exactly one of them is on.
                    if (overwrite.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Overwriting Names");

                        append.CurrentValue = false;
                        p.Append = false;
                    }
                    else if (overwrite.CurrentValue == false)
                    {
                        append.CurrentValue = true;
                        p.Append = true;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[7])
                {
                    if (append.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Appending Names");

                        overwrite.CurrentValue = false;
                        p.Overwrite = false;
                    }
                    else if (append.CurrentValue == false)
                    {
                        overwrite.CurrentValue = true;
                        p.Overwrite = true;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[8])
                {
                    if (ignore.CurrentValue == true)
                    {
                        Log.Information($"acNameObjects - Numeric Naming - Ignoring Named");

                        p.Ignore = true;
                    }
                    else if (ignore.CurrentValue == false)
                    {
                        p.Ignore = false;
                    }
                }

                else if (opt.OptionIndex() == optionsIndices[9])
                {
                    int option = numStartValue.CurrentValue;
                    Log.Information($"{option}");
                    p.NumStart = numStartValue.CurrentValue;
                }

                else if (opt.OptionIndex() == optionsIndices[10])
                {
                    int option = numDigits.CurrentValue;
                    Log.Information($"{option}");
                    p.NumDigits = numDigits.CurrentValue;
                }
            }

            // Every option is copied into p again here, so p matches the final prompt state even
            // where a branch above updated only one option of a pair.
            p.Prefix = prefix;
            p.Suffix = suffix;
            p.Lock = lockObj.CurrentValue;
            p.Hide = hideObj.CurrentValue;
            p.Dot = createDot.CurrentValue;
            p.Group = group.CurrentValue;
            p.Overwrite = overwrite.CurrentValue;
            p.Append = append.CurrentValue;
            p.Ignore = ignore.CurrentValue;
            p.NumStart = numStartValue.CurrentValue;
            p.NumDigits = numDigits.CurrentValue;

            // One new group is made per run, and both the renamed objects and their dots join it.
            int groupIndex = 0;
            if (group.CurrentValue == true)
            {
                groupIndex = RhinoDoc.ActiveDoc.Groups.Add();
            }

            // Every dot is tagged with this user-string key. The IgnoreNamed filter below skips
            // objects carrying it, so dots made by earlier runs are not renamed.
            string prefKey = "acNameObjects";
            // These attributes apply only to the text dots. The renamed objects keep their own
            // attributes.
            ObjectAttributes objAttr = new ObjectAttributes();
            objAttr.SetUserString(prefKey, "True");
            objAttr.ObjectColor = RGB.Color.OrangeRed;
            objAttr.ColorSource = ObjectColorSource.ColorFromObject;
            if (lockObj.CurrentValue == true)
            {
                objAttr.Mode = ObjectMode.Locked;
            }
            if (group.CurrentValue == true)
            {
                objAttr.AddToGroup(groupIndex);
            }

            // Dots go on this layer, which is created in OrangeRed when it does not exist and
            // found by name afterwards.
            string targetLayerName = "acNamedObjectsDots";
            Layer targetLayer = RhinoDoc.ActiveDoc.Layers.FindName(targetLayerName);
            int index = 0;
            if (targetLayer == null)
            {
                index = RhinoDoc.ActiveDoc.Layers.Add(targetLayerName, RGB.Color.OrangeRed);
            }
            else
            {
                index = targetLayer.Index;
            }
            objAttr.LayerIndex = index;

            // Keeps only objects with no name and no acNamedObjects key. totalList is counted
            // after this filter, so skipped objects do not use up numbers.
            if (ignore.CurrentValue == true)
            {
                List<ObjRef> ignoreObjList = new List<ObjRef>();
                foreach (ObjRef item in listObjs)
                {
                    RhinoObject obj = item.Object();
                    ObjectAttributes attr = obj.Attributes;
                    if (attr.Name == null && attr.GetUserString(prefKey) == null)
                    {
                        ignoreObjList.Add(item);
                    }
                }
                listObjs = ignoreObjList;
            }

            // numEnd carries the digit count, not an end number.
            int numStart = numStartValue.CurrentValue;
            int numEnd = numDigits.CurrentValue;
            int totalList = listObjs.Count;
            List<string> modNumeric = null;
            int remainderNum = 0;

            // The loop below reads modNumeric[i] for each object, so the list must hold at least
            // totalList entries; remainderNum is kept as the next start value.
            NameGenerator.GetNumeric(ref prefix, ref suffix, ref numStart, ref numEnd, ref totalList, out modNumeric, out remainderNum);


            for (int i = 0; i < listObjs.Count; i++)
            {
                RhinoObject rhObj = listObjs[i].Object();
                // The bounding box is taken before any change and its center places the dot for
                // objects that are not curves.
                BB objBB = listObjs[i].Object().Geometry.GetBoundingBox(true);

                string existingName = rhObj.Attributes.Name;
                string objName = modNumeric[i];

                // Overwrite takes priority when both are on, and with neither on the name stays as
                // it was. In append mode "Beam" with "001" becomes "Beam_001", and an unnamed
                // object gets "_001".
                if (overwrite.CurrentValue == true)
                {
                    rhObj.Attributes.Name = objName;
                }
                else if (append.CurrentValue == true)
                {
                    rhObj.Attributes.Name = $"{existingName}_{objName}";
                }
                else
                {
                    rhObj.Attributes.Name = existingName;
                }

                if (lockObj.CurrentValue == true)
                {
                    rhObj.Attributes.Mode = ObjectMode.Locked;
                }
                if (hideObj.CurrentValue == true)
                {
                    rhObj.Attributes.Visible = false;
                }
                if (group.CurrentValue == true)
                {
                    rhObj.Attributes.AddToGroup(groupIndex);
                }
                // CommitChanges writes the edited attributes back to the document; without it the
                // new name, mode, visibility and group membership are not stored.
                rhObj.CommitChanges();

                Point3d center = objBB.Center;
                // A curve's dot sits at the point halfway along its length, so for a curve of
                // length 10 it is 5 along, on the curve itself rather than at its bounding-box
                // center.
                if (rhObj.ObjectType == ObjectType.Curve)
                {
                    Curve curve = (Curve)rhObj.Geometry;
                    center = curve.PointAtLength(curve.GetLength() / 2);
                }

                if (createDot.CurrentValue == true)
                {
                    // The dot text is always the generated name alone, even in append mode.
                    TextDot dot = new TextDot(modNumeric[i], center);
                    RhinoDoc.ActiveDoc.Objects.AddTextDot(dot, objAttr);
                }
            }

            // The next run continues numbering from remainderNum; when no object remains after
            // filtering, p keeps its start value.
            if (listObjs.Count > 0)
            {
                p.NumStart = remainderNum;
            }
            // These stored values are what GetNames reads as defaults on the next run.
            SharedParameters.SetString(SharedParameters.keyPrefix, prefix);
            SharedParameters.SetString(SharedParameters.keySuffix, suffix);
            SharedParameters.SetBool(SharedParameters.keyLock, lockObj.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyHide, hideObj.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyDot, createDot.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyGroup, group.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyOverwrite, overwrite.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyAppend, append.CurrentValue);
            SharedParameters.SetBool(SharedParameters.keyIgnore, ignore.CurrentValue);
            // Unlike p.NumStart above, the stored start value takes remainderNum even when no
            // object was named.
            SharedParameters.SetInt(SharedParameters.keyNumStart, remainderNum);
            SharedParameters.SetInt(SharedParameters.keyNumDigits, numDigits.CurrentValue);

            if (opt.CommandResult() == Result.Success)
            {
                Log.Information($"avNameObjects - Numeric Naming - CommandSuccess");
            }

            // Emptying the shared selection makes the next run ask for objects again unless the
            // panel supplies new ones.
            SharedParameters.sharedSelection.Clear();
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Builds the options prompt, seeding every value from SharedParameters or, when nothing is
        /// stored, from the def* defaults. It returns the getters and toggles so RunCommand can
        /// read them after Get. OptionsIndices holds the index Rhino assigned to each option, in
        /// the order they were added.
        /// </summary>
        protected GetOption GetNames(out GetString OutPrefixOp, out string OutPrefix,
        out GetString OutSuffixOp, out string OutSuffix,
        out OptionToggle LockObjs, out OptionToggle HideObjs, out OptionToggle CreateDot,
        out OptionToggle Group, out OptionToggle OverWrite, out OptionToggle Append, out OptionToggle Ignore,
        out OptionInteger NumStartValue, out OptionInteger NumDigits, out List<int> OptionsIndices)
        {
            string sharedPrefix = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
            string sharedSuffix = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
            bool sharedLock = SharedParameters.GetBool(SharedParameters.keyLock, SharedParameters.defLockObj);
            bool sharedHide = SharedParameters.GetBool(SharedParameters.keyHide, SharedParameters.defHideObj);
            bool sharedDot = SharedParameters.GetBool(SharedParameters.keyDot, SharedParameters.defCreateDot);
            bool sharedGroup = SharedParameters.GetBool(SharedParameters.keyGroup, SharedParameters.defGroup);
            bool sharedOverwrite = SharedParameters.GetBool(SharedParameters.keyOverwrite, SharedParameters.defOverwrite);
            bool sharedAppend = SharedParameters.GetBool(SharedParameters.keyAppend, SharedParameters.defAppend);
            bool sharedIgnore = SharedParameters.GetBool(SharedParameters.keyIgnore, SharedParameters.defIgnore);
            int sharedNumStart = SharedParameters.GetInt(SharedParameters.keyNumStart, SharedParameters.defNumStart);
            int sharedNumDigits = SharedParameters.GetInt(SharedParameters.keyNumDigits, SharedParameters.defNumDigits);


            GetOption go = new GetOption();
            go.SetCommandPrompt("Input Options");
            // Lets Enter finish the options prompt, which RunCommand takes as confirmation.
            go.AcceptNothing(true);

            OutPrefix = sharedPrefix;
            OutSuffix = sharedSuffix;
            OutPrefixOp = new GetString();
            OutPrefixOp.SetCommandPromptDefault($"Enter Prefix");
            OutPrefixOp.AcceptNothing(true);

            OutSuffixOp = new GetString();
            OutSuffixOp.SetCommandPromptDefault($"Enter Suffix");
            OutSuffixOp.AcceptNothing(true);

            LockObjs = new OptionToggle(sharedLock, "Off", "On");
            HideObjs = new OptionToggle(sharedHide, "Off", "On");
            CreateDot = new OptionToggle(sharedDot, "Off", "On");
            Group = new OptionToggle(sharedGroup, "Off", "On");
            OverWrite = new OptionToggle(sharedOverwrite, "Off", "On");
            Append = new OptionToggle(sharedAppend, "Off", "On");
            Ignore = new OptionToggle(sharedIgnore, "Off", "On");
            // Start values are limited to 0–9999 and digit counts to 1–20 by the option prompt
            // itself.
            NumStartValue = new OptionInteger(sharedNumStart, 0, 9999);
            NumDigits = new OptionInteger(sharedNumDigits, 1, 20);

            // Prefix and Suffix are plain options that show their current text; clicking one runs
            // the matching GetString in RunCommand.
            int optionPrefixidx = go.AddOption("Prefix", OutPrefix);
            int optionSuffixIdx = go.AddOption("Suffix", OutSuffix);
            int lockObjOptionIdx = go.AddOptionToggle("LockObj", ref LockObjs);
            int hideObjOptionIdx = go.AddOptionToggle("HideObj", ref HideObjs);
            int createDotOptionIdx = go.AddOptionToggle("CreateDots", ref CreateDot);
            int groupOptionIdx = go.AddOptionToggle("GroupDots", ref Group);
            int overwriteOptionIdx = go.AddOptionToggle("Overwrite", ref OverWrite);
            int appendOptionIdx = go.AddOptionToggle("Append", ref Append);
            int ignoreOptionIdx = go.AddOptionToggle("IgnoreNamed", ref Ignore);
            int numStartOptionIdx = go.AddOptionInteger("StartValue", ref NumStartValue);
            int numDigitOptionIdx = go.AddOptionInteger("Digits", ref NumDigits);

            // This order must match the positions RunCommand compares against OptionIndex.
            OptionsIndices = new List<int>() { optionPrefixidx, optionSuffixIdx,
            lockObjOptionIdx, hideObjOptionIdx, createDotOptionIdx, groupOptionIdx,
            overwriteOptionIdx, appendOptionIdx, ignoreOptionIdx, numStartOptionIdx,
            numDigitOptionIdx};

            return go;
        }

        /// <summary>
        /// Builds the object getter: picking one member of a group selects the whole group,
        /// subobjects cannot be picked and at least one object is required.
        /// </summary>
        private GetObject PrepareObjectSelection(string commandPrompt)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt(commandPrompt);
            go.GroupSelect = true;
            go.SubObjectSelect = false;
            go.AcceptNothing(false);
            // Objects selected before the command count as picked, and unsuitable ones among them
            // are skipped rather than ending the pick.
            go.EnablePreSelect(true, true);
            return go;
        }
    }

    /// <summary>The naming schemes in the Name Objects panel's tab order, as Type stores them.</summary>
    public enum TabType { numerical, alphabetical }
}
