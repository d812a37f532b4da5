/*
 * Hidden command that hands the whole job to ShortenCurve.Shorten, passing the command's
 * persistent settings by reference, and then redraws the views.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Soltavex.Operators;

namespace Soltavex.Acapulco
{
    [CommandStyle(Style.Hidden)]
    [System.Runtime.InteropServices.Guid("EF31A4E0-578E-4B59-A5FD-497BF4BB1F66")]
    public class ShortenCurves : Command
    {
        public ShortenCurves()
        {
            Instance = this;
        }

        public static ShortenCurves Instance { get; private set; }

        public override string EnglishName
        {
            get { return "acShortenCurvesOld"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var setting = this.Settings;
            ShortenCurve.Shorten(doc, ref setting);
            doc.Views.Redraw();
            // Lets Rhino process pending window messages before the command returns.
            RhinoApp.Wait();

            return Result.Success;
        }
    }
}
