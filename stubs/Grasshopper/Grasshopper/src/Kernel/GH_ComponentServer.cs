// Stand-in for Grasshopper's library loading (McNeel's Grasshopper.dll): GH_AssemblyInfo, which
// names a plug-in library, and GH_ComponentServer, which knows every object type of the loaded
// libraries by its ComponentGuid and builds new instances of them. Libraries are the assemblies in
// the process that use Grasshopper (and Grasshopper itself), or ones added with AddAssembly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_AssemblyInfo
    {
        public virtual string Name => Assembly?.GetName().Name;
        public virtual Bitmap Icon => null;
        public virtual string Description => string.Empty;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => string.Empty;
        public virtual string AuthorContact => string.Empty;
        public virtual string Version => Assembly?.GetName().Version?.ToString() ?? "1.0.0.0";
        public virtual string AssemblyVersion => Assembly?.GetName().Version?.ToString();
        public Assembly Assembly => GetType().Assembly;
        public string Location => Assembly?.Location;
    }

    public partial class GH_ComponentServer
    {
        private readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        private readonly Dictionary<Guid, Type> objectTypes = new Dictionary<Guid, Type>();
        private readonly Dictionary<Assembly, GH_AssemblyInfo> libraries = new Dictionary<Assembly, GH_AssemblyInfo>();

        public List<GH_AssemblyInfo> Libraries
        {
            get
            {
                Refresh();
                return libraries.Values.ToList();
            }
        }

        /// <summary>The ComponentGuids of every object type known.</summary>
        public IEnumerable<Guid> ObjectIds
        {
            get
            {
                Refresh();
                return objectTypes.Keys.ToList();
            }
        }

        /// <summary>Makes the object types of an assembly known (the host's way of loading a .gha).</summary>
        public void AddAssembly(Assembly assembly)
        {
            lock (scanned)
                Scan(assembly);
        }

        /// <summary>A new instance of the object type with this ComponentGuid, or null.</summary>
        public IGH_DocumentObject EmitObject(Guid componentGuid)
        {
            Refresh();
            if (!objectTypes.TryGetValue(componentGuid, out var type))
                return null;
            return Create(type);
        }

        /// <summary>Finds an object type by its name or nickname.</summary>
        public IGH_DocumentObject EmitObject(string name)
        {
            Refresh();
            foreach (var type in objectTypes.Values)
            {
                var obj = Create(type);
                if (obj != null && (string.Equals(obj.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(obj.NickName, name, StringComparison.OrdinalIgnoreCase) || type.Name == name))
                    return obj;
            }
            return null;
        }

        public GH_AssemblyInfo FindAssembly(Guid id)
        {
            Refresh();
            return id == Guid.Empty ? null : libraries.Values.FirstOrDefault(l => l.Id == id);
        }

        public GH_AssemblyInfo FindAssemblyByObject(Guid componentGuid)
        {
            Refresh();
            return objectTypes.TryGetValue(componentGuid, out var type) && libraries.TryGetValue(type.Assembly, out var info) ? info : null;
        }

        public GH_AssemblyInfo FindAssemblyByObject(IGH_DocumentObject obj)
        {
            if (obj == null)
                return null;
            Refresh();
            return libraries.TryGetValue(obj.GetType().Assembly, out var info) ? info : null;
        }

        private static IGH_DocumentObject Create(Type type)
        {
            try
            {
                return (IGH_DocumentObject)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        /// <summary>Scans the assemblies loaded since the last look.</summary>
        private void Refresh()
        {
            lock (scanned)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (scanned.Contains(assembly) || assembly.IsDynamic)
                        continue;
                    bool usesGrasshopper = assembly == typeof(GH_ComponentServer).Assembly
                        || assembly.GetReferencedAssemblies().Any(a => a.Name == "Grasshopper");
                    if (usesGrasshopper)
                        Scan(assembly);
                    else
                        scanned.Add(assembly);
                }
            }
        }

        private void Scan(Assembly assembly)
        {
            if (!scanned.Add(assembly) && libraries.ContainsKey(assembly))
                return;
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition || !type.IsPublic || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                try
                {
                    if (typeof(GH_AssemblyInfo).IsAssignableFrom(type))
                    {
                        libraries[assembly] = (GH_AssemblyInfo)Activator.CreateInstance(type);
                    }
                    else if (typeof(IGH_DocumentObject).IsAssignableFrom(type))
                    {
                        var obj = (IGH_DocumentObject)Activator.CreateInstance(type);
                        if (obj.ComponentGuid != Guid.Empty && !objectTypes.ContainsKey(obj.ComponentGuid))
                            objectTypes.Add(obj.ComponentGuid, type);
                    }
                }
                catch (Exception)
                {
                    // An object that cannot be built without its host is not offered, as in Grasshopper.
                }
            }
        }
    }
}
