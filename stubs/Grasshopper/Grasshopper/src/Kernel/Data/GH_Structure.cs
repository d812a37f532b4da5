// Stand-in for Grasshopper's data trees (McNeel's Grasshopper.dll): IGH_Structure and
// GH_Structure<T>, branches of goo kept under sorted GH_Paths.
using Grasshopper.Kernel.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
    public partial interface IGH_StructureEnumerator : IEnumerable<IGH_Goo>
    {
        int Count { get; }
    }

    public partial interface IGH_Structure
    {
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList<GH_Path> Paths { get; }
        GH_Path get_Path(int index);
        IList get_Branch(int index);
        IList get_Branch(GH_Path path);
        bool PathExists(GH_Path path);
        IGH_StructureEnumerator AllData(bool skipNulls);
        void Clear();
        void Flatten(GH_Path path);
        void Simplify(GH_SimplificationMode mode);
        void Graft(bool includeNulls);
        IGH_Structure ShallowDuplicate();
        string TopologyDescription { get; }
    }

    public partial interface IGH_DataTree : IGH_Structure
    {
    }

    public enum GH_SimplificationMode
    {
        None = 0,
        CollapseLeadingOverlaps = 1,
        CollapseAllOverlaps = 2,
    }

    public partial class GH_Structure<T> : IGH_DataTree, IEnumerable<T> where T : IGH_Goo
    {
        // Kept sorted by path, as Grasshopper lists branches.
        private readonly SortedList<GH_Path, List<T>> branches = new SortedList<GH_Path, List<T>>();

        public GH_Structure() { }

        /// <summary>Copies the tree; with shallowCopy false every item is duplicated.</summary>
        public GH_Structure(GH_Structure<T> other, bool shallowCopy)
        {
            if (other == null)
                return;
            foreach (var pair in other.branches)
            {
                branches.Add(new GH_Path(pair.Key), shallowCopy
                    ? new List<T>(pair.Value)
                    : pair.Value.Select(x => x == null ? x : (T)x.Duplicate()).ToList());
            }
        }

        public int PathCount => branches.Count;
        public int DataCount => branches.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public IList<GH_Path> Paths => branches.Keys.ToList();
        public IList<List<T>> Branches => branches.Values.ToList();

        public List<T> this[GH_Path path] => EnsurePath(path);

        public GH_Path get_Path(int index) => branches.Keys[index];

        public List<T> get_Branch(int index) => branches.Values[index];

        public List<T> get_Branch(GH_Path path) => branches.TryGetValue(path, out var branch) ? branch : null;

        IList IGH_Structure.get_Branch(int index) => get_Branch(index);

        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

        public bool PathExists(GH_Path path) => branches.ContainsKey(path);

        public List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var branch))
            {
                branch = new List<T>();
                branches.Add(new GH_Path(path), branch);
            }
            return branch;
        }

        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));

        public void Append(T data) => Append(data, new GH_Path(0));

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);

        public void AppendRange(IEnumerable<T> data) => AppendRange(data, new GH_Path(0));

        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public void Insert(T data, GH_Path path, int index)
        {
            var branch = EnsurePath(path);
            while (branch.Count < index)
                branch.Add(default);
            if (index < branch.Count)
                branch[index] = data;
            else
                branch.Add(data);
        }

        public void Clear() => branches.Clear();

        public void MergeStructure(GH_Structure<T> other)
        {
            if (other == null)
                return;
            foreach (var pair in other.branches)
                EnsurePath(pair.Key).AddRange(pair.Value);
        }

        public IEnumerable<T> AllTyped(bool skipNulls) => branches.Values.SelectMany(b => b).Where(x => !skipNulls || x != null);

        public IGH_StructureEnumerator AllData(bool skipNulls) => new StructureEnumerator(AllTyped(skipNulls).Cast<IGH_Goo>().ToList());

        public List<T> FlattenData() => AllTyped(false).ToList();

        public void Flatten() => Flatten(new GH_Path(0));

        public void Flatten(GH_Path path)
        {
            var all = FlattenData();
            branches.Clear();
            branches.Add(path ?? new GH_Path(0), all);
        }

        public void Graft(bool includeNulls)
        {
            var old = branches.ToList();
            branches.Clear();
            foreach (var pair in old)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value[i] == null && !includeNulls)
                        continue;
                    branches.Add(pair.Key.AppendElement(i), new List<T> { pair.Value[i] });
                }
            }
        }

        /// <summary>Drops the leading path elements that all branches share.</summary>
        public void Simplify(GH_SimplificationMode mode)
        {
            if (mode == GH_SimplificationMode.None || branches.Count == 0)
                return;
            var paths = branches.Keys.ToList();
            int shortest = paths.Min(p => p.Length);
            int common = 0;
            // Both simplification modes take this path, so CollapseAllOverlaps drops only the
            // shared leading elements here, while Grasshopper's mode also removes shared elements
            // further into the paths.
            while (common < shortest - 1 && paths.All(p => p[common] == paths[0][common]))
                common++;
            if (common == 0)
                return;
            var old = branches.ToList();
            branches.Clear();
            foreach (var pair in old)
                EnsurePath(new GH_Path(pair.Key.Indices.Skip(common).ToArray())).AddRange(pair.Value);
        }

        public GH_Structure<T> Duplicate() => new GH_Structure<T>(this, false);

        public GH_Structure<T> ShallowDuplicate() => new GH_Structure<T>(this, true);

        IGH_Structure IGH_Structure.ShallowDuplicate() => ShallowDuplicate();

        public string TopologyDescription => string.Join(Environment.NewLine, branches.Select(p => $"{p.Key} (N = {p.Value.Count})"));

        /// <summary>Every item, branch by branch (nulls included).</summary>
        public IEnumerator<T> GetEnumerator() => AllTyped(false).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => $"Tree (Branches = {PathCount}, Items = {DataCount})";

        private sealed partial class StructureEnumerator : IGH_StructureEnumerator
        {
            private readonly List<IGH_Goo> items;
            public StructureEnumerator(List<IGH_Goo> items) { this.items = items; }
            public int Count => items.Count;
            public IEnumerator<IGH_Goo> GetEnumerator() => items.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        }
    }
}
