// Stand-in for Grasshopper.Kernel.Data.GH_Path (McNeel's Grasshopper.dll): the address of a
// branch in a data tree, written {0;1;2}.
using System;
using System.Globalization;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
    public partial class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private int[] indices;

        public GH_Path() : this(0) { }

        public GH_Path(params int[] args)
        {
            indices = args == null || args.Length == 0 ? new[] { 0 } : (int[])args.Clone();
        }

        public GH_Path(GH_Path other)
        {
            indices = (int[])other.indices.Clone();
        }

        public int[] Indices
        {
            get => (int[])indices.Clone();
            set => indices = value == null || value.Length == 0 ? new[] { 0 } : (int[])value.Clone();
        }

        public int Length => indices.Length;

        public int this[int index] => indices[index];

        public GH_Path AppendElement(int element) => new GH_Path(indices.Concat(new[] { element }).ToArray());

        public GH_Path Increment(int index) => Increment(index, 1);

        public GH_Path Increment(int index, int offset)
        {
            var copy = (int[])indices.Clone();
            copy[index] += offset;
            return new GH_Path(copy);
        }

        public int CompareTo(GH_Path other)
        {
            if (other is null)
                return 1;
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
            {
                int c = indices[i].CompareTo(other.indices[i]);
                if (c != 0)
                    return c;
            }
            return Length.CompareTo(other.Length);
        }

        public bool Equals(GH_Path other) => other is not null && indices.SequenceEqual(other.indices);

        public override bool Equals(object obj) => obj is GH_Path other && Equals(other);

        public override int GetHashCode() => indices.Aggregate(17, (h, i) => h * 31 + i);

        public static bool operator ==(GH_Path a, GH_Path b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);

        public override string ToString() => "{" + string.Join(";", indices.Select(i => i.ToString(CultureInfo.InvariantCulture))) + "}";

        public string ToString(bool includeBrackets) => includeBrackets ? ToString() : string.Join(";", indices);

        public static bool TryParse(string text, out GH_Path path)
        {
            path = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var trimmed = text.Trim().TrimStart('{').TrimEnd('}');
            var parts = trimmed.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }
            path = new GH_Path(values);
            return true;
        }
    }
}
