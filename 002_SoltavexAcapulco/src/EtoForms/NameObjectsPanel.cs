/*
 * Builds a dockable Rhino panel that names objects from a prefix, a suffix and either a numeric or
 * an alphabetical sequence, with options to lock, hide, create dots, group, overwrite, append and
 * ignore already-named objects. Each input is two-way bound to the shared ParamSingleton view
 * model. The view model's PropertyChanged event, Enter key presses, tab switches, loading and run
 * clicks all redraw a one-line preview label. The preview reads the stored SharedParameters values
 * and asks NameGenerator for a sample name. The run button builds a script command string from the
 * view model and passes it to RhinoApp.RunScript, first running an object-picking command when the
 * shared selection is empty.
 */
using Soltavex.Acapulco.Display;
using Soltavex.Acapulco.Helpers;
using Soltavex.RhinoUtils.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Command = Rhino.Commands.Command;
using Label = Eto.Forms.Label;
using Serilog;

namespace Soltavex.Acapulco.EtoForms
{
    /// <summary>
    /// PanelId reads this GUID back through typeof(...).GUID, so the panel's identity is fixed by
    /// this attribute.
    /// </summary>
    [Guid("EED4862E-2909-4239-89F7-1BDC2EC03FDE")]
    public class NameObjectsPanel : Panel, IPanel
    {
        /// <summary>
        /// The prefix and suffix boxes bind to the view model's Prefix and Suffix, and redraw the
        /// preview only when Enter is released.
        /// </summary>
        public TextBox etoPrefix = new TextBox();
        public TextBox etoSuffix = new TextBox();
        //Checkbox
        public CheckBox checkLock = NameObjectsEtoElements.GetCheckBox("Lock Objects");
        /// <summary>
        /// Lock and Hide exclude each other: the constructor's handlers clear one whenever the
        /// other is ticked.
        /// </summary>
        public CheckBox checkHide = NameObjectsEtoElements.GetCheckBox("Hide Objects");
        public CheckBox checkDot = NameObjectsEtoElements.GetCheckBox("Create Dots");
        /// <summary>
        /// Group is enabled only while Create Dots is ticked.
        /// </summary>
        public CheckBox checkGroup = NameObjectsEtoElements.GetCheckBox("Group Dots");
        /// <summary>
        /// Overwrite and Append are kept as opposites: clearing either one ticks the other.
        /// </summary>
        public CheckBox checkOverwrite = NameObjectsEtoElements.GetCheckBox("Overwrite Names");
        public CheckBox checkAppend = NameObjectsEtoElements.GetCheckBox("Append Names");
        public CheckBox checkIgnore = NameObjectsEtoElements.GetCheckBox("Ignore Named");
        //Start Values Inputs
        public TabControl _tabs = new TabControl();
        /// <summary>
        /// The numeric tab inputs are limited by their validators to a start of 0 to 19999999 and a
        /// digit count of 1 to 99.
        /// </summary>
        public NumericMaskedTextBox<int> etoMasked_numStart = new NumericMaskedTextBox<int>();
        public NumericMaskedTextBox<int> etoMasked_numDigits = new NumericMaskedTextBox<int>();
        /// <summary>
        /// The six-position mask matches the maximum length of 6 carried in the start-name
        /// validator's Tag.
        /// </summary>
        private static FixedMaskedTextProvider eto_aphStartMask = new FixedMaskedTextProvider("AAAAAA");
        public MaskedTextBox etoMasked_aphStart = new MaskedTextBox(eto_aphStartMask);
        public NumericMaskedTextBox<int> etoMasked_aphChar = new NumericMaskedTextBox<int>();
        /// <summary>
        /// Index 0 is A-Z and index 1 is A-Z,0-9, so the index doubles as the stored boolean (false
        /// is 0, true is 1).
        /// </summary>
        public SegmentedButton eto_aphNum = new SegmentedButton() {Items = {"A-Z","A-Z,0-9"}};
        //Run Button & Preview
        public Button B_Run = new Button();
        /// <summary>
        /// Preview label that shows one sample name built from the current settings.
        /// </summary>
        public Label TextDisplay;
        public static Guid PanelId => typeof(NameObjectsPanel).GUID;
        /// <summary>
        /// Serial number of the document passed to the constructor.
        /// </summary>
        private readonly uint m_document_sn;

