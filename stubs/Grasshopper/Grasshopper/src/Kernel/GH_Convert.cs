// Stand-in for Grasshopper.Kernel.GH_Convert (McNeel's Grasshopper.dll): conversions between plain
// values, goo and Rhino geometry.
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Globalization;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The inner value of goo, or the object itself.</summary>
        private static object Unwrap(object data) => data is IGH_Goo goo ? goo.ScriptVariable() : data;

        internal static bool Finish<Q>(object result, out Q target)
        {
            if (result is Q q)
            {
                target = q;
                return true;
            }
            target = default;
            return false;
        }

        /// <summary>A value of T from a T or from goo holding one.</summary>
        internal static bool TryValue<T>(object source, out T value) where T : struct
        {
            var data = Unwrap(source);
            if (data is T t)
            {
                value = t;
                return true;
            }
            if (typeof(T) == typeof(Point3d) && data is Rhino.Geometry.Point point)
            {
                value = (T)(object)point.Location;
                return true;
            }
            if (typeof(T) == typeof(Circle) && data is Curve curve && curve.TryGetCircle(out var circle))
            {
                value = (T)(object)circle;
                return true;
            }
            if (typeof(T) == typeof(Vector3d) && data is Point3d p)
            {
                value = (T)(object)new Vector3d(p);
                return true;
            }
            if (typeof(T) == typeof(Point3d) && data is string text && TryParsePoint(text, out var parsed))
            {
                value = (T)(object)parsed;
                return true;
            }
            value = default;
            return false;
        }

        private static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Unset;
            var parts = text.Trim().TrimStart('{').TrimEnd('}').Split(',');
            if (parts.Length < 2 || parts.Length > 3)
                return false;
            var values = new double[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, Inv, out values[i]))
                    return false;
            }
            point = new Point3d(values[0], values[1], values[2]);
            return true;
        }

        /// <summary>
        /// None of the conversion methods here reads conversion_level, and each one tries every
        /// conversion it has, whereas Grasshopper uses that level to allow only primary
        /// conversions, only secondary ones, or both.
        /// </summary>
        public static bool ToString(object data, out string destination, GH_Conversion conversion_level)
        {
            var value = Unwrap(data);
            destination = null;
            switch (value)
            {
                case null: return false;
                case string s: destination = s; return true;
                case IFormattable f: destination = f.ToString(null, Inv); return true;
                default: destination = data is IGH_Goo goo ? goo.ToString() : value.ToString(); return true;
            }
        }

        public static bool ToGHString(object data, GH_Conversion conversion_level, ref GH_String target)
        {
            if (!ToString(data, out string text, conversion_level))
                return false;
            target = new GH_String(text);
            return true;
        }

        public static bool ToDouble(object data, out double destination, GH_Conversion conversion_level)
        {
            var value = Unwrap(data);
            destination = 0;
            switch (value)
            {
                case double d: destination = d; return true;
                case int i: destination = i; return true;
                case float f: destination = f; return true;
                case long l: destination = l; return true;
                case decimal m: destination = (double)m; return true;
                case bool b: destination = b ? 1 : 0; return true;
                case string s: return double.TryParse(s.Trim(), NumberStyles.Float, Inv, out destination);
                default: return false;
            }
        }

        public static bool ToInt32(object data, out int destination, GH_Conversion conversion_level)
        {
            destination = 0;
            var value = Unwrap(data);
            if (value is int i)
            {
                destination = i;
                return true;
            }
            if (value is string s && int.TryParse(s.Trim(), NumberStyles.Integer, Inv, out destination))
                return true;
            if (!ToDouble(value, out double d, conversion_level) || double.IsNaN(d) || d > int.MaxValue || d < int.MinValue)
                return false;
            destination = (int)Math.Round(d);
            return true;
        }

        public static bool ToBoolean(object data, out bool destination, GH_Conversion conversion_level)
        {
            var value = Unwrap(data);
            destination = false;
            if (value is bool b)
            {
                destination = b;
                return true;
            }
            if (value is string s)
            {
                switch (s.Trim().ToLowerInvariant())
                {
                    case "true": case "yes": case "y": case "1": destination = true; return true;
                    case "false": case "no": case "n": case "0": destination = false; return true;
                    default: return false;
                }
            }
            if (ToDouble(value, out double d, conversion_level))
            {
                destination = d != 0;
                return true;
            }
            return false;
        }

        public static bool ToDate(object data, out DateTime destination, GH_Conversion conversion_level)
        {
            var value = Unwrap(data);
            destination = DateTime.MinValue;
            if (value is DateTime date)
            {
                destination = date;
                return true;
            }
            return value is string s && DateTime.TryParse(s, Inv, DateTimeStyles.None, out destination);
        }

        public static bool ToColor(object data, out Color destination, GH_Conversion conversion_level)
        {
            var value = Unwrap(data);
            destination = Color.Empty;
            switch (value)
            {
                case Color c: destination = c; return true;
                case int argb: destination = Color.FromArgb(argb); return true;
                case string s:
                    {
                        var parts = s.Split(',');
                        if (parts.Length == 3 || parts.Length == 4)
                        {
                            var v = new int[parts.Length];
                            for (int i = 0; i < parts.Length; i++)
                            {
                                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, Inv, out v[i]) || v[i] < 0 || v[i] > 255)
                                    return false;
                            }
                            destination = parts.Length == 3 ? Color.FromArgb(v[0], v[1], v[2]) : Color.FromArgb(v[0], v[1], v[2], v[3]);
                            return true;
                        }
                        var named = Color.FromName(s.Trim());
                        if (!named.IsKnownColor)
                            return false;
                        destination = named;
                        return true;
                    }
                default: return false;
            }
        }

        public static Rectangle ToRectangle(RectangleF rectangle) =>
            new Rectangle((int)Math.Round(rectangle.X), (int)Math.Round(rectangle.Y), (int)Math.Round(rectangle.Width), (int)Math.Round(rectangle.Height));

        /// <summary>Goo for geometry (Rhino geometry, geometry values, or geometric goo as is).</summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_GeometricGoo goo: return goo;
                case Point3d p: return new GH_Point(p);
                case Rhino.Geometry.Point point: return new GH_Point(point.Location);
                case Vector3d v: return new GH_Vector(v);
                case Plane plane: return new GH_Plane(plane);
                case Line line: return new GH_Line(line);
                case Circle circle: return new GH_Circle(circle);
                case Arc arc: return new GH_Arc(arc);
                case Box box: return new GH_Box(box);
                case Rectangle3d rectangle: return new GH_Rectangle(rectangle);
                case Curve curve: return new GH_Curve(curve);
                case Brep brep: return new GH_Brep(brep);
                case Extrusion extrusion: return new GH_Brep(extrusion.ToBrep());
                case Surface surface: return new GH_Surface(surface);
                case Mesh mesh: return new GH_Mesh(mesh);
                case IGH_Goo other: return ToGeometricGoo(other.ScriptVariable() is var inner && !ReferenceEquals(inner, other) ? inner : null);
                default: return null;
            }
        }

        /// <summary>Rhino geometry for geometry values and goo.</summary>
        public static GeometryBase ToGeometryBase(object data)
        {
            var value = Unwrap(data);
            switch (value)
            {
                case GeometryBase geometry: return geometry;
                case Point3d p: return new Rhino.Geometry.Point(p);
                case Line line: return new LineCurve(line);
                case Circle circle: return new ArcCurve(circle);
                case Arc arc: return new ArcCurve(arc);
                case Box box: return box.ToBrep();
                case Rectangle3d rectangle: return rectangle.ToNurbsCurve();
                default: return null;
            }
        }
    }
}
