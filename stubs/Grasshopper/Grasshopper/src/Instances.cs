// Stand-in for Grasshopper.Instances, Grasshopper.Utility and the upgrade helpers (McNeel's
// Grasshopper.dll): the process-wide component server and documents, reflection helpers, and the
// swap of an obsolete component for its replacement.
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Grasshopper
{
    public static partial class Instances
    {
        private static GH_ComponentServer componentServer;

        public static GH_ComponentServer ComponentServer => componentServer ?? (componentServer = new GH_ComponentServer());

        /// <summary>There is no canvas window here.</summary>
        public static GH_Canvas ActiveCanvas => null;

        public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();

        public static void EnforceInvariantCulture()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }
    }

    public partial class GH_DocumentServer : IEnumerable<GH_Document>
    {
        private readonly List<GH_Document> documents = new List<GH_Document>();

        public void AddDocument(GH_Document document)
        {
            if (document != null && !documents.Contains(document))
                documents.Add(document);
        }

        public void RemoveDocument(GH_Document document) => documents.Remove(document);

        public IEnumerator<GH_Document> GetEnumerator() => documents.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static partial class Utility
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        /// <summary>Reads a property (or field) by name; throws when there is none.</summary>
        public static object InvokeGetter(this object obj, string name)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            var type = obj.GetType();
            var property = type.GetProperties(Members).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
            if (property != null)
                return property.GetValue(obj, null);
            var field = type.GetField(name, Members);
            if (field != null)
                return field.GetValue(obj);
            throw new MissingMemberException(type.FullName, name);
        }

        /// <summary>Reads a property by name; null when it cannot be read.</summary>
        public static object InvokeGetterSafe(this object obj, string name)
        {
            try
            {
                return obj == null ? null : InvokeGetter(obj, name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Calls a method by name, choosing among overloads by the arguments.</summary>
        public static object InvokeMethod(this object obj, string name, params object[] args)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            return obj.GetType().InvokeMember(name, BindingFlags.InvokeMethod | Members, Type.DefaultBinder, obj, args);
        }
    }
}

namespace Grasshopper.Kernel
{
    public partial interface IGH_UpgradeObject
    {
        DateTime Version { get; }
        Guid UpgradeFrom { get; }
        Guid UpgradeTo { get; }
        IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document);
    }

    public static partial class GH_UpgradeUtil
    {
        /// <summary>
        /// Puts a new component of the given type in place of the old one, keeping its instance
        /// id and nickname, and moves the old component's parameters (with their wires and typed
        /// values) to the new one in place of its own.
        /// </summary>
        public static IGH_Component SwapComponents(IGH_Component oldComponent, Guid newComponentId)
        {
            if (oldComponent == null)
                return null;
            if (!(Instances.ComponentServer.EmitObject(newComponentId) is IGH_Component newComponent))
                return null;
            newComponent.NewInstanceGuid(oldComponent.InstanceGuid);
            newComponent.NickName = oldComponent.NickName;
            newComponent.Attributes.Pivot = oldComponent.Attributes.Pivot;
            foreach (var param in newComponent.Params.Input.ToList())
                newComponent.Params.UnregisterInputParameter(param);
            foreach (var param in newComponent.Params.Output.ToList())
                newComponent.Params.UnregisterOutputParameter(param);
            foreach (var param in oldComponent.Params.Input.ToList())
            {
                oldComponent.Params.UnregisterInputParameter(param, false);
                newComponent.Params.RegisterInputParam(param);
            }
            foreach (var param in oldComponent.Params.Output.ToList())
            {
                oldComponent.Params.UnregisterOutputParameter(param, false);
                newComponent.Params.RegisterOutputParam(param);
            }

            var document = oldComponent.OnPingDocument();
            if (document != null)
            {
                int index = document.Objects.IndexOf(oldComponent);
                document.RemoveObject(oldComponent, false);
                document.AddObject(newComponent, false, index);
            }
            return newComponent;
        }
    }
}
