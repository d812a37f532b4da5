// Stand-in for Grasshopper.Kernel.GH_Component (McNeel's Grasshopper.dll): a component registers
// its parameters when built, collects its inputs and runs SolveInstance once per iteration of its
// input data (longest-list matching), and keeps its parameters in the archive.
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Grasshopper.Kernel
{
    public partial interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
        bool Hidden { get; set; }
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject, IGH_BakeAwareObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            PostConstructor();
        }

        protected GH_Component(IGH_InstanceDescription tag) : base(tag)
        {
            PostConstructor();
        }

        private void PostConstructor()
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; private set; }

        public string Message { get; set; }

        public int RunCount { get; private set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected virtual void BeforeSolveInstance() { }

        protected virtual void AfterSolveInstance() { }

        public override void CreateAttributes() => Attributes = new GH_ComponentAttributes(this);

        #region Solution

        internal override IEnumerable<IGH_ActiveObject> DownstreamObjects() =>
            Params.Output.SelectMany(p => p.Recipients).Select(r => (IGH_ActiveObject)GH_ParamOwner.Of(r) ?? r).Distinct();

        public override void ClearData()
        {
            base.ClearData();
            foreach (var param in Params)
                param.ClearData();
        }

        /// <summary>As in Grasshopper, only a Blank or Failed component collects; ComputeData runs only on Collected.</summary>
        public override void CollectData()
        {
            if (Phase != GH_SolutionPhase.Blank && Phase != GH_SolutionPhase.Failed)
                return;
            Phase = GH_SolutionPhase.Collecting;
            foreach (var param in Params.Input)
            {
                param.CollectData();
                param.ComputeData();
            }
            Phase = GH_SolutionPhase.Collected;
        }

        /// <summary>
        /// Runs SolveInstance over the collected inputs. A required input without data stops the
        /// component with a warning; an exception thrown by SolveInstance becomes an error message.
        /// </summary>
        public override void ComputeData()
        {
            if (Phase != GH_SolutionPhase.Collected)
                return;
            Phase = GH_SolutionPhase.Computing;
            foreach (var param in Params.Output)
                param.ClearData();
            RunCount = 0;

            var missing = Params.Input.FirstOrDefault(p => !p.Optional && p.VolatileDataCount == 0);
            if (missing != null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {missing.NickName} failed to collect data");
            }
            else
            {
                BeforeSolveInstance();
                var access = new GH_DataAccess(this);
                try
                {
                    foreach (var _ in access.Iterations())
                    {
                        RunCount++;
                        SolveInstance(access);
                        if (access.Aborted)
                            break;
                    }
                }
                catch (Exception e)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
                }
                AfterSolveInstance();
            }

            foreach (var param in Params.Output)
            {
                param.Phase = GH_SolutionPhase.Collected;
                param.ComputeData();
            }
            Phase = RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? GH_SolutionPhase.Failed : GH_SolutionPhase.Computed;
        }

        #endregion

        #region Preview and bake

        public bool Hidden { get; set; }

        public virtual bool IsPreviewCapable => Params.Output.Any(p => p.Type != null && typeof(Types.IGH_GeometricGoo).IsAssignableFrom(p.Type));

        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var goo in Params.Output.SelectMany(p => p.VolatileData.AllData(true)).OfType<Types.IGH_GeometricGoo>())
                    box.Union(goo.Boundingbox);
                return box;
            }
        }

        /// <summary>
        /// Both preview methods draw nothing in this stub, so a component shows no viewport
        /// preview; Grasshopper's own component draws the geometry in its outputs by default.
        /// </summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        public virtual bool IsBakeCapable => Params.Output.Any(p => p.VolatileDataCount > 0);

        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);

        /// <summary>Bakes the output goo that knows how to bake itself, or holds plain geometry.</summary>
        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var goo in Params.Output.SelectMany(p => p.VolatileData.AllData(true)))
            {
                Guid id = Guid.Empty;
                if (goo is IGH_BakeAwareData bakeAware)
                    bakeAware.BakeGeometry(doc, att ?? doc.CreateDefaultAttributes(), out id);
                else if (goo is Types.IGH_GeometricGoo && goo.CastTo(out GeometryBase geometry) && geometry != null)
                    id = doc.Objects.Add(geometry, att ?? doc.CreateDefaultAttributes());
                if (id != Guid.Empty)
                    obj_ids?.Add(id);
            }
        }

        #endregion

        #region Menus

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalComponentMenuItems(menu);
            return base.AppendMenuItems(menu);
        }

        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        #endregion

        #region Archive

        /// <summary>
        /// Writes the parameters (their type ids first, so a variable component can rebuild
        /// them), each in its own chunk.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            if (!string.IsNullOrEmpty(Message))
                writer.SetString("Message", Message);
            var data = writer.CreateChunk("ParameterData");
            data.SetInt32("InputCount", Params.Input.Count);
            for (int i = 0; i < Params.Input.Count; i++)
                data.SetGuid("InputId", i, Params.Input[i].ComponentGuid);
            data.SetInt32("OutputCount", Params.Output.Count);
            for (int i = 0; i < Params.Output.Count; i++)
                data.SetGuid("OutputId", i, Params.Output[i].ComponentGuid);
            for (int i = 0; i < Params.Input.Count; i++)
                Params.Input[i].Write(writer.CreateChunk("param_input", i));
            for (int i = 0; i < Params.Output.Count; i++)
                Params.Output[i].Write(writer.CreateChunk("param_output", i));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            string message = null;
            if (reader.TryGetString("Message", ref message))
                Message = message;
            var data = reader.FindChunk("ParameterData");
            if (this is IGH_VariableParameterComponent variable && data != null)
            {
                RebuildParams(data, GH_ParameterSide.Input, Params.Input, "InputCount", "InputId");
                RebuildParams(data, GH_ParameterSide.Output, Params.Output, "OutputCount", "OutputId");
            }
            for (int i = 0; i < Params.Input.Count; i++)
            {
                var chunk = reader.FindChunk("param_input", i);
                if (chunk != null)
                    Params.Input[i].Read(chunk);
            }
            for (int i = 0; i < Params.Output.Count; i++)
            {
                var chunk = reader.FindChunk("param_output", i);
                if (chunk != null)
                    Params.Output[i].Read(chunk);
            }
            if (this is IGH_VariableParameterComponent maintained)
                maintained.VariableParameterMaintenance();
            return true;
        }

        /// <summary>Makes the parameter list match the stored count and types.</summary>
        private void RebuildParams(GH_IReader data, GH_ParameterSide side, List<IGH_Param> list, string countName, string idName)
        {
            int count = 0;
            if (!data.TryGetInt32(countName, ref count))
                return;
            for (int i = 0; i < count; i++)
            {
                var id = data.ItemExists(idName, i) ? data.GetGuid(idName, i) : Guid.Empty;
                if (i < list.Count && (id == Guid.Empty || list[i].ComponentGuid == id))
                    continue;
                var param = Instances.ComponentServer.EmitObject(id) as IGH_Param;
                if (param == null)
                    param = ((IGH_VariableParameterComponent)this).CreateParameter(side, i);
                if (param == null)
                    continue;
                if (i < list.Count)
                {
                    if (side == GH_ParameterSide.Input) Params.UnregisterInputParameter(list[i]);
                    else Params.UnregisterOutputParameter(list[i]);
                }
                if (side == GH_ParameterSide.Input) Params.RegisterInputParam(param, i);
                else Params.RegisterOutputParam(param, i);
            }
            while (list.Count > count)
            {
                if (side == GH_ParameterSide.Input) Params.UnregisterInputParameter(list[list.Count - 1]);
                else Params.UnregisterOutputParameter(list[list.Count - 1]);
            }
        }

        #endregion
    }
}