        public string Title { get; }

        /// <summary>
        /// Key handler for the prefix and suffix boxes. It reads every value from SharedParameters
        /// rather than from the view model, picks the numeric or alphabetical generator from the
        /// stored Type, and writes one sample name to TextDisplay.
        /// </summary>
        public void PreviewUpdater(object sender, KeyEventArgs e)
        {
            if (e.Key != Keys.Enter)
            {
                return;
            }

            Thread.Sleep(10);
            // A Type of 0 means the Numerical tab; any other value takes the alphabetical path
            // below.
            if (SharedParameters.GetInt(SharedParameters.keyType, 0) == 0)
            {
                ShowNumericPreview();
                return;
            }

            string prefix = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
            string suffix = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
            string aphStart = SharedParameters.GetString(SharedParameters.keyAphStart, SharedParameters.defAphStartString);
            string defaultStart = SharedParameters.defAphStartString;
            int aphChar = SharedParameters.GetInt(SharedParameters.keyAphChar, SharedParameters.defAphCharCount);
            int count = 1;
            List<string> names = null;
            string lastName = null;

            // A stored AphNum of false selects letters only; true selects letters and digits.
            if (!SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers))
            {
                NameGenerator.GetAlphabetical(ref prefix, ref suffix, ref aphStart, ref defaultStart, ref aphChar, ref count, out names, out lastName);
            }
            else
            {
                NameGenerator.GetAlphaNumerical(ref prefix, ref suffix, ref aphStart, ref defaultStart, ref aphChar, ref count, out names, out lastName);
            }
            // A list shorter than two entries lands in the catch below, as on the event-driven
            // path.
            try
            {
                // Shows the second-to-last generated entry, while the numeric preview shows the
                // last one.
                TextDisplay.Text = names[names.Count - 2];
            }
            catch (ArgumentOutOfRangeException)
            {
                // Fallback text: with prefix P and suffix S this reads P000, then the default
                // start string, then S.
                TextDisplay.Text = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix) + "000" +
                    SharedParameters.defAphStartString + SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
            }
        }

        /// <summary>
        /// Same preview as PreviewUpdater but with no key filter, so one handler can serve
        /// LoadComplete, view-model PropertyChanged, tab switches and run clicks. Because the whole
        /// alphabetical build sits inside the try, an out-of-range index raised while generating
        /// also falls back to the default text.
        /// </summary>
        public void PreviewUpdaterEvents(object sender, EventArgs e)
        {
            Thread.Sleep(10);
            if (SharedParameters.GetInt(SharedParameters.keyType, 0) == 0)
            {
                ShowNumericPreview();
                return;
            }

            bool aphNumbers = SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers);
            List<string> names = aphNumbers ? new List<string>() : null;
            try
            {
                string prefix = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
                string suffix = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
                string aphStart = SharedParameters.GetString(SharedParameters.keyAphStart, SharedParameters.defAphStartString);
                string defaultStart = SharedParameters.defAphStartString;
                int aphChar = SharedParameters.GetInt(SharedParameters.keyAphChar, SharedParameters.defAphCharCount);
                int count = 1;
                string lastName = null;

                if (aphNumbers)
                {
                    NameGenerator.GetAlphaNumerical(ref prefix, ref suffix, ref aphStart, ref defaultStart, ref aphChar, ref count, out names, out lastName);
                }
                else
                {
                    NameGenerator.GetAlphabetical(ref prefix, ref suffix, ref aphStart, ref defaultStart, ref aphChar, ref count, out names, out lastName);
                }
                TextDisplay.Text = names[names.Count - 2];
            }
            catch (ArgumentOutOfRangeException)
            {
                TextDisplay.Text = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix) + "000" +
                    SharedParameters.defAphStartString + SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
            }
        }

        /// <summary>
        /// Reads the prefix, suffix, start value and digit count from stored settings, asks
        /// NameGenerator.GetNumeric for one name with count 1, and shows the last entry of the
        /// returned list.
        /// </summary>
        private void ShowNumericPreview()
        {
            string prefix = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
            string suffix = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
            int numStart = SharedParameters.GetInt(SharedParameters.keyNumStart, SharedParameters.defNumStart);
            int numDigits = SharedParameters.GetInt(SharedParameters.keyNumDigits, SharedParameters.defNumDigits);
            int count = 1;
            int lastNumber = 0;
            List<string> names = null;
            NameGenerator.GetNumeric(ref prefix, ref suffix, ref numStart, ref numDigits, ref count, out names, out lastNumber);
            TextDisplay.Text = names[names.Count - 1];
        }

        /// <summary>
        /// Creates every control and layout, wires two-way bindings to the singleton view model and
        /// hooks each source of preview updates. documentSerialNumber is only stored.
        /// </summary>
        public NameObjectsPanel(uint documentSerialNumber)
        {
            Title = "Acapulco Object Name Generator";
            m_document_sn = documentSerialNumber;
            // Draws the first preview once the panel has finished loading.
            this.LoadComplete += this.PreviewUpdaterEvents;
            var ViewModelSingleton = ParamSingleton.GetInstance();
            // DataContext is the singleton, and each Bind call below also names it directly as the
            // binding source.
            DataContext = ViewModelSingleton;
            Height = 1600;

            //Key Event Update for Text Preview
            ViewModelSingleton.PropertyChanged += this.PreviewUpdaterEvents;

            //Preview Text Display Label
            TextDisplay = new Label
            {
                TextAlignment = TextAlignment.Center,
                Height = DisplaySettings.textheight * 4,
                Font = DisplaySettings.DisplayFont,
                BackgroundColor = DisplaySettings.TextBoxCol,
                TextColor = DisplaySettings.LabelGrey,
                Wrap = WrapMode.Character
            };

            //Naming Properties

            #region Properties Names

            var prefixLabel = NameObjectsEtoElements.GetLabel("Prefix");
            etoPrefix.BackgroundColor = DisplaySettings.TextBoxCol;
            etoPrefix.Bind<String>("Text", ViewModelSingleton, "Prefix", DualBindingMode.TwoWay);
            etoPrefix.KeyUp += this.PreviewUpdater;

            var suffixLabel = NameObjectsEtoElements.GetLabel("Suffix");
            etoSuffix.BackgroundColor = DisplaySettings.TextBoxCol;
            etoSuffix.Bind<String>("Text", ViewModelSingleton, "Suffix", DualBindingMode.TwoWay);
            etoSuffix.KeyUp += this.PreviewUpdater;
            #endregion

            #region Checkbox Bindings and Checking

            //Checkbox General
            checkLock.Bind<bool>("Checked", ViewModelSingleton, "Lock", DualBindingMode.TwoWay);
            // Ticking Lock clears Hide; unticking it only prints a message.
            checkLock.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkLock.Checked == false)
                {
                    RhinoApp.WriteLine("Unlocking Objects");
                    return;
                }

                Log.Information("acNameObjects - Panel - Locking Objects");
                RhinoApp.WriteLine("Locking Objects");
                // If Hide was ticked, clearing it fires Hide's own handler, which takes its
                // unticked branch and only prints.
                checkHide.Checked = false;
            };

            checkHide.Bind<bool>("Checked", ViewModelSingleton, "Hide", DualBindingMode.TwoWay);
            checkHide.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkHide.Checked == false)
                {
                    RhinoApp.WriteLine("Showing Objects");
                    return;
                }

                Log.Information("acNameObjects - Panel - Hiding Objects");
                RhinoApp.WriteLine("Hiding Objects");
                checkLock.Checked = false;
            };

            checkDot.Bind<bool>("Checked", ViewModelSingleton, "Dot", DualBindingMode.TwoWay);
            // Unticking Create Dots also unticks and disables Group, so grouping cannot stay
            // chosen without dots. Ticking it re-enables Group but leaves Group unticked.
            checkDot.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkDot.Checked == false)
                {
                    RhinoApp.WriteLine("No Dot Display");
                    checkGroup.Checked = false;
                    checkGroup.Enabled = false;
                    return;
                }

                Log.Information("acNameObjects - Panel - Creating Dots");
                RhinoApp.WriteLine("Creatings Dots");
                checkGroup.Enabled = true;
            };

            checkGroup.Bind<bool>("Checked", ViewModelSingleton, "Group", DualBindingMode.TwoWay);
            checkGroup.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkGroup.Checked == false)
                {
                    RhinoApp.WriteLine("No Grouping of Dots");
                    return;
                }

                RhinoApp.WriteLine("Grouping Dots");
                Log.Information("acNameObjects - Panel - Grouping Dots");
            };

            checkOverwrite.Bind<bool>("Checked", ViewModelSingleton, "Overwrite", DualBindingMode.TwoWay);
            // Each change ends with the two boxes in opposite states. For example, unticking
            // Overwrite ticks Append, and Append's handler then sets Overwrite to false, which it
            // already is.
            checkOverwrite.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkOverwrite.Checked == false)
                {
                    checkAppend.Checked = true;
                    RhinoApp.WriteLine("Not Overwriting Names");
                    return;
                }

                Log.Information("avNameObjects - Panel - Overwriting Names");
                checkAppend.Checked = false;
                RhinoApp.WriteLine("Overwriting Names");
            };

            checkAppend.Bind<bool>("Checked", ViewModelSingleton, "Append", DualBindingMode.TwoWay);
            checkAppend.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkAppend.Checked == false)
                {
                    checkOverwrite.Checked = true;
                    RhinoApp.WriteLine("Not Appending Names");
                    return;
                }

                Log.Information("avNameObjects - Panel - Appending Names");
                checkOverwrite.Checked = false;
                RhinoApp.WriteLine("Appending Names");
            };

            checkIgnore.Bind<bool>("Checked", ViewModelSingleton, "Ignore", DualBindingMode.TwoWay);
            checkIgnore.CheckedChanged += delegate (object c, EventArgs e)
            {
                if (checkIgnore.Checked == false)
                {
                    RhinoApp.WriteLine("Modify Named Objects");
                    return;
                }

                Log.Information("avNameObjects - Panel - Ignore Named Objects");
                RhinoApp.WriteLine("Ignore Named Objects");
            };
            #endregion

            //Numerical Tabl
            #region Numerical Table

            //Start Number Panel
            var numStartLabel = NameObjectsEtoElements.GetLabel("Start Value");

            // Text binds to the int NumStart. The Tag tuple gives EtoNumericValidator its message,
            // minimum 0 and maximum 19999999.
            etoMasked_numStart.Bind<Int32>("Text", ViewModelSingleton, "NumStart", DualBindingMode.TwoWay);
            var errNumStart = Tuple.Create("Please Only Enter Numbers between 0 and 19999999.", 0, 19999999);
            this.etoMasked_numStart.Tag = errNumStart;
            this.etoMasked_numStart.TextChanged += EtoUtilities.EtoNumericValidator;

            //Digit Panel
            var numDigitLabel = NameObjectsEtoElements.GetLabel("Digit Count");
            etoMasked_numDigits.Bind<Int32>("Text", ViewModelSingleton, "NumDigits", DualBindingMode.TwoWay);
            // Same Tag pattern as the start value: a message, minimum 1 and maximum 99.
            var errNumDigit = Tuple.Create("Please Only Enter Numbers between 1 and 99.", 1, 99);
            this.etoMasked_numDigits.Tag = errNumDigit;
            this.etoMasked_numDigits.TextChanged += EtoUtilities.EtoNumericValidator;

            
            // The empty TableRows between label rows act as spacers.
            TableLayout numericalStartGrid = new TableLayout
            {
                Padding = 6,
                Spacing = new Size(2, 2),
                Rows =
                        {
                            //Begin Naming
                            new TableRow
                            (new TableCell(numStartLabel, true),
                            new TableCell(etoMasked_numStart, true)),
                            new TableRow(),
                            //End Naming
                            new TableRow
                            (new TableCell(numDigitLabel, true), 
                            new TableCell(etoMasked_numDigits, true)),

                            new TableRow()
                        }
            };
            //Numerical Naming Tab
            var numPage = new TabPage()
            {
                Text = "Numerical",
                Content = numericalStartGrid
            };
            #endregion Numerical Table

            //Alphabetical Table
            #region Alpha Table
            var aphNums = NameObjectsEtoElements.GetLabel("Numbering");
            var segmentItems = eto_aphNum.Items;
            segmentItems[0].Width = DisplaySettings.ButtonWidth;
            segmentItems[1].Width = DisplaySettings.ButtonWidth;
            eto_aphNum.SelectionMode = SegmentedSelectionMode.Single;
            // Convert.ToInt32 maps the stored bool to a segment index: false gives 0 (A-Z) and
            // true gives 1 (A-Z,0-9). SelectedIndex and SelectedItem are both set from this value
            // before the binding to AphNum is made.
            eto_aphNum.SelectedIndex = Convert.ToInt32(SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers));
            eto_aphNum.SelectedItem = segmentItems[Convert.ToInt32(SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers))];
            eto_aphNum.Bind<int>("SelectedIndex", ViewModelSingleton, "AphNum", DualBindingMode.TwoWay);
            // Changsing A-Z or A-Z,0-9
            bool aphBoolToggle = SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers);

            //Alphabetical Starting Position

            var aphStartName = NameObjectsEtoElements.GetLabel("Start Name");
            etoMasked_aphStart.Bind<string>("Text", ViewModelSingleton, "AphStart", DualBindingMode.TwoWay);


            // The validator is chosen from the stored setting at construction, and swapped when
            // the segmented button is toggled.
            // For this validator the Tag tuple is (message, default start string, maximum
            // length 6), not a numeric range.
            var errAphStartAph = Tuple.Create("Please Only Use Uppercase Letters or Numbers for A-Z, 0-9 option. Please do not use symbols or other special characters.", SharedParameters.defAphStartString, 6);
            var errAphStart = Tuple.Create("Please Only Use UpperCase Letters for A-Z option.", SharedParameters.defAphStartString, 6);
            // Picks the validator that matches the segment selected above, so the start name is
            // checked against the active scheme from the start.
            if (aphBoolToggle == true)
            {
                this.etoMasked_aphStart.Tag = errAphStartAph;
                this.etoMasked_aphStart.TextChanged += EtoUtilities.EtoAlphanumericalValidator;
            }
            else
            {
                this.etoMasked_aphStart.Tag = errAphStart;
                this.etoMasked_aphStart.TextChanged += EtoUtilities.EtoAlphabeticValidator;
            }
            // Both validators are detached first, so a toggle leaves exactly one attached
            // whichever was there before. Index 1 pairs the alphanumeric validator with its
            // message; any other index pairs the letters-only validator with its message.
            eto_aphNum.SelectedIndexChanged += delegate (object c, EventArgs e)
            {
                this.etoMasked_aphStart.TextChanged -= EtoUtilities.EtoAlphanumericalValidator;
                this.etoMasked_aphStart.TextChanged -= EtoUtilities.EtoAlphabeticValidator;
                if (eto_aphNum.SelectedIndex == 1)
                {
                    this.etoMasked_aphStart.Tag = errAphStartAph;
                    this.etoMasked_aphStart.TextChanged += EtoUtilities.EtoAlphanumericalValidator;
                }
                else
                {
                    this.etoMasked_aphStart.Tag = errAphStart;
                    this.etoMasked_aphStart.TextChanged += EtoUtilities.EtoAlphabeticValidator;
                }
            };
            //Character Count Panel
            var aphCharCountName = NameObjectsEtoElements.GetLabel("Character Count");
            // AphChar accepts 1 to 6, the same upper limit as the six-position start mask.
            etoMasked_aphChar.Bind<int>("Text", ViewModelSingleton, "AphChar", DualBindingMode.TwoWay);
            var errAphCount = Tuple.Create("Please Only Enter Numbers betwee, and including, 1 and 6.", 1, 6);
            this.etoMasked_aphChar.Tag = errAphCount;
            this.etoMasked_aphChar.TextChanged += EtoUtilities.EtoNumericValidator;

            TableLayout aphStartGrid = new TableLayout
            {
                Padding = 6,
                Spacing = new Size(2, 2),
                Rows =
                        {
                            //Begin Naming
                            new TableRow
                            (new TableCell(aphStartName, true),
                            new TableCell(etoMasked_aphStart, true)),
                            new TableRow(),
                            //End Naming
                            new TableRow
                            (new TableCell(aphCharCountName, true),
                            new TableCell(etoMasked_aphChar, true)),

                            new TableRow(),

                            new TableRow
                            (new TableCell(aphNums, true), 
                            new TableCell(eto_aphNum, true)),
                            new TableRow()
                        }
            };
            //Alphabetical Naming Tab
            var aphPage = new TabPage()
            {
                Text = "Alphabetical",
                Content = aphStartGrid
            };
            #endregion

            //Adding to tab & binding indices to view model.
            _tabs.Pages.Add(numPage);
            _tabs.Pages.Add(aphPage);
            // Page order fixes the Type values: 0 is Numerical and 1 is Alphabetical, matching the
            // checks in the preview and run code.
            _tabs.Bind<int>("SelectedIndex", ViewModelSingleton, "Type", DualBindingMode.TwoWay);
            _tabs.SelectedIndexChanged += delegate (object c, EventArgs e)
            {
                Log.Information("acNameObjects - Switched Naming Scheme");
                RhinoApp.WriteLine("Switched Naming Scheme");
            };
            // Switching tabs changes Type through the binding, and the preview is redrawn for the
            // new scheme.
            _tabs.SelectedIndexChanged += this.PreviewUpdaterEvents;
            //Run Button
            this.B_Run.Text = "Name Objects";
        
            #region Arrange Front End Layout

            // Prefix Suffix Row
            var pfixRow = new DynamicLayout();
            // GetDivider(6) sits between each label and its text box.
            pfixRow.AddRow(prefixLabel, NameObjectsEtoElements.GetDivider(6), etoPrefix);

            var sfixrow = new DynamicLayout();
            sfixrow.AddRow(suffixLabel, NameObjectsEtoElements.GetDivider(6), etoSuffix);

            //Checkboxes row
            var checkAreaLayout = new TableLayout
            {
                BackgroundColor = DisplaySettings.TextBoxCol,
                Padding = 6,
                Spacing = new Size(2, 2),
                Rows =
                        {
                            new TableRow(new TableCell(checkLock, true),
                                new TableCell(checkHide, true)),
                            new TableRow(new TableCell(checkOverwrite, true),
                                new TableCell(checkAppend, true)),
                            new TableRow(new TableCell(checkDot, true),
                                new TableCell(checkGroup, true)),
                            new TableRow(new TableCell(checkIgnore, true))
                        }
            };

            // Check settings for command change/start
            // Prefix and suffix are quoted, so text with spaces stays one script word.
            Func<string> numericCommand = () => "_-acNameObjectsNumeric \"" + ViewModelSingleton.Prefix + "\" \"" + ViewModelSingleton.Suffix + "\"" + 
                                         " " + Convert.ToString(ViewModelSingleton.Lock) + " " + Convert.ToString(ViewModelSingleton.Hide) + " " + Convert.ToString(ViewModelSingleton.Dot) + " " + 
                                         Convert.ToString(ViewModelSingleton.Group) + " " + Convert.ToString(ViewModelSingleton.Overwrite) + " " + Convert.ToString(ViewModelSingleton.Append) + 
                                         " " + Convert.ToString(ViewModelSingleton.Ignore) + " " + Convert.ToString(ViewModelSingleton.NumStart) + " " + Convert.ToString(ViewModelSingleton.NumDigits) + " _Enter";
            // Built inside a lambda so the view-model values are read at click time, not at
            // construction. Booleans print as True or False. For example, Prefix P, Suffix S, Lock
            // and Append on, AphStart B, AphChar 3 and AphNum 1 give: _-acNameObjectsAlphabetical
            // "P" "S" True False False False False True False B 3 1 _Enter.
            Func<string> alphabeticCommand = () => "_-acNameObjectsAlphabetical \"" + ViewModelSingleton.Prefix + "\" \"" + ViewModelSingleton.Suffix + "\"" +
                " " + Convert.ToString(ViewModelSingleton.Lock) + " " + Convert.ToString(ViewModelSingleton.Hide) + " " + Convert.ToString(ViewModelSingleton.Dot) + " " +
                Convert.ToString(ViewModelSingleton.Group) + " " + Convert.ToString(ViewModelSingleton.Overwrite) + " " + Convert.ToString(ViewModelSingleton.Append) +
                " " + Convert.ToString(ViewModelSingleton.Ignore) + " " + Convert.ToString(ViewModelSingleton.AphStart) + " " + Convert.ToString(ViewModelSingleton.AphChar) + " " + Convert.ToString(ViewModelSingleton.AphNum) + " _Enter";
            // Hooks Get_BeginCommand so a command start sets RunCommandCheck, clears the shared
            // selection, then runs the script that matches Type. A Type other than 0 or 1 runs no
            // naming script. RunCommandCheck is reset to false at the end of every click.
            this.B_Run.Click += delegate (object c, EventArgs e)
            {
                Command.BeginCommand += Get_BeginCommand;
                //Select Objects
                SharedParameters.sharedSelection.Clear();
                if (SharedParameters.RunCommandCheck)
                {
                    RhinoApp.WriteLine("Get Object Command Has started");
                }

                if (SharedParameters.sharedSelection.Count > 0)
                {
                    if (ViewModelSingleton.Type == 0)
                    {
                        RhinoApp.RunScript(numericCommand(), false);
                    }
                    else if (ViewModelSingleton.Type == 1)
                    {
                        RhinoApp.RunScript(alphabeticCommand(), false);
                    }
                }
                else
                {
                    RhinoApp.WriteLine("Get Object Command Has started");
                    // The pick command runs with echo on before the naming script, which runs with
                    // echo off.
                    RhinoApp.RunScript("_acNameObjectsGetObj", true);
                    if (ViewModelSingleton.Type == 0)
                    {
                        RhinoApp.RunScript(numericCommand(), false);
                    }
                    else if (ViewModelSingleton.Type == 1)
                    {
                        RhinoApp.RunScript(alphabeticCommand(), false);
                    }
                } 
                SharedParameters.RunCommandCheck = false;
            };
            
            // Stacks, top to bottom: the prefix row, the suffix row, the tabs, the checkboxes, the
            // preview and the run button, followed by trailing space.
            var myStackLayout = new DynamicLayout()
            {
                Padding = new Padding(16),
                Spacing = new Size(8, 8)
            };
            myStackLayout.AddSeparateRow(pfixRow);
            myStackLayout.AddSeparateRow(sfixrow);
            myStackLayout.AddSeparateRow(_tabs);
            myStackLayout.AddSeparateRow(checkAreaLayout);
            myStackLayout.AddSeparateRow(TextDisplay);
            myStackLayout.AddSeparateRow(B_Run);
            myStackLayout.AddSpace();
            this.Content = myStackLayout;

            // Subscribed after the run handler, so the preview refreshes after the scripts have
            // been issued.
            this.B_Run.Click += this.PreviewUpdaterEvents;
            #endregion
        }

        /// <summary>
        /// IPanel callbacks; the panel does no work on show, hide or close.
        /// </summary>
        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
        }

        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
        }

        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
        }

        /// <summary>
        /// Static handler for Rhino's BeginCommand; it sets RunCommandCheck to true each time a
        /// command starts while it is subscribed.
        /// </summary>
        private static void Get_BeginCommand(object sender, CommandEventArgs e)
        {
            SharedParameters.RunCommandCheck = true;
        }
    }
}
