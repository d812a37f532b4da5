// Stand-in for Grasshopper.Kernel.IGH_DataAccess (McNeel's Grasshopper.dll) and the iterator a
// component solves through: it reads the input parameters' volatile data for the current
// iteration (item, list or tree access; shorter lists repeat their last item) and writes results
// into the output parameters under the current path.
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public partial interface IGH_DataAccess
    {
        int Iteration { get; }
        void AbortComponentSolution();
        GH_Path ParameterTargetPath(int paramIndex);
        int ParameterTargetIndex(int paramIndex);
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int paramIndex, object data);
        bool SetData(string paramName, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataList(string paramName, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
    }

    internal sealed partial class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;
        private int branchIteration;
        private int itemIteration;
        private GH_Path outputPath = new GH_Path(0);

        public GH_DataAccess(GH_Component component)
        {
            this.component = component;
        }

        public int Iteration { get; private set; } = -1;

        public bool Aborted { get; private set; }

        public void AbortComponentSolution() => Aborted = true;

        private List<IGH_Param> Inputs => component.Params.Input;

        private List<IGH_Param> Outputs => component.Params.Output;

        /// <summary>
        /// Steps through the iterations: one per branch of the input with most branches, and
        /// within a branch one per item of the longest item-access input.
        /// </summary>
        public IEnumerable<int> Iterations()
        {
            var matched = Inputs.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            int branches = Math.Max(1, matched.Count == 0 ? 1 : matched.Max(p => p.VolatileData.PathCount));
            for (int b = 0; b < branches; b++)
            {
                branchIteration = b;
                var leader = matched.Where(p => p.VolatileData.PathCount > 0)
                    .OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
                outputPath = leader == null
                    ? new GH_Path(0)
                    : leader.VolatileData.get_Path(Math.Min(b, leader.VolatileData.PathCount - 1));

                var itemInputs = Inputs.Where(p => p.Access == GH_ParamAccess.item).ToList();
                int items = itemInputs.Count == 0 ? 1 : Math.Max(1, itemInputs.Max(p => Branch(p)?.Count ?? 0));
                for (int i = 0; i < items; i++)
                {
                    itemIteration = i;
                    Iteration++;
                    yield return Iteration;
                }
            }
        }

        /// <summary>The branch of an input that the current iteration reads.</summary>
        private IList Branch(IGH_Param param)
        {
            var data = param.VolatileData;
            if (data.PathCount == 0)
                return null;
            return data.get_Branch(Math.Min(branchIteration, data.PathCount - 1));
        }

        private int IndexOf(List<IGH_Param> list, string name)
        {
            int index = list.FindIndex(p => p.Name == name);
            return index >= 0 ? index : list.FindIndex(p => p.NickName == name);
        }

        public GH_Path ParameterTargetPath(int paramIndex) => outputPath;

        public int ParameterTargetIndex(int paramIndex) => itemIteration;

        #region Reading

        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= Inputs.Count)
                throw new IndexOutOfRangeException("Input parameter index out of range");
            var param = Inputs[index];
            var branch = Branch(param);
            if (branch == null || branch.Count == 0)
                return false;
            var goo = branch[Math.Min(itemIteration, branch.Count - 1)] as IGH_Goo;
            if (goo == null)
                return false;
            if (!Convert(goo, out T value))
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid cast: {goo.TypeName} » {typeof(T).Name}");
                return false;
            }
            destination = value;
            return true;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(IndexOf(Inputs, name), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            if (index < 0 || index >= Inputs.Count)
                throw new IndexOutOfRangeException("Input parameter index out of range");
            if (list == null)
                throw new ArgumentNullException(nameof(list));
            var branch = Branch(Inputs[index]);
            if (branch == null || branch.Count == 0)
                return false;
            foreach (var item in branch)
            {
                if (item is IGH_Goo goo)
                {
                    if (Convert(goo, out T value))
                        list.Add(value);
                    else
                        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid cast: {goo.TypeName} » {typeof(T).Name}");
                }
                else
                {
                    list.Add(default);
                }
            }
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(IndexOf(Inputs, name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            if (index < 0 || index >= Inputs.Count)
                throw new IndexOutOfRangeException("Input parameter index out of range");
            var data = Inputs[index].VolatileData;
            if (data is GH_Structure<T> same)
            {
                tree = same;
                return true;
            }
            tree = new GH_Structure<T>();
            for (int p = 0; p < data.PathCount; p++)
            {
                var branch = tree.EnsurePath(data.get_Path(p));
                foreach (var item in data.get_Branch(p))
                {
                    if (item is IGH_Goo goo && Convert(goo, out T value))
                        branch.Add(value);
                    else
                        branch.Add(default);
                }
            }
            return true;
        }

        public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo => GetDataTree(IndexOf(Inputs, name), out tree);

        /// <summary>The goo itself, its own cast, its inner value, or a new T cast from it.</summary>
        private static bool Convert<T>(IGH_Goo goo, out T value)
        {
            if (goo is T same)
            {
                value = same;
                return true;
            }
            if (goo.CastTo(out value))
                return true;
            if (goo.ScriptVariable() is T inner)
            {
                value = inner;
                return true;
            }
            if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
            {
                var target = (IGH_Goo)Activator.CreateInstance(typeof(T));
                if (target.CastFrom(goo) || target.CastFrom(goo.ScriptVariable()))
                {
                    value = (T)target;
                    return true;
                }
            }
            value = default;
            return false;
        }

        #endregion

        #region Writing

        private IGH_Param Output(int index)
        {
            if (index < 0 || index >= Outputs.Count)
                throw new IndexOutOfRangeException("Output parameter index out of range");
            return Outputs[index];
        }

        public bool SetData(int paramIndex, object data)
        {
            var param = Output(paramIndex);
            var branch = param.VolatileData.PathExists(outputPath) ? param.VolatileData.get_Branch(outputPath).Count : 0;
            return param.AddVolatileData(outputPath, branch, data);
        }

        public bool SetData(string paramName, object data) => SetData(IndexOf(Outputs, paramName), data);

        public bool SetDataList(int paramIndex, IEnumerable data) => Output(paramIndex).AddVolatileDataList(outputPath, data);

        public bool SetDataList(string paramName, IEnumerable data) => SetDataList(IndexOf(Outputs, paramName), data);

        public bool SetDataTree(int paramIndex, IGH_Structure tree) => Output(paramIndex).AddVolatileDataTree(tree);

        #endregion
    }
}
