using System;
using System.IO;
using Rhino;

namespace Soltavex.Tests.RhinoUtils
{
    /// <summary>A new active document with typed answers queued on the command line; output is kept.</summary>
    internal sealed class RhinoSession : IDisposable
    {
        public RhinoDoc Doc { get; } = RhinoDoc.Create(null);
        public StringWriter Output { get; } = new StringWriter();

        public RhinoSession(params string[] typedLines)
        {
            RhinoApp.InputSource = new StringReader(string.Join("\n", typedLines));
            RhinoApp.Output = Output;
        }

        public void Dispose()
        {
            RhinoApp.InputSource = Console.In;
            RhinoApp.Output = Console.Out;
            Doc.Dispose();
        }
    }
}
