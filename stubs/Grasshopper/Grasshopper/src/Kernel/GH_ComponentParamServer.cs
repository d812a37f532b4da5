// Stand-in for Grasshopper.Kernel.GH_ComponentParamServer (McNeel's Grasshopper.dll): the input
// and output parameters of a component, their registration and the event raised when their wires
// change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public partial class GH_ParamServerEventArgs : EventArgs
    {
        public GH_ParamServerEventArgs(GH_ParameterSide side, IGH_Param parameter, int index)
        {
            ParameterSide = side;
            Parameter = parameter;
            ParameterIndex = index;
        }

        public GH_ParameterSide ParameterSide { get; }
        public IGH_Param Parameter { get; }
        public int ParameterIndex { get; }
    }

    public delegate void GH_ParamServerEventHandler(object sender, GH_ParamServerEventArgs e);

    public partial class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        public partial interface IGH_SyncObject
        {
        }

        /// <summary>The wires of every parameter when the sync object was taken.</summary>
        private sealed partial class SyncObject : IGH_SyncObject
        {
            public readonly List<(GH_ParameterSide Side, string Name, string NickName, Guid Id, List<IGH_Param> Sources, List<IGH_Param> Recipients)> Wires
                = new List<(GH_ParameterSide, string, string, Guid, List<IGH_Param>, List<IGH_Param>)>();
        }

        private readonly List<IGH_Param> input = new List<IGH_Param>();
        private readonly List<IGH_Param> output = new List<IGH_Param>();

        public GH_ComponentParamServer(IGH_Component owner)
        {
            Owner = owner;
        }

        public IGH_Component Owner { get; }

        public List<IGH_Param> Input => input;

        public List<IGH_Param> Output => output;

        public event GH_ParamServerEventHandler ParameterSourcesChanged;

        public event EventHandler ParameterChanged;

        public IEnumerator<IGH_Param> GetEnumerator() => input.Concat(output).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public bool RegisterInputParam(IGH_Param newParam) => RegisterInputParam(newParam, input.Count);

        public bool RegisterInputParam(IGH_Param newParam, int index) => Register(newParam, GH_ParameterSide.Input, index);

        public bool RegisterOutputParam(IGH_Param newParam) => RegisterOutputParam(newParam, output.Count);

        public bool RegisterOutputParam(IGH_Param newParam, int index) => Register(newParam, GH_ParameterSide.Output, index);

        private bool Register(IGH_Param param, GH_ParameterSide side, int index)
        {
            if (param == null || input.Contains(param) || output.Contains(param))
                return false;
            var list = side == GH_ParameterSide.Input ? input : output;
            if (param is IGH_OwnedParam owned)
            {
                owned.OwnerComponent = Owner;
                owned.Side = side;
            }
            param.Attributes = null;
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), param);
            param.ObjectChanged += OnParamChanged;
            return true;
        }

        public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);

        public bool UnregisterInputParameter(IGH_Param param, bool isolate) => Unregister(param, input, isolate);

        public bool UnregisterOutputParameter(IGH_Param param) => UnregisterOutputParameter(param, true);

        public bool UnregisterOutputParameter(IGH_Param param, bool isolate) => Unregister(param, output, isolate);

        private bool Unregister(IGH_Param param, List<IGH_Param> list, bool isolate)
        {
            if (param == null || !list.Remove(param))
                return false;
            param.ObjectChanged -= OnParamChanged;
            if (isolate)
            {
                param.RemoveAllSources();
                foreach (var recipient in param.Recipients.ToList())
                    recipient.RemoveSource(param);
            }
            if (param is IGH_OwnedParam owned)
                owned.OwnerComponent = null;
            return true;
        }

        public int IndexOfInputParam(string name) => input.FindIndex(p => p.Name == name);

        public int IndexOfOutputParam(string name) => output.FindIndex(p => p.Name == name);

        public int IndexOfInputParam(Guid id) => input.FindIndex(p => p.InstanceGuid == id);

        public int IndexOfOutputParam(Guid id) => output.FindIndex(p => p.InstanceGuid == id);

        /// <summary>Called after parameters were added or removed at run time.</summary>
        public void OnParametersChanged()
        {
            (Owner as IGH_VariableParameterComponent)?.VariableParameterMaintenance();
            ParameterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnParamChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            if (e.Type != GH_ObjectEventType.Sources || !(sender is IGH_Param param))
                return;
            var side = input.Contains(param) ? GH_ParameterSide.Input : GH_ParameterSide.Output;
            int index = side == GH_ParameterSide.Input ? input.IndexOf(param) : output.IndexOf(param);
            ParameterSourcesChanged?.Invoke(this, new GH_ParamServerEventArgs(side, param, index));
        }

        /// <summary>
        /// The first of the candidate characters not taken; when all are, the candidates with a
        /// number appended (1, 2, ...).
        /// </summary>
        public static string InventUniqueNickname(string candidates, IEnumerable<string> existingNames)
        {
            var taken = new HashSet<string>(existingNames ?? Enumerable.Empty<string>());
            for (int round = 0; ; round++)
            {
                foreach (var c in candidates ?? "x")
                {
                    var name = round == 0 ? c.ToString() : c.ToString() + round;
                    if (!taken.Contains(name))
                        return name;
                }
            }
        }

        public IGH_SyncObject EmitSyncObject()
        {
            var sync = new SyncObject();
            foreach (var p in input)
                sync.Wires.Add((GH_ParameterSide.Input, p.Name, p.NickName, p.InstanceGuid, p.Sources.ToList(), p.Recipients.ToList()));
            foreach (var p in output)
                sync.Wires.Add((GH_ParameterSide.Output, p.Name, p.NickName, p.InstanceGuid, p.Sources.ToList(), p.Recipients.ToList()));
            return sync;
        }

        /// <summary>
        /// Puts back the wires of parameters that were replaced since the sync object was taken,
        /// matching them by name.
        /// </summary>
        public void Sync(IGH_SyncObject syncObject)
        {
            if (!(syncObject is SyncObject sync))
                return;
            foreach (var wire in sync.Wires)
            {
                var list = wire.Side == GH_ParameterSide.Input ? input : output;
                if (list.Any(p => p.InstanceGuid == wire.Id))
                    continue;
                var param = list.FirstOrDefault(p => p.Name == wire.Name) ?? list.FirstOrDefault(p => p.NickName == wire.NickName);
                if (param == null)
                    continue;
                foreach (var source in wire.Sources)
                    param.AddSource(source);
                foreach (var recipient in wire.Recipients)
                    recipient.AddSource(param);
            }
        }
    }

    public partial interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }
}
