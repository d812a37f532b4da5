/*
 * Hidden test command that asks for two planes and a curve, then adds to the document a closed
 * extrusion of the curve with no inner profiles and a length of 10, built between the
 * cross-section plane and the second plane. MyClass is a small ISerializable type that stores a
 * single Diameter string under the "Diameter" key.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Soltavex.Ape.RhinoUtils;

namespace Soltavex.Ape.Commands.Testing
{
    [CommandStyle(Style.Hidden)]
    public class apeTestExtrusion: Command
    {
        public apeTestExtrusion()
        {
            Instance = this;
        }
        public static apeTestExtrusion Instance
        {
            get; private set;
        }

        public override string EnglishName => "apeTestExtrusion";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Plane? xSection = Soltavex.Ape.RhinoUtils.Utilities.Planes.GetPlane();
            Plane? line = Soltavex.Ape.RhinoUtils.Utilities.Planes.GetPlane();

            Curve curve = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObject(doc, "Select curve", ObjectType.Curve, true, false)?.Object()?.Geometry as Curve;

            // Any cancelled pick skips the extrusion, but the command still reports Success.
            if (curve != null && xSection.HasValue && line.HasValue)
            {
                Extrusion ex = Soltavex.Ape.RhinoUtils.Utilities.Extrusions.CreateExtrusion(curve, new Curve[] { }, 10, xSection.Value, line.Value);

                doc.Objects.AddExtrusion(ex);
            }
            return Result.Success;
        }
    }
    public class MyClass : ISerializable
    {
        public string Diameter
        {
            get; set;
        }

        public MyClass() { }

        /// <summary>
        /// The constructor scans the serialized entries instead of reading the key directly, so a
        /// missing "Diameter" entry leaves the property null instead of throwing.
        /// </summary>
        public MyClass(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry serEntry = enumerator.Current;
                if (serEntry.Name == "Diameter")
                {
                    Diameter = info.GetString(serEntry.Name);
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the same key that the deserializing constructor looks for.
            info.AddValue("Diameter", Diameter);
        }
    }

}
