// Stand-in for GH_IO.Types (McNeel's GH_IO.dll): the plain value types that Grasshopper archives
// store, independent of RhinoCommon.
using System;
using System.Globalization;

namespace GH_IO.Types
{
    /// <summary>Type code of an archive item; the names are the ones written to the XML text.</summary>
    public enum GH_Types
    {
        unset = 0,
        gh_bool = 1,
        gh_byte = 2,
        gh_int32 = 3,
        gh_int64 = 4,
        gh_single = 5,
        gh_double = 6,
        gh_decimal = 7,
        gh_date = 8,
        gh_guid = 9,
        gh_string = 10,
        gh_bytearray = 20,
        gh_doublearray = 21,
        gh_drawing_point = 30,
        gh_drawing_pointf = 31,
        gh_drawing_size = 32,
        gh_drawing_sizef = 33,
        gh_drawing_rectangle = 34,
        gh_drawing_rectanglef = 35,
        gh_drawing_color = 36,
        gh_point2d = 50,
        gh_point3d = 51,
        gh_point4d = 52,
        gh_interval1d = 60,
        gh_interval2d = 61,
        gh_line = 70,
        gh_boundingbox = 71,
        gh_plane = 72,
        gh_version = 80,
    }

    public partial struct GH_Point2D
    {
        public double x;
        public double y;
        public GH_Point2D(double x, double y) { this.x = x; this.y = y; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", x, y);
    }

    public partial struct GH_Point3D
    {
        public double x;
        public double y;
        public double z;
        public GH_Point3D(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
    }

    public partial struct GH_Point4D
    {
        public double x;
        public double y;
        public double z;
        public double w;
        public GH_Point4D(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public partial struct GH_Interval1D
    {
        public double a;
        public double b;
        public GH_Interval1D(double a, double b) { this.a = a; this.b = b; }
    }

    public partial struct GH_Interval2D
    {
        public GH_Interval1D u;
        public GH_Interval1D v;
        public GH_Interval2D(GH_Interval1D u, GH_Interval1D v) { this.u = u; this.v = v; }
    }

    public partial struct GH_Line
    {
        public GH_Point3D A;
        public GH_Point3D B;
        public GH_Line(GH_Point3D a, GH_Point3D b) { A = a; B = b; }
        public GH_Line(double Ax, double Ay, double Az, double Bx, double By, double Bz)
        {
            A = new GH_Point3D(Ax, Ay, Az);
            B = new GH_Point3D(Bx, By, Bz);
        }
    }

    public partial struct GH_BoundingBox
    {
        public GH_Point3D Min;
        public GH_Point3D Max;
        public GH_BoundingBox(GH_Point3D min, GH_Point3D max) { Min = min; Max = max; }
    }

    public partial struct GH_Plane
    {
        public GH_Point3D Origin;
        public GH_Point3D XAxis;
        public GH_Point3D YAxis;

        public GH_Plane(GH_Point3D origin, GH_Point3D xAxis, GH_Point3D yAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
        }

        public GH_Plane(double Ox, double Oy, double Oz, double Xx, double Xy, double Xz, double Yx, double Yy, double Yz)
        {
            Origin = new GH_Point3D(Ox, Oy, Oz);
            XAxis = new GH_Point3D(Xx, Xy, Xz);
            YAxis = new GH_Point3D(Yx, Yy, Yz);
        }
    }

    public partial struct GH_Version : IComparable<GH_Version>
    {
        public int major;
        public int minor;
        public int revision;

        public GH_Version(int major, int minor, int revision)
        {
            this.major = major;
            this.minor = minor;
            this.revision = revision;
        }

        public int CompareTo(GH_Version other)
        {
            int c = major.CompareTo(other.major);
            if (c != 0) return c;
            c = minor.CompareTo(other.minor);
            return c != 0 ? c : revision.CompareTo(other.revision);
        }

        public override string ToString() => $"{major}.{minor}.{revision}";
    }
}
