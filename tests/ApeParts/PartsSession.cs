using System;
using System.IO;
using EtoText;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Tests.Ape;
using Soltavex.Tests.CoreElements;

namespace Soltavex.Tests.ApeParts
{
    /// <summary>
    /// The host with A.P.E. loaded (ApeStart), optionally behind a creator licence held in the test alone (put in
    /// Licensing's list and run through the plug-in's own licence mode setting and apeValidateLicense), with an
    /// A.P.E. definition made from 011's test definition (a slider Radius and a circle Profile).
    /// </summary>
    internal sealed class PartsSession : IDisposable
    {
        const string CreatorKey = "AP1C-PART-0000-0000-0000-0001";

        public ApeStart Start { get; } = ApeStart.Accepted();
        public RhinoDoc Doc => Start.Host.Document;
        public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ape-parts-" + Guid.NewGuid().ToString("N"))).FullName;

        public static PartsSession Licensed()
        {
            var session = new PartsSession();
            Licensing.GetAllLicenses().Add(new SoltavexLicense
            {
                Key = CreatorKey, ProductId = "15608752-1e6b-4673-a6ce-6eb2aff6e09f", Edition = "Test", Remark = "OK",
                LeaseExpiry = DateTime.Today.AddDays(30), Expiry = DateTime.Today.AddDays(100),
            });
            SoltavexApePlugIn.Instance.Settings.SetEnumValue("LicenseMode", LicenseMode.Creator);
            session.Start.Command("apeValidateLicense");
            return session;
        }

        /// <summary>An A.P.E. definition in the document: the element's block definition under this name.</summary>
        public InstanceDefinition Define(string name = "Ring")
        {
            var element = GHElement.Create(Definition.Make());
            element.TrustScriptComponents();
            element.BaseBlockPlane = Plane.WorldXY;
            element.ElementUnitSystem = Doc.ModelUnitSystem;
            return element.CreateInstanceDefinition(Doc, name);
        }

        /// <summary>Types lines on the host's command line (commands and their answers, idle between commands); returns what it printed.</summary>
        public string Type(params string[] lines)
        {
            int before = Start.Output.ToString().Length;
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", lines) + "\n");
            Start.Run();
            return Start.Output.ToString().Substring(before);
        }

        public void Dispose()
        {
            Licensing.GetAllLicenses().RemoveAll(l => l.Key == CreatorKey);
            Start.Dispose();
        }
    }
}
