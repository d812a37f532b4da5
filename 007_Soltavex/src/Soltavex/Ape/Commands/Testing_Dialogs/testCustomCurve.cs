/*
 * A hidden Rhino command that builds an arc through three fixed points, wraps its NURBS form in an
 * ApeCustomCurve and adds that custom object to the active document. The command then returns
 * Success. The static Instance is set by the constructor and is used as the command of the
 * HistoryRecord.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Soltavex.Ape.RhinoUtils;
using Soltavex.Ape;

namespace Soltavex.Ape.Commands.Testing_Dialogs
{
    [Rhino.Commands.CommandStyle(Style.Hidden)]
    public class testCustomCurve : Command
    {
        /// <summary>
        /// Holds the most recently constructed command and stays null until the constructor runs.
        /// </summary>
        private static testCustomCurve _instance;
        public testCustomCurve()
        {
            _instance = this;
        }

        public static testCustomCurve Instance
        {
            get { return _instance; }
        }

        public override string EnglishName => "testCustomCurve";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Polyline p = new Polyline();
            p.Add(new Point3d(0, 0, 200));
            p.Add(new Point3d(200, 0, 100));
            p.Add(new Point3d(0, 300, 200));
           
            // The arc starts at the first point, passes through the second and ends at the third.
            Arc a = new Arc(new Point3d(0, 0, 200), new Point3d(200, 0, 100), new Point3d(0, 300, 200));
            ApeCustomCurve ac = new ApeCustomCurve(a.ToNurbsCurve());
            HistoryRecord hist = new HistoryRecord(Instance, 0);
            hist.SetCurve(0, a.ToNurbsCurve());
            RhinoDoc.ActiveDoc.Objects.AddRhinoObject(ac , ac.Geometry as Curve);

            return Result.Success;
        }
    }
}
