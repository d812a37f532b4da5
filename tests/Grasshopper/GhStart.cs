using System;
using System.IO;
using System.Linq;
using EtoText;
using Grasshopper.Kernel;
using Rhino;
using Soltavex.Ape.Grasshopper;
using Soltavex.Ape.Grasshopper.Blocks;

namespace Soltavex.Tests.Grasshopper
{
    /// <summary>
    /// The host started with the two Grasshopper assemblies loaded (as the README's start command loads them), driven
    /// through its Grasshopper commands with typed answers; each command's printout is returned.
    /// </summary>
    internal sealed class GhStart : IDisposable
    {
        public StringWriter Output { get; } = new StringWriter();
        public RhinoHost.Host Host { get; }

        public GhStart()
        {
            Host = new RhinoHost.Host(new StringReader(""), Output);
            Host.Load(typeof(SoltavexApeGrasshopperInfo).Assembly.Location, typeof(Soltavex_Ape_Grasshopper_Blocks_Info).Assembly.Location);
        }

        public RhinoDoc Doc => Host.Document;

        /// <summary>The Grasshopper document the commands work on.</summary>
        public GH_Document Gh => global::Grasshopper.Instances.DocumentServer.Last();

        /// <summary>Runs a command with typed answers and returns what it printed.</summary>
        public string Command(string name, params string[] answers)
        {
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", answers) + "\n");
            int start = Output.GetStringBuilder().Length;
            Host.RunCommand(name);
            return Output.ToString().Substring(start);
        }

        /// <summary>Places an object by name with its inputs typed in order (the ones not given stay empty).</summary>
        public string Place(string name, params string[] inputs) => Command("GhPlace", new[] { name }.Concat(inputs).ToArray());

        /// <summary>The object placed last, or the one numbered n (from 1, as the commands number them).</summary>
        public T Get<T>(int n = 0) where T : class => Gh.Objects[n == 0 ? Gh.ObjectCount - 1 : n - 1] as T;

        public void Dispose()
        {
            Rhino.PlugIns.PlugIn.ShutdownPlugIns();
            RhinoApp.InputSource = Console.In;
            RhinoApp.Output = Console.Out;
            TextUi.Input = Console.In;
            TextUi.Output = Console.Out;
        }
    }
}
