/*
 * Sets an expiry date on the Ape definitions behind the selected blocks after an external
 * authenticator approves a password. The selection is reduced to distinct instance definitions and
 * then to those registered in the Ape definition table. The password and the date are requested
 * once. For each definition a consent file is written and passed to the authenticator process,
 * then read back, and the expiry is applied only if the returned consent has passed and the date
 * dialog was confirmed. Definitions that fail are collected, and a summary message is printed.
 */
using ApeCommon;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Permission;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace Soltavex.Ape.Commands.Testing
{
    [CommandStyle(Style.Hidden)]
    public class apeSetExpiryDate : Command
    {
        public apeSetExpiryDate()
        {
            Instance = this;
        }
        public static apeSetExpiryDate Instance
        {
            get; private set;
        }

        public override string EnglishName => "apeSetExpiryDate";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            // A cancelled selection gives null and ends the command.
            List<InstanceObject> list = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObjects(doc, "Select block", ObjectType.InstanceReference, true, true)?.Select(x => x.Object() as InstanceObject).ToList();

            if(list == null)
            {
                return Result.Failure;
            }

            List<ApeDefinition> definitions = new List<ApeDefinition>();
            List<InstanceDefinition> aDef = new List<InstanceDefinition>();
            // Several references to the same block collapse to one definition, so each definition
            // is processed only once.
            foreach (InstanceObject inst in list)
            {
                if (!aDef.Contains(inst.InstanceDefinition))
                {
                    aDef.Add(inst.InstanceDefinition);
                }
            }
            foreach (InstanceDefinition inst in aDef)
            {
                ApeDefinition block = ApeDefinitionTable.GetFromIDefIndex(inst.Index);

                // Blocks without an Ape definition are dropped silently, and if none remain the
                // command fails.
                if (block != null)
                {
                    definitions.Add(block);
                }
            }
            List<ApeDefinition> failed = new List<ApeDefinition>();

            if (definitions.Count == 0)
            {
                return Result.Failure;
            }

            try
            {
                string saveFolder = @"R:\WIP\InternalTempAccess\TempFiles";

                // Nothing is asked of the user when the authenticator executable is absent.
                if (!File.Exists(@"R:\WIP\InternalTempAccess\Authenticator\ApeAuthenticator.exe"))
                {
                    RhinoApp.WriteLine("ApeAuthenticator.exe not found");
                    return Result.Failure;
                }

                PasswordForm pwd = new PasswordForm();
                if (pwd.ShowDialog(Control.FromHandle(RhinoApp.MainWindowHandle())) != DialogResult.OK)
                {
                    return Result.Failure;
                }
                // The password is copied out before the form is disposed.
                string pass = pwd.pass;
                pwd.Dispose();


                DateTimePickerForm dateTimePickerForm = new DateTimePickerForm();
                // The date dialog's result is not checked here. It is checked for each definition
                // below, so cancelling it marks every definition as failed after the authenticator
                // has run.
                dateTimePickerForm.ShowDialog(Control.FromHandle(RhinoApp.MainWindowHandle()));

                foreach (ApeDefinition apeDef in definitions)
                {
                    if (!Directory.Exists(saveFolder))
                    {
                        Directory.CreateDirectory(saveFolder);
                    }

                    // The file is named after the element id, so each definition gets its own
                    // file, and a second run overwrites the earlier one.
                    string f = Path.Combine(saveFolder, apeDef.ElementBase.Id.ToString() + ".bin");
                    AuthConsent consent = new AuthConsent();
                    // A default consent is serialized first, and the result is taken from whatever
                    // the process leaves in the same file.
                    File.WriteAllBytes(f, CommonUtils.General.ConvertToBytes<AuthConsent>(consent));

                    using (var proc = new Process())
                    {
                        proc.StartInfo.FileName = @"R:\WIP\InternalTempAccess\Authenticator\ApeAuthenticator.exe";
                        proc.StartInfo.Arguments = $"{QuoteArgument(pass)} \"{f}\"";
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        proc.Start();

                        // Standard output is drained before waiting, so the child cannot block on
                        // a full output pipe while this side waits for it to exit.
                        proc.StandardOutput.ReadToEnd();
                        proc.WaitForExit();

                        var bytes = File.ReadAllBytes(f);
                        var deserializedObj = CommonUtils.General.CreateFromBytes<AuthConsent>(bytes);

                        if (deserializedObj.Passed && dateTimePickerForm.DialogResult == DialogResult.OK)
                        {
                            // A false return from SetExpiryDate also counts as a failure.
                            if (!apeDef.ElementBase.SetExpiryDate(SoltavexApePlugIn.Instance, dateTimePickerForm.DateTime))
                            {
                                failed.Add(apeDef);
                            }
                        }
                        else
                        {
                            failed.Add(apeDef);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // An exception stops the loop, and the remaining definitions are not added to the
                // failed list.
                RhinoApp.WriteLine(ex.Message);
            }
            if (failed.Count > 0)
            {
                RhinoApp.WriteLine("Could not set expiry for some blocks. Please try again.");
            }
            else RhinoApp.WriteLine("Successfully set expiry date");
            // Success is returned even when some definitions failed, and only the printed message
            // reports it.
            return Result.Success;

        }

        /// <summary>
        /// Quotes one argument using the Windows command-line parsing convention. Backslashes
        /// before a quote are doubled and the quote is escaped, and trailing backslashes are
        /// doubled so that they do not escape the closing quote. For example, a"b becomes "a\"b"
        /// and x\ becomes "x\\". Empty or null input returns an empty string with no quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value)) return value ?? string.Empty;
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
