using System;
using System.IO;
using System.Reflection;
using ApeCommon;
using EtoText;
using Rhino;
using Soltavex.Ape;

namespace Soltavex.Tests.Ape
{
    /// <summary>
    /// The host started with the A.P.E. plug-in on typed lines, with its own plug-in settings folder (as
    /// AcapulcoStart does for Acapulco). Output is kept; the console is given back on Dispose.
    /// </summary>
    internal sealed class ApeStart : IDisposable
    {
        // The agreement dialog: the accept box and "I agree"; then the running-mode dialog: "Run in free mode".
        internal static readonly string[] AgreeAndRunFree = { "5", "7", "11" };

        public ApeStart(string settingsFolder = null, bool keepRegistration = false)
        {
            SettingsFolder = settingsFolder ?? Path.Combine(Path.GetTempPath(), "ape-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("RHINO_STUB_SETTINGS_DIR", SettingsFolder);
            // The user record is kept beside the licences, outside the settings: each start begins unregistered.
            if (!keepRegistration)
                ApeUserInfo.SetRegisteredStatus(false);
            ForgetPlugIn();
        }

        // Each start is a Rhino session of its own: ApeCommon knows no plug-in object (first one wins) before it.
        static void ForgetPlugIn() => typeof(Instances).GetField("_soltavexApePlugin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        public string SettingsFolder { get; }
        public StringWriter Output { get; } = new StringWriter();
        public RhinoHost.Host Host { get; private set; }
        public bool Loaded { get; private set; }

        /// <summary>A first start: the agreement accepted and the plug-in run in free mode.</summary>
        public static ApeStart Accepted() => new ApeStart().Load(AgreeAndRunFree);

        /// <summary>Starts the host and loads the plug-in; the lines not read by then are left for Run.</summary>
        public ApeStart Load(params string[] typedLines)
        {
            Host = new RhinoHost.Host(new StringReader(string.Join("\n", typedLines) + "\n"), Output);
            Loaded = Host.Load(typeof(SoltavexApePlugIn).Assembly.Location);
            return this;
        }

        public ApeStart Run()
        {
            Host.Run();
            return this;
        }

        /// <summary>Runs one command by its English name with typed answers, as the command line does.</summary>
        public Rhino.Commands.Result Command(string name, params string[] answers)
        {
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", answers) + "\n");
            return Host.RunCommand(name);
        }

        public void Dispose()
        {
            Rhino.PlugIns.PlugIn.ShutdownPlugIns();
            ForgetPlugIn();
            Environment.SetEnvironmentVariable("RHINO_STUB_SETTINGS_DIR", null);
            RhinoApp.InputSource = Console.In;
            RhinoApp.Output = Console.Out;
            TextUi.Input = Console.In;
            TextUi.Output = Console.Out;
        }
    }
}
