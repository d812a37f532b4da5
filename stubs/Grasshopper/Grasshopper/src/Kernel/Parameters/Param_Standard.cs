// Stand-in for Grasshopper's standard parameters (McNeel's Grasshopper.dll, namespace
// Grasshopper.Kernel.Parameters): one persistent parameter per standard goo type. Their type ids
// are the stand-in's own. Prompting for values needs a canvas, so the prompts cancel.
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base(new GH_InstanceDescription("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("220d6120-4f46-5bd5-b5ae-6e2140793717");

        protected override GH_GetterResult Prompt_Singular(ref GH_String value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_String> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base(new GH_InstanceDescription("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("4b64732d-36b2-562b-abff-c81ac21e763c");

        protected override GH_GetterResult Prompt_Singular(ref GH_Number value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Number> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base(new GH_InstanceDescription("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("197fa3e0-625a-5b0c-a4fa-305933a1ef4c");

        protected override GH_GetterResult Prompt_Singular(ref GH_Integer value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Integer> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base(new GH_InstanceDescription("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("4a09ebe2-bfd8-5e9c-8be2-bc79263d8281");

        protected override GH_GetterResult Prompt_Singular(ref GH_Boolean value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Boolean> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public Param_Colour() : base(new GH_InstanceDescription("Colour", "Col", "Contains a collection of RGB colours", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("fcf7f9e1-09ae-58c7-94d8-cca3d6b25192");

        protected override GH_GetterResult Prompt_Singular(ref GH_Colour value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Colour> values) => GH_GetterResult.cancel;
    }

    public partial class Param_FilePath : GH_PersistentParam<GH_String>
    {
        public Param_FilePath() : base(new GH_InstanceDescription("File Path", "File", "Contains a collection of file paths", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("6961ceaa-0d39-5889-b2fb-d3f75d11b5a0");

        protected override GH_GetterResult Prompt_Singular(ref GH_String value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_String> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Transform : GH_PersistentParam<GH_Transform>
    {
        public Param_Transform() : base(new GH_InstanceDescription("Transform", "X", "Contains a collection of transformations", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("1f4cddf1-afbf-5380-be9e-6c17549e13b4");

        protected override GH_GetterResult Prompt_Singular(ref GH_Transform value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Transform> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Point : GH_PersistentGeometryParam<GH_Point>
    {
        public Param_Point() : base(new GH_InstanceDescription("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("e8314a3e-1898-5d7e-94a1-b0625ea20a84");

        /// <summary>
        /// Grasshopper's own point parameter asks the user to pick the point in a Rhino viewport,
        /// but here no point is ever picked.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref GH_Point value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Point> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Vector : GH_PersistentGeometryParam<GH_Vector>
    {
        public Param_Vector() : base(new GH_InstanceDescription("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("b802ced7-6fd9-5f06-a359-56ae3263e282");

        protected override GH_GetterResult Prompt_Singular(ref GH_Vector value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Vector> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Plane : GH_PersistentGeometryParam<GH_Plane>
    {
        public Param_Plane() : base(new GH_InstanceDescription("Plane", "Pln", "Contains a collection of three-dimensional axis-systems", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("4333543b-50c7-5921-8171-6de2c6d08d92");

        protected override GH_GetterResult Prompt_Singular(ref GH_Plane value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Plane> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Line : GH_PersistentGeometryParam<GH_Line>
    {
        public Param_Line() : base(new GH_InstanceDescription("Line", "Ln", "Contains a collection of line segments", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("bdc5e16c-c286-5db7-b283-d536978fc433");

        protected override GH_GetterResult Prompt_Singular(ref GH_Line value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Line> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Circle : GH_PersistentGeometryParam<GH_Circle>
    {
        public Param_Circle() : base(new GH_InstanceDescription("Circle", "Circle", "Contains a collection of circles", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("ebfe5efe-48fe-5c32-82c4-be8073640181");

        protected override GH_GetterResult Prompt_Singular(ref GH_Circle value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Circle> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Arc : GH_PersistentGeometryParam<GH_Arc>
    {
        public Param_Arc() : base(new GH_InstanceDescription("Arc", "Arc", "Contains a collection of arcs", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("aaa408b0-62ec-5dab-b308-01206a3c4f18");

        protected override GH_GetterResult Prompt_Singular(ref GH_Arc value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Arc> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Box : GH_PersistentGeometryParam<GH_Box>
    {
        public Param_Box() : base(new GH_InstanceDescription("Box", "Box", "Contains a collection of boxes", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("1b706794-415d-5a1c-b593-df579e7fa4dd");

        protected override GH_GetterResult Prompt_Singular(ref GH_Box value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Box> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Rectangle : GH_PersistentGeometryParam<GH_Rectangle>
    {
        public Param_Rectangle() : base(new GH_InstanceDescription("Rectangle", "Rec", "Contains a collection of rectangles", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("81eb4f1d-fd4b-580a-9d38-f29df94043b3");

        protected override GH_GetterResult Prompt_Singular(ref GH_Rectangle value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Rectangle> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Curve : GH_PersistentGeometryParam<GH_Curve>
    {
        public Param_Curve() : base(new GH_InstanceDescription("Curve", "Crv", "Contains a collection of generic curves", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("030d85c3-685a-56ad-b05b-4b8c881f5151");

        protected override GH_GetterResult Prompt_Singular(ref GH_Curve value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Curve> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Brep : GH_PersistentGeometryParam<GH_Brep>
    {
        public Param_Brep() : base(new GH_InstanceDescription("Brep", "Brep", "Contains a collection of Breps (Boundary REPresentations)", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("ebb95065-40a9-5a9d-b791-7b060fddab80");

        protected override GH_GetterResult Prompt_Singular(ref GH_Brep value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Brep> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Surface : GH_PersistentGeometryParam<GH_Surface>
    {
        public Param_Surface() : base(new GH_InstanceDescription("Surface", "Srf", "Contains a collection of generic surfaces", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("22f02d5f-2ee7-51f4-82d8-857344a065fe");

        protected override GH_GetterResult Prompt_Singular(ref GH_Surface value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Surface> values) => GH_GetterResult.cancel;
    }

    public partial class Param_Mesh : GH_PersistentGeometryParam<GH_Mesh>
    {
        public Param_Mesh() : base(new GH_InstanceDescription("Mesh", "Mesh", "Contains a collection of polygon meshes", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("4bada799-b9e7-5f90-a45f-30d96cfa4bfb");

        protected override GH_GetterResult Prompt_Singular(ref GH_Mesh value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<GH_Mesh> values) => GH_GetterResult.cancel;
    }

    /// <summary>Takes any data: goo as is, other objects wrapped.</summary>
    public partial class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base(new GH_InstanceDescription("Generic Data", "Generic", "Contains a collection of generic data", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("ddcaadbb-afb6-52e5-82f0-bcfa2b63af35");

        protected override IGH_Goo InstantiateT() => new GH_ObjectWrapper();

        protected override IGH_Goo PreferredCast(object data) => data is IGH_Goo ? null : new GH_ObjectWrapper(data);

        protected override GH_GetterResult Prompt_Singular(ref IGH_Goo value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<IGH_Goo> values) => GH_GetterResult.cancel;
    }

    /// <summary>Takes any geometry, converted to its standard goo.</summary>
    public partial class Param_Geometry : GH_PersistentGeometryParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base(new GH_InstanceDescription("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry")) { }

        public override Guid ComponentGuid => new Guid("490e08c9-9a5f-53bc-8349-e4889a2a57ad");

        protected override IGH_GeometricGoo InstantiateT() => null;

        protected override IGH_GeometricGoo PreferredCast(object data) => GH_Convert.ToGeometricGoo(data);

        protected override GH_GetterResult Prompt_Singular(ref IGH_GeometricGoo value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<IGH_GeometricGoo> values) => GH_GetterResult.cancel;
    }
}
