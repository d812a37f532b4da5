using System;
using System.IO;
using System.Reflection;
using ApeCommon.Data.Tables;
using EtoText;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape;
using Soltavex.Ape.Commands;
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

        public PartsSession()
        {
            // Rhino makes a plug-in's commands once per run; the hosts started earlier in this test process left
            // theirs subscribed to the cutter proxy event, and their apeEditFeatures would delete this session's
            // proxies as their own.
            var proxyAdded = (Delegate)typeof(ApeDefinitionTable).GetField(nameof(ApeDefinitionTable.ProxyElementAdded), BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            foreach (var handler in proxyAdded?.GetInvocationList() ?? new Delegate[0])
                if (handler.Target is apeEditFeatures command && command != apeEditFeatures.Instance)
                    ApeDefinitionTable.ProxyElementAdded -= (ApeDefinitionTable.OnProxyObjectAdd)handler;
        }
        public RhinoDoc Doc => Start.Host.Document;
        public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ape-parts-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>A session whose plug-in runs in this licence mode on a creator licence held in the test alone.</summary>
        public static PartsSession Licensed(LicenseMode mode = LicenseMode.Creator)
        {
            var session = new PartsSession();
            Licensing.GetAllLicenses().Add(new SoltavexLicense
            {
                Key = CreatorKey, ProductId = "15608752-1e6b-4673-a6ce-6eb2aff6e09f", Edition = "Test", Remark = "OK",
                LeaseExpiry = DateTime.Today.AddDays(30), Expiry = DateTime.Today.AddDays(100),
            });
            session.RunIn(mode);
            return session;
        }

        /// <summary>The licence mode kept in the plug-in's settings, taken up as apeValidateLicense does.</summary>
        public void RunIn(LicenseMode mode)
        {
            SoltavexApePlugIn.Instance.Settings.SetEnumValue("LicenseMode", mode);
            Start.Command("apeValidateLicense");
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

        /// <summary>A block of the definition placed at (x, 0, 0).</summary>
        public InstanceObject Place(InstanceDefinition definition, double x) =>
            (InstanceObject)Doc.Objects.FindId(Doc.Objects.AddInstanceObject(definition.Index, Transform.Translation(x, 0, 0)));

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
