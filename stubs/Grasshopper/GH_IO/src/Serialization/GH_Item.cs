// Stand-in for GH_IO.Serialization.GH_Item (McNeel's GH_IO.dll): one named (and optionally
// indexed) value in an archive chunk, with its text form for the XML archive.
using GH_IO.Types;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace GH_IO.Serialization
{
    public partial class GH_Item
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public string Name { get; }
        public int Index { get; }
        public bool HasIndex => Index >= 0;
        public GH_Types Type { get; }
        public object InternalData { get; }

        public GH_Item(string name, int index, GH_Types type, object data)
        {
            Name = name;
            Index = index;
            Type = type;
            InternalData = data;
        }

        public bool _bool => Convert.ToBoolean(InternalData, Inv);
        public int _int32 => Convert.ToInt32(InternalData, Inv);
        public double _double => Convert.ToDouble(InternalData, Inv);
        public string _string => InternalData as string;
        public Guid _guid => (Guid)InternalData;
        public DateTime _date => (DateTime)InternalData;
        public byte[] _bytearray => (byte[])InternalData;
        public double[] _doublearray => (double[])InternalData;
        public Color _drawing_color => (Color)InternalData;
        public GH_Point3D _point3d => (GH_Point3D)InternalData;
        public GH_Plane _plane => (GH_Plane)InternalData;
        public GH_Version _version => (GH_Version)InternalData;

        public override string ToString() => $"{Name}{(HasIndex ? "(" + Index + ")" : "")} = {Text()}";

        /// <summary>The value as the archive's XML text stores it.</summary>
        internal string Text()
        {
            switch (Type)
            {
                case GH_Types.gh_bool: return _bool ? "true" : "false";
                case GH_Types.gh_int32:
                case GH_Types.gh_int64:
                case GH_Types.gh_byte:
                case GH_Types.gh_decimal: return Convert.ToString(InternalData, Inv);
                case GH_Types.gh_single: return ((float)InternalData).ToString("R", Inv);
                case GH_Types.gh_double: return ((double)InternalData).ToString("R", Inv);
                case GH_Types.gh_date: return ((DateTime)InternalData).ToString("o", Inv);
                case GH_Types.gh_guid: return ((Guid)InternalData).ToString("D");
                case GH_Types.gh_string: return (string)InternalData ?? "";
                case GH_Types.gh_bytearray: return Convert.ToBase64String((byte[])InternalData ?? new byte[0]);
                case GH_Types.gh_doublearray: return Join(((double[])InternalData) ?? new double[0]);
                case GH_Types.gh_drawing_color: return ((Color)InternalData).ToArgb().ToString(Inv);
                case GH_Types.gh_drawing_pointf: { var p = (PointF)InternalData; return Join(p.X, p.Y); }
                case GH_Types.gh_point2d: { var p = (GH_Point2D)InternalData; return Join(p.x, p.y); }
                case GH_Types.gh_point3d: { var p = (GH_Point3D)InternalData; return Join(p.x, p.y, p.z); }
                case GH_Types.gh_point4d: { var p = (GH_Point4D)InternalData; return Join(p.x, p.y, p.z, p.w); }
                case GH_Types.gh_interval1d: { var i = (GH_Interval1D)InternalData; return Join(i.a, i.b); }
                case GH_Types.gh_line: { var l = (GH_Line)InternalData; return Join(l.A.x, l.A.y, l.A.z, l.B.x, l.B.y, l.B.z); }
                case GH_Types.gh_boundingbox: { var b = (GH_BoundingBox)InternalData; return Join(b.Min.x, b.Min.y, b.Min.z, b.Max.x, b.Max.y, b.Max.z); }
                case GH_Types.gh_plane:
                    {
                        var p = (GH_Plane)InternalData;
                        return Join(p.Origin.x, p.Origin.y, p.Origin.z, p.XAxis.x, p.XAxis.y, p.XAxis.z, p.YAxis.x, p.YAxis.y, p.YAxis.z);
                    }
                case GH_Types.gh_version: return InternalData.ToString();
                // In this stub, gh_drawing_point, gh_drawing_size, gh_drawing_sizef,
                // gh_drawing_rectangle, gh_drawing_rectanglef, gh_interval2d and unset all end
                // here and throw, while GH_IO's own archive writes the drawing and interval types.
                default: throw new NotSupportedException("Archive item type " + Type);
            }
        }

        /// <summary>Reads a value back from its XML text.</summary>
        internal static GH_Item FromText(string name, int index, GH_Types type, string text)
        {
            object data;
            switch (type)
            {
                case GH_Types.gh_bool: data = bool.Parse(text); break;
                case GH_Types.gh_byte: data = byte.Parse(text, Inv); break;
                case GH_Types.gh_int32: data = int.Parse(text, Inv); break;
                case GH_Types.gh_int64: data = long.Parse(text, Inv); break;
                case GH_Types.gh_single: data = float.Parse(text, Inv); break;
                case GH_Types.gh_double: data = double.Parse(text, Inv); break;
                case GH_Types.gh_decimal: data = decimal.Parse(text, Inv); break;
                case GH_Types.gh_date: data = DateTime.Parse(text, Inv, DateTimeStyles.RoundtripKind); break;
                case GH_Types.gh_guid: data = new Guid(text); break;
                case GH_Types.gh_string: data = text; break;
                case GH_Types.gh_bytearray: data = Convert.FromBase64String(text); break;
                case GH_Types.gh_doublearray: data = Split(text); break;
                case GH_Types.gh_drawing_color: data = Color.FromArgb(int.Parse(text, Inv)); break;
                case GH_Types.gh_drawing_pointf: { var d = Split(text); data = new PointF((float)d[0], (float)d[1]); break; }
                case GH_Types.gh_point2d: { var d = Split(text); data = new GH_Point2D(d[0], d[1]); break; }
                case GH_Types.gh_point3d: { var d = Split(text); data = new GH_Point3D(d[0], d[1], d[2]); break; }
                case GH_Types.gh_point4d: { var d = Split(text); data = new GH_Point4D(d[0], d[1], d[2], d[3]); break; }
                case GH_Types.gh_interval1d: { var d = Split(text); data = new GH_Interval1D(d[0], d[1]); break; }
                case GH_Types.gh_line: { var d = Split(text); data = new GH_Line(d[0], d[1], d[2], d[3], d[4], d[5]); break; }
                case GH_Types.gh_boundingbox: { var d = Split(text); data = new GH_BoundingBox(new GH_Point3D(d[0], d[1], d[2]), new GH_Point3D(d[3], d[4], d[5])); break; }
                case GH_Types.gh_plane: { var d = Split(text); data = new GH_Plane(d[0], d[1], d[2], d[3], d[4], d[5], d[6], d[7], d[8]); break; }
                case GH_Types.gh_version:
                    {
                        var v = text.Split('.').Select(s => int.Parse(s, Inv)).ToArray();
                        data = new GH_Version(v[0], v[1], v[2]);
                        break;
                    }
                // The same types that throw in Text also throw here, so an archive holding them
                // cannot be read back through this stub.
                default: throw new NotSupportedException("Archive item type " + type);
            }
            return new GH_Item(name, index, type, data);
        }

        private static string Join(params double[] values) => string.Join(";", values.Select(v => v.ToString("R", Inv)));

        private static double[] Split(string text) => string.IsNullOrEmpty(text)
            ? new double[0]
            : text.Split(';').Select(s => double.Parse(s, Inv)).ToArray();
    }
}
