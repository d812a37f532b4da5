using System;
using System.IO;
using EtoText;
using Rhino;
using Soltavex.Acapulco;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>
    /// The host started with the Acapulco plug-in, as the README's start command does, on typed lines, with
    /// its own plug-in settings folder. Output is kept; the console is given back on Dispose.
    /// </summary>
    internal sealed class AcapulcoStart : IDisposable
    {
        readonly string settingsFolder;

        public AcapulcoStart(string settingsFolder = null)
        {
            this.settingsFolder = settingsFolder ?? Path.Combine(Path.GetTempPath(), "acapulco-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("RHINO_STUB_SETTINGS_DIR", this.settingsFolder);
        }

        public string SettingsFolder => settingsFolder;
        public StringWriter Output { get; } = new StringWriter();
        public RhinoHost.Host Host { get; private set; }
        public bool Loaded { get; private set; }

        /// <summary>Starts the host with the plug-in loaded and its agreement accepted (typed 4, then 6).</summary>
        public static AcapulcoStart Accepted() => new AcapulcoStart().Load("4", "6");

        /// <summary>Starts the host and loads the plug-in; the lines not read by then are left for Run.</summary>
        public AcapulcoStart Load(params string[] typedLines)
        {
            Host = new RhinoHost.Host(new StringReader(string.Join("\n", typedLines) + "\n"), Output);
            Loaded = Host.Load(typeof(AcapulcoPlugIn).Assembly.Location);
            return this;
        }

        /// <summary>Runs the command line until "Exit" or the end of the typed lines.</summary>
        public AcapulcoStart Run()
        {
            Host.Run();
            return this;
        }

        /// <summary>Gives the next typed lines (for Run or for a command's prompts and dialogs).</summary>
        public AcapulcoStart Type(params string[] typedLines)
        {
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", typedLines) + "\n");
            return this;
        }

        /// <summary>Runs one command by its English name with typed answers, as the command line does.</summary>
        public Rhino.Commands.Result Command(string name, params string[] answers) => Type(answers).Host.RunCommand(name);

        public void Dispose()
        {
            // A host left without Run still ends its plug-ins, so a later start does not find them loaded.
            Rhino.PlugIns.PlugIn.ShutdownPlugIns();
            Environment.SetEnvironmentVariable("RHINO_STUB_SETTINGS_DIR", null);
            RhinoApp.InputSource = Console.In;
            RhinoApp.Output = Console.Out;
            TextUi.Input = Console.In;
            TextUi.Output = Console.Out;
        }
    }
}
