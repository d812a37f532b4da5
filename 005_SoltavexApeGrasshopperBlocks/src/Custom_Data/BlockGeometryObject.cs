/*
 * Packages a block's geometry list, per-object attributes, name and plane into one object, and
 * wraps it in a Grasshopper goo type so it can move between components and be saved with a
 * document. Validity needs a non-null object with a non-null geometry list, and the same two
 * checks supply the reason text when it is invalid. Saving turns the whole object into one byte
 * array under a single key, and loading rebuilds it from that key before the base class handles
 * its own fields.
 */
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
    [Serializable()]
    public class BlockGeometryObject
    {
        public List<GeometryBase> BlockGeometry { get; set; }
        public List<ObjectAttributes> BlockAttributes { get; set; }
        public string BlockName { get; set; }
        public Plane BlockPlane { get; set; }
    }

    public class BlockGeometryObjectGoo : GH_Goo<BlockGeometryObject>
    {
        public BlockGeometryObjectGoo(BlockGeometryObject blockGeometryObject)
        {
            this.blockGeometryObject = blockGeometryObject;
        }
        public BlockGeometryObjectGoo() { }        
        public BlockGeometryObject blockGeometryObject { get; set; }

        /// <summary>
        /// Gets a value indicating whether this data is valid for internal use.
        /// </summary>
        public override bool IsValid => blockGeometryObject != null && blockGeometryObject.BlockGeometry != null;

        public override string TypeName => "Block Geometry";

        public override string TypeDescription => "A Block Geometry Object";

        /// <summary>
        /// Gets the encapsulated object.
        /// </summary>
        public override BlockGeometryObject Value
        {
            get { return blockGeometryObject; }
            set { blockGeometryObject = value; }
        }

        /// <summary>
        /// Gets a textual description of why this object is not IsValid.
        /// </summary>
        public override string IsValidWhyNot => _whyNotValid();

        public override IGH_Goo Duplicate()
        {
            // Only the wrapper is new; it holds the same BlockGeometryObject instance, so edits
            // made through either wrapper show in both.
            return new BlockGeometryObjectGoo(this.blockGeometryObject);
        }

        public override string ToString()
        {
            // A null BlockName concatenates as an empty string, giving just " BlockObject".
            return blockGeometryObject.BlockName + " BlockObject";
        }

        public override bool Write(GH_IWriter writer)
        {
            // This key must match the one Read looks up.
            writer.SetByteArray("blockGeometryObject", Utilities.ConvertToBytes(blockGeometryObject));
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            byte[] b = reader.GetByteArray("blockGeometryObject");
            blockGeometryObject = Utilities.CreateFromBytes<BlockGeometryObject>(b);
            return base.Read(reader);
        }

        #region helpers
        
        private string _whyNotValid()
        {
            if (blockGeometryObject == null) return "Object is null";
            if (blockGeometryObject.BlockGeometry == null) return "Geometry is null";
            // Null means no problem was found; the checks run in the same order as IsValid.
            return null;
        }

        #endregion
    }
}
