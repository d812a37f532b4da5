using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using System;
using ApeCommon;
using ApeCommon.Grasshopper;
using Serilog;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    /// <summary>
    /// Serialized version of ApeGeometryObject
    /// </summary>
    public class ApeGeometryObjectGoo : GH_Goo<ApeGeometryObject>
    {
        /// <summary>
        /// Contains actual geometry
        /// </summary>
        ApeGeometryObject apeGeometryObject { get; set; }

        /// <summary>
        /// A Valid object
        /// </summary>
        public override bool IsValid
        {
            // Valid when there is an object and either its Geometry is set or it carries an
            // element object; the non-short-circuit | means IsElementNull runs even when Geometry
            // is set, so its null handling still matters.
            get =>
                (apeGeometryObject != null) &&
                (
                    (apeGeometryObject.Geometry != null) |
                    (!IsElementNull())
                );
        }

        /// <summary>
        /// Name of GH_Goo
        /// </summary>
        public override string TypeName
        {
            get {
                return "Ape Geometry";
            }
        }

        /// <summary>
        /// Description of GH_Goo
        /// </summary>
        public override string TypeDescription
        {
            get {
                return "An Adaptive Parts Environment Geometry Object";
            }
        }

        /// <summary>
        /// Reference of Geometry
        /// </summary>
        public override ApeGeometryObject Value
        {
            get
            {
                return this.apeGeometryObject;
            }
            set
            {
                this.apeGeometryObject = value;
            }
        }

        public override string IsValidWhyNot
        {
            get { return _whyNotValid(); }
        }

        /// <summary>
        /// Constructor storing an A.p.e. geometry object
        /// </summary>
        /// <param name="apeGeometryObject">A.p.e. geometry object</param>
        public ApeGeometryObjectGoo(ApeGeometryObject apeGeometryObject)
        {
            this.apeGeometryObject = apeGeometryObject;
        }

        /// <summary>
        /// Constructor storing Rhino Geometry as an ApeGeometryObject
        /// </summary>
        /// <param name="geometry">Rhino geometry</param>
        public ApeGeometryObjectGoo(Rhino.Geometry.GeometryBase geometry)
        {
            // Wraps bare Rhino geometry with fresh default attributes so Attributes is never null
            // for goo built this way.
            apeGeometryObject = new ApeGeometryObject
            {
                Geometry = geometry,
                Attributes = new Rhino.DocObjects.ObjectAttributes()
            };
        }

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public ApeGeometryObjectGoo()
        {
        }

        public bool IsElementNull()
        {
            // Only subclasses of ApeGeometryObject can hold an element; a plain ApeGeometryObject
            // counts as having none. Dereferences apeGeometryObject, so callers must have checked
            // it for null first.
            if (!apeGeometryObject.GetType().IsSubclassOf(typeof(ApeGeometryObject)))
            {
                return true;
            }
            // The "as" cast yields null for any subclass other than ApeGeometryElementObject, and
            // the next line then dereferences it.
            var apeGeometryElementObject = apeGeometryObject as ApeGeometryElementObject;
            if (apeGeometryElementObject.ElementObject == null)
            {
                return true;
            }
            return false;
        }

        private string _whyNotValid()
        {
            if (apeGeometryObject == null)
            {
                return "Object is null";
            }

            // Mirrors IsValid: only reports a problem when both Geometry and the element object
            // are missing.
            if (apeGeometryObject.Geometry == null && IsElementNull())
            {
                return "Geometry is null";
            }
            return null;
        }

        /// <summary>
        /// Creates a new instance of ApeGeometryObject
        /// </summary>
        /// <returns>ApeGeometryObjectGoo</returns>
        public override IGH_Goo Duplicate()
        {
            // Shares the same ApeGeometryObject reference with the new goo rather than copying it,
            // so changes through one goo show in the other.
            return new ApeGeometryObjectGoo(apeGeometryObject);
        }

        /// <summary>
        /// Gets the string representation
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Element-backed objects are labelled "GHElement" whatever their Geometry; otherwise a
            // null Geometry yields just " Object".
            if (IsElementNull() == false)
            {
                return "GHElement";
            }
            return apeGeometryObject.Geometry?.GetType().ToString() + " Object";
        }

        /// <summary>
        /// Write method for serialization
        /// </summary>
        /// <param name="writer">GH_IWriter</param>
        /// <returns></returns>
        public override bool Write(GH_IWriter writer)
        {
            // The whole object goes into one byte array under the "apeGeometryObject" key; Read
            // must use the same key and type for a saved file to load.
            writer.SetByteArray("apeGeometryObject", Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.ConvertToBytes<ApeGeometryObject>(apeGeometryObject));
            return base.Write(writer);
        }

        /// <summary>
        /// Read method for deserialization
        /// </summary>
        /// <param name="reader">GH_IReader</param>
        /// <returns></returns>
        public override bool Read(GH_IReader reader)
        {
            byte[] bytes = reader.GetByteArray("apeGeometryObject");
            // Replaces the held object with whatever the bytes deserialize to, before the base
            // class reads its own fields.
            apeGeometryObject = Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.CreateFromBytes<ApeGeometryObject>(bytes);
            return base.Read(reader);
        }
    }

    /// <summary>
    /// A.p.e. Grasshopper element with its transform
    /// </summary>
    [Serializable]
    public class ApeGHElementObject
    {
        /// <summary>
        /// A.p.e. Grasshopper element
        /// </summary>
        public GHElement Element { get; set; }

        /// <summary>
        /// Transform of the element
        /// </summary>
        public Rhino.Geometry.Transform Transform { get; set; } = Rhino.Geometry.Transform.Identity;

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public ApeGHElementObject()
        {
        }
    }

    /// <summary>
    /// A.p.e. component input data
    /// </summary>
    [Serializable]
    [Obsolete("Currently not used", true)]
    public class ApeInputData
    {
        /// <summary>
        /// True when input parameter is defined outside of definition
        /// </summary>
        public bool IsGlobal { get; set; }

        /// <summary>
        /// True when A.p.e. component needs multiple inputs.
        /// Definition level parameter always is going to have ListAccess property set to "Item"
        /// No matter the actual setting
        /// </summary>
        public bool ListAccess { get; set; }
    }

    /// <summary>
    /// A.p.e. component input data goo type
    /// </summary>
    [Obsolete("Currently not used", true)]
    public class ApeInputDataGoo : GH_Goo<ApeInputData>
    {
        /// <summary>
        /// Serialized A.p.e. component input data
        /// </summary>
        ApeInputData apeInputData { get; set; }

        /// <summary>
        /// A valid object
        /// </summary>
        public override bool IsValid
        {
            // Validity only requires a non-null payload; the flags themselves are not checked.
            get => apeInputData != null;
        }

        /// <summary>
        /// Name of GH_Goo
        /// </summary>
        public override string TypeName
        {
            get
            {
                return "ApeInputData";
            }
        }

        /// <summary>
        /// Description of GH_Goo
        /// </summary>
        public override string TypeDescription
        {
            get {
                return "ApeInputData";
            }
        }

        /// <summary>
        /// Constructor storing A.p.e. component input data
        /// </summary>
        /// <param name="apeInputData">A.p.e. component input data</param>
        public ApeInputDataGoo(ApeInputData apeInputData)
        {
            this.apeInputData = apeInputData;
        }

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public ApeInputDataGoo()
        {
        }

        /// <summary>
        /// Creates a new instance of ApeInputData
        /// </summary>
        /// <returns>ApeInputDataGoo</returns>
        public override IGH_Goo Duplicate()
        {
            // Shares the same ApeInputData reference rather than copying it.
            return new ApeInputDataGoo(apeInputData);
        }

        /// <summary>
        /// Gets the string representation
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "ApeInputData";
        }

        /// <summary>
        /// Write method for serialization
        /// </summary>
        /// <param name="writer">GH_IWriter</param>
        /// <returns></returns>
        public override bool Write(GH_IWriter writer)
        {
            // Key "apeInputData" must match the key used in Read.
            writer.SetByteArray("apeInputData", Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.ConvertToBytes<ApeInputData>(apeInputData));
            return base.Write(writer);
        }

        /// <summary>
        /// Read method for deserialization
        /// </summary>
        /// <param name="reader">GH_IReader</param>
        /// <returns></returns>
        public override bool Read(GH_IReader reader)
        {
            byte[] bytes = reader.GetByteArray("apeInputData");
            apeInputData = Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.CreateFromBytes<ApeInputData>(bytes);
            return base.Read(reader);
        }
    }
}
