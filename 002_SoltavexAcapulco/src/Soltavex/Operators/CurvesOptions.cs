using Soltavex.Acapulco.Display;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;

namespace Soltavex.Operators
{
    /// <summary>
    /// Curve shortenning utilities: shorten Rhino curves at start and / or end
    /// along their length, using spheres, or tangents' section plane from their edges.
    /// Gives options for single and multiple curves by Rhino dialog and user inputs
    /// </summary>
    public static class CurvesOptions
    {
        /// <summary>
        /// Shortens provided crv at start and end by lenght
        /// </summary>
        /// <param name="crv"></param>
        /// <param name="_shortValAtStart"></param>
        /// <param name="_shortValAtEnd"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static Curve ShortenCrvByLength(Curve crv, double _shortValAtStart, double _shortValAtEnd)
        {
            // Works on a copy so the caller's curve is never modified; the length check below uses
            // the original, which has the same length.
            Curve crvcopy = crv.DuplicateCurve();
            //curve is not long enough!
            if (crv.GetLength() <= _shortValAtStart + _shortValAtEnd)
                throw new Exception("curve is not long enough");

            //find parameter at a length
            crvcopy.LengthParameter(_shortValAtStart, out double lenParamStart);
            // The end cut is measured from the start: for a curve 500 long and an end value of
            // 100, the parameter sits at length 400.
            crvcopy.LengthParameter(crv.GetLength() - _shortValAtEnd, out double lenParamEnd);

            //finally call Trim with the two parameter
            Curve crvTrim = crvcopy.Trim(new Interval(lenParamStart, lenParamEnd));

            // Trim returns null when the interval is not usable, so callers can receive null here.
            return crvTrim;
        }

        /// <summary>
        /// Shortens provided crv at start and end using spheres
        /// </summary>
        /// <param name="crv"></param>
        /// <param name="_shortValAtStart"></param>
        /// <param name="_shortValAtEnd"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static Curve ShortenCrvBySphere(Curve crv, double _shortValAtStart, double _shortValAtEnd)
        {
            // The copy is what gets intersected and trimmed; the input curve is only read for its
            // end points and length.
            Curve shortened = crv.DuplicateCurve();
            //curve is not long enough!
            if (crv.GetLength() <= _shortValAtStart + _shortValAtEnd)
                throw new Exception("curve is not long enough");

            // Each sphere is centred on a curve end with the shortening value as its radius, so
            // the cut is at a straight-line distance from the end, not a distance along the curve.
            Sphere endSphere = new Sphere(crv.PointAtEnd, _shortValAtEnd);
            Sphere startSphere = new Sphere(crv.PointAtStart, _shortValAtStart);

            Curve[] oCrvsStart, oCrvsEnd;         //output curves
            Point3d[] oPointsStart, oPointsEnd;    //output points
            double[] oTStart, oTEnd;             //output parameters

            // Reads the tolerance from the active document, so this method needs an open document.
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            //convert spheres to breps
            Brep eSphere = Brep.CreateFromSphere(endSphere);
            Brep sSphere = Brep.CreateFromSphere(startSphere);

            //compute intersection between each sphere and curve
            if (Intersection.CurveBrep(shortened, sSphere, tolerance,
              out oCrvsStart, out oPointsStart, out oTStart)
              && Intersection.CurveBrep(shortened, eSphere, tolerance,
              out oCrvsEnd, out oPointsEnd, out oTEnd))
            {
                //get parameters of intersection 
                Array.Sort(oTStart);
                // After the ascending sort, the first entry is the lowest parameter where the
                // curve meets the start sphere.
                double paramStart = oTStart[0];
                // Reverse only flips the order the intersection returned; it does not sort, so the
                // first entry is the highest parameter only when the hits came back in ascending
                // order.
                Array.Reverse(oTEnd);
                double paramEnd = oTEnd[0];

                //finally call Trim with the two parameter
                shortened = shortened.Trim(new Interval(paramStart, paramEnd));
            }
            // If either intersection call fails, the untrimmed copy is returned as it is.
            return shortened;
        }

        /// <summary>
        /// cuts the crv curve side edges by extracting tanget plane at each side EndShortVal away from the respective edge.
        /// </summary>
        /// <param name="crv">crv</param>
        /// <param name="_shortValAtStart">at crv.start</param>
        /// <param name="_shortValAtEnd">at crv.end</param>
        /// <returns></returns>
        public static Curve ShortenCrvEdgesByTangent(Curve crv, double _shortValAtStart, double _shortValAtEnd)
        {
            // The length check blocks values whose sum reaches the curve length, but it does not
            // ensure the tangent planes actually cross the curve.
            Curve shortened = crv.DuplicateCurve();
            //curve is not long enough!
            if (crv.GetLength() <= _shortValAtStart + _shortValAtEnd)
                throw new Exception("curve is not long enough");

            // The start is cut first and the end plane is then built on the already shortened
            // curve, so the end tangent is taken at the original end of that curve.
            shortened = ShortenCrvStartByTangent(shortened, _shortValAtStart);
            if (shortened != null)
            {
                shortened = ShortenCrvEndByTangent(shortened, _shortValAtEnd);
            }
            else
            {
                // On failure a text dot is added at the curve midpoint as a visible marker in the
                // document.
                RhinoDoc.ActiveDoc.Objects.AddTextDot(new TextDot("There is no intersection", crv.PointAtNormalizedLength(0.5)));
            }
            return shortened;
        }

        #region Shorten by plane @edge
        /// <summary>
        /// cuts the crv curve side edges by extracting tanget plane at each side EndShortVal away from the respective edge.
        /// </summary>
        /// <param name="crv">crv</param>
        /// <param name="StartShortVal">at crv.start</param>
        /// <returns></returns>
        public static Curve ShortenCrvStartByTangent(Curve crv, double StartShortVal)
        {
            Curve shortened = crv.DuplicateCurve();

            #region build base plane at start
            //evaluate plane on the curve
            Point3d crvStart = shortened.PointAtStart;
            // TangentAtStart is a unit vector, so multiplying it by the value gives an offset of
            // exactly that distance along the tangent.
            Vector3d crvStartTan = shortened.TangentAtStart;

            //extract a disk plane
            Vector3d crvStartTanUnit = crvStartTan * StartShortVal;        //a normal to crv start tangent plane
            // The plane has the start tangent as its normal, so it lies across the curve.
            Plane firstPlane = new Plane(crvStart, crvStartTan);
            Transform transFirstPlane = Transform.Translation(crvStartTanUnit);
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            // Moving the plane along the tangent by the value puts the cutting plane that distance
            // in front of the start point.
            firstPlane.Transform(transFirstPlane);
            #endregion

            CurveIntersections startIntersection = Intersection.CurvePlane(shortened, firstPlane, tolerance);

            #region cut the edge plane is there is intersection
            List<double> inters = new List<double>();
            if (startIntersection != null)
            {
                foreach (IntersectionEvent ccx in startIntersection)
                {
                    // Only point events are kept; overlap events, where the curve lies in the
                    // plane, are ignored.
                    if (ccx.IsPoint)
                    {
                        double paramA1 = ccx.ParameterA;
                        inters.Add(paramA1);
                    }
                }
                inters.Sort();
                // Takes the lowest parameter where the curve crosses the plane, which is the
                // crossing nearest the start along the curve.
                double trimmingParam1 = inters[0];

                //or shortened now
                shortened = shortened.Trim(new Interval(trimmingParam1, shortened.Domain.Max));
            }
            #endregion
            return shortened;
        }
        /// <summary>
        /// cuts the crv curve side edges by extracting tanget plane at each side EndShortVal away from the respective edge.
        /// </summary>
        /// <param name="crv">crv</param>
        /// <param name="EndShortVal">at crv.end</param>
        /// <returns></returns>
        public static Curve ShortenCrvEndByTangent(Curve crv, double EndShortVal)
        {
            Curve shortened = crv.DuplicateCurve();

            #region base plane at end
            //evaluate plane on the curve
            Point3d crvEnd = shortened.PointAtEnd;
            // The end tangent points forward, so the plane is moved by its negative to go back
            // inward from the end.
            Vector3d crvEndTan = shortened.TangentAtEnd;

            //extract a disk plane
            Vector3d crvEndTanUnit = crvEndTan * EndShortVal;        //a normal to crv start tangent plane
            Plane secondPlane = new Plane(crvEnd, crvEndTan);
            Transform transSecondPlane = Transform.Translation(-crvEndTanUnit);
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            secondPlane.Transform(transSecondPlane);
            #endregion

            CurveIntersections endIntersection = Intersection.CurvePlane(shortened, secondPlane, tolerance);

            #region cut the edge plane is there is intersection
            List<double> inters2 = new List<double>();
            if (endIntersection != null)
            {
                foreach (IntersectionEvent ccx in endIntersection)
                {
                    if (ccx.IsPoint)
                    {
                        double paramA1 = ccx.ParameterA;
                        inters2.Add(paramA1);
                    }
                }
                // Reverse gives the last reported crossing; that is the one nearest the end only
                // if the events came back in ascending parameter order.
                inters2.Reverse();
                double trimmingParam2 = inters2[0];

                //or shortened now
                shortened = shortened.Trim(new Interval(shortened.Domain.Min, trimmingParam2));
            }
            #endregion
            return shortened;
        }
        #endregion
        /// <summary>
        /// Summary <see cref="CurvesOptions"/> methods
        /// </summary>
        /// <param name="_shortValAtStart">short value at start</param>
        /// <param name="_shortValAtEnd">short value at end</param>
        /// <param name="_crv">targeted curve</param>
        /// <param name="option">=1(default) Length method, =0 sphere method, =2 tangent handle at ends</param>
        /// <returns></returns>      
        public static Curve ShortenCrvOptions(Curve _crv, double _shortValAtStart, double _shortValAtEnd, int option = 1)
        {
            // The option values follow the style list shown in the dialog: 0 Sphere, 1 AlongCurve,
            // 2 TangentDirection; any other value returns the unchanged copy.
            Curve crv = _crv.DuplicateCurve();
            if (option == 0)
            {
                crv = ShortenCrvBySphere(crv, _shortValAtStart, _shortValAtEnd);
            }
            else if (option == 1)
            {
                crv = ShortenCrvByLength(crv, _shortValAtStart, _shortValAtEnd);
            }
            else if (option == 2)
            {
                crv = ShortenCrvEdgesByTangent(crv, _shortValAtStart, _shortValAtEnd);
            }
            return crv;
        }
        /// <summary>
        /// Summary <see cref="CurvesOptions"/> methods
        /// </summary>
        /// <param name="_shortValAtStart">short value at start</param>
        /// <param name="_shortValAtEnd">short value at end</param>
        /// <param name="_crv">targeted curve</param>
        /// <param name="option">=1(default) Length method, =0 sphere method, =2 tangent handle at ends</param>
        /// <returns></returns>      
        public static List<Curve> ShortenCrvLeftOvers(Curve _crv, double _shortValAtStart, double _shortValAtEnd, double tolerance, int option = 1)
        {
            // Any other option value returns an empty list, which callers treat as "no result".
            List<Curve> crv = new List<Curve>();
            if (option == 0)
            {
                crv = LeftOverBySphere(_crv, _shortValAtStart, _shortValAtEnd, tolerance);
            }
            else if (option == 1)
            {
                crv = LeftOverByLength(_crv, _shortValAtStart, _shortValAtEnd);
            }
            else if (option == 2)
            {
                crv = LeftOverByTangent(_crv, _shortValAtStart, _shortValAtEnd, tolerance);
            }
            return crv;
        }

        #region LeftOverBySphere
        /// <summary>
        /// cuts the crv curve at both ends using sphere then returns the leftovers as list<curve>
        /// </summary>
        /// <param name="crv">targeted crv</param>
        /// <param name="_shortValAtStart">start sphere radius</param>
        /// <param name="_shortValAtEnd">ending sphere radius</param>
        /// <param name="tolerance">RhinoDoc.ActiveDoc.ModelAbsoluteTolerance</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static List<Curve> LeftOverBySphere(Curve crv, double _shortValAtStart, double _shortValAtEnd, double tolerance)
        {
            // When both intersections succeed, the list holds [shortened curve, start slice, end
            // slice], in that order.
            List<Curve> slices = new List<Curve>();
            Curve shortened = crv.DuplicateCurve();
            //curve is not long enough!
            if (crv.GetLength() <= _shortValAtStart + _shortValAtEnd)
                throw new Exception("curve is not long enough");

            Sphere endSphere = new Sphere(crv.PointAtEnd, _shortValAtEnd);
            Sphere startSphere = new Sphere(crv.PointAtStart, _shortValAtStart);

            Curve[] oCrvsStart, oCrvsEnd;         //output curves
            Point3d[] oPointsStart, oPointsEnd;    //output points
            double[] oTStart, oTEnd;             //output parameters

            //convert spheres to breps
            Brep eSphere = Brep.CreateFromSphere(endSphere);
            Brep sSphere = Brep.CreateFromSphere(startSphere);

            //compute intersection between each sphere and curve
            if (Intersection.CurveBrep(shortened, sSphere, tolerance,
              out oCrvsStart, out oPointsStart, out oTStart)
              && Intersection.CurveBrep(shortened, eSphere, tolerance,
              out oCrvsEnd, out oPointsEnd, out oTEnd))
            {
                //get parameters of intersection 
                Array.Sort(oTStart);
                double paramStart = oTStart[0];
                Array.Reverse(oTEnd);
                double paramEnd = oTEnd[0];

                //finally call Trim with the two parameter
                slices.Add(shortened.Trim(new Interval(paramStart, paramEnd)));
                // The start slice runs from the domain start up to the first sphere hit, and the
                // end slice runs from the last hit to the domain end.
                slices.Add(shortened.Trim(new Interval(crv.Domain.Min, paramStart)));
                slices.Add(shortened.Trim(new Interval(paramEnd, crv.Domain.Max)));

            }
            return slices;
        }
        #endregion

        #region LeftOverByLength
        /// <summary>
        /// cuts the crv curve two ends along its length, then returns the cut ends as a list.
        /// </summary>
        /// <param name="crv">targeted curve</param>
        /// <param name="_shortValAtStart">length of start slice</param>
        /// <param name="_shortValAtEnd">length of end slice</param>
        /// <returns>[resultCrv,sliceStart,sliceEnd]</returns>
        public static List<Curve> LeftOverByLength(Curve crv, double _shortValAtStart, double _shortValAtEnd)
        {
            // Returns [shortened curve, start slice, end slice]; callers read index 0 as the
            // result and indices 1 and 2 as the cut pieces.
            List<Curve> results = new List<Curve>();
            Curve shortened = crv.DuplicateCurve();
            //curve is not long enough!
            if (crv.GetLength() <= _shortValAtStart + _shortValAtEnd)
                throw new Exception("curve is not long enough");

            //find parameter at a length
            shortened.LengthParameter(_shortValAtStart, out double lenParamStart);
            // The end parameter is measured from the start: the full length minus the end value.
            shortened.LengthParameter(crv.GetLength() - _shortValAtEnd, out double lenParamEnd);

            results.Add(shortened.Trim(new Interval(lenParamStart, lenParamEnd)));
            results.Add(shortened.Trim(new Interval(crv.Domain.Min, lenParamStart)));
            results.Add(shortened.Trim(new Interval(lenParamEnd, crv.Domain.Max)));

            return results;
        }
        #endregion

        #region LeftOverByTangent
        /// <summary>
        /// cuts the crv curve at both ends using tangent planes then returns the leftovers as list<curve>
        /// </summary>
        /// <param name="crv">targeted crv</param>
        /// <param name="_shortValAtStart">Tangent at start </param>
        /// <param name="_shortValAtEnd">Tangent at end</param>
        /// <param name="tolerance">RhinoDoc.ActiveDoc.ModelAbsoluteTolerance</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static List<Curve> LeftOverByTangent(Curve crv, double _shortValAtStart, double _shortValAtEnd, double tolerance)
        {
            List<Curve> lefovers = new List<Curve>();
            Curve shortened = crv.DuplicateCurve();
            //curve is not long enough!
            if (crv.GetLength() <= _shortValAtStart + _shortValAtEnd)
                throw new Exception("curve is not long enough");
            // The end cut is applied to the start-shortened curve (index 0), so both planes are
            // measured from the ends of the curve as it stands at that step.
            List<Curve> sectionStart = LeftOverStartByTangent(shortened, _shortValAtStart, tolerance);
            List<Curve> sectionEnd = sectionStart.Count > 1 ? LeftOverEndByTangent(sectionStart[0], _shortValAtEnd, tolerance) : null;

            if (sectionStart != null && sectionEnd != null && sectionEnd.Count > 1)
            {
                // The result list is reassembled as [final curve, start slice, end slice], the
                // same order the other leftover methods use.
                lefovers.Add(sectionEnd[0]);
                lefovers.Add(sectionStart[1]);
                lefovers.Add(sectionEnd[1]);
            }
            else
            {
                RhinoDoc.ActiveDoc.Objects.AddTextDot(new TextDot("There is no intersection", shortened.PointAtNormalizedLength(0.5)));
            }

            return lefovers;
        }
        /// <summary>
        /// cuts the crv curve at its end by a tangent plane and returns [remaining curve, end slice]
        /// </summary>
        /// <param name="crv"></param>
        /// <param name="EndShortVal"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static List<Curve> LeftOverEndByTangent(Curve crv, double EndShortVal, double tolerance)
        {
            List<Curve> leftOvers = new List<Curve>();
            Curve shortened = crv.DuplicateCurve();

            //evaluate plane on the curve
            Point3d crvEnd = shortened.PointAtEnd;
            Vector3d crvEndTan = shortened.TangentAtEnd;

            //extract a disk plane
            Vector3d crvEndTanUnit = crvEndTan * EndShortVal;        //a normal to crv start tangent plane
            Plane secondPlane = new Plane(crvEnd, crvEndTan);
            Transform transSecondPlane = Transform.Translation(-crvEndTanUnit);
            secondPlane.Transform(transSecondPlane);

            CurveIntersections endIntersection = Intersection.CurvePlane(shortened, secondPlane, tolerance);

            #region cut the edge plane is there is intersection
            List<double> inters2 = new List<double>();
            if (endIntersection != null)
            {
                foreach (IntersectionEvent ccx in endIntersection)
                {
                    if (ccx.IsPoint)
                    {
                        double paramA1 = ccx.ParameterA;
                        inters2.Add(paramA1);
                    }
                }
                inters2.Reverse();
                double trimmingParam2 = inters2[0];

                // Index 0 is the kept part up to the plane and index 1 is the end slice beyond it.
                leftOvers.Add(shortened.Trim(new Interval(crv.Domain.Min, trimmingParam2)));
                leftOvers.Add(shortened.Trim(new Interval(trimmingParam2, crv.Domain.Max)));
            }
            #endregion
            return leftOvers;
        }
        /// <summary>
        /// Returns [remaining curve from the plane onward, start slice], or an empty list when
        /// there is no intersection.
        /// </summary>
        public static List<Curve> LeftOverStartByTangent(Curve crv, double StartShortVal, double tolerance)
        {
            List<Curve> leftOvers = new List<Curve>();
            Curve shortened = crv.DuplicateCurve();

            //evaluate plane on the curve
            Point3d crvStart = shortened.PointAtStart;
            Vector3d crvStartTan = shortened.TangentAtStart;

            //extract a disk plane
            Vector3d crvStartTanUnit = crvStartTan * StartShortVal;        //a normal to crv start tangent plane
            Plane firstPlane = new Plane(crvStart, crvStartTan);
            Transform transFirstPlane = Transform.Translation(crvStartTanUnit);
            firstPlane.Transform(transFirstPlane);

            CurveIntersections startIntersection = Intersection.CurvePlane(shortened, firstPlane, tolerance);

            #region cut the edge plane is there is intersection
            List<double> inters = new List<double>();
            if (startIntersection != null)
            {
                foreach (IntersectionEvent ccx in startIntersection)
                {
                    if (ccx.IsPoint)
                    {
                        double paramA1 = ccx.ParameterA;
                        inters.Add(paramA1);
                    }
                }
                inters.Sort();
                double trimmingParam1 = inters[0];

                // The remaining curve goes first so that LeftOverByTangent can pass index 0 on to
                // the end cut.
                leftOvers.Add(shortened.Trim(new Interval(trimmingParam1, crv.Domain.Max)));
                leftOvers.Add(shortened.Trim(new Interval(crv.Domain.Min, trimmingParam1)));
            }
            #endregion
            return leftOvers;
        }
        #endregion

        //display
        /// <summary>
        /// gets the curve start and end points; and add them to a list of points
        /// 
        /// </summary>
        /// <param name="crv"></param>
        /// <returns></returns>
        public static List<Point3d> GetCurveEdges(Curve crv)
        {
            // The end point comes first, then the start point.
            return new List<Point3d>() { crv.PointAtEnd, crv.PointAtStart };
        }
        /// <summary>
        /// displays the returned results from <see cref="GetCurveEdges"/> as points with <see cref="PointDisplay"/>
        /// </summary>
        /// <param name="crv"></param>
        /// <returns></returns>
        public static void DisplayCurveEdges(Curve crv)
        {
            List<Point3d> endPoints = GetCurveEdges(crv);
            // The conduit is enabled only for one redraw and is disabled right after it, so the
            // points show just for that frame.
            var previewEnd = new PointDisplay { Enabled = true };
            previewEnd.AddPoints(endPoints);
            RhinoDoc.ActiveDoc.Views.ActiveView.Redraw();
            previewEnd.Enabled = false;
        }
        /// <summary>
        /// Displays leftover curves from a list using <see cref="CurveDisplay"/>
        /// </summary>
        /// <param name="leftOvers"></param>
        public static void DisplayLeftOvers(List<Curve> leftOvers)
        {
            var previewEnd = new CurveDisplay { Enabled = true };
            if (leftOvers != null)
            {
                if (leftOvers.Count > 2)
                {
                    // Draws only when a result and both slices are present, which means at least
                    // three curves.
                    previewEnd.addCurves(leftOvers, 3);
                }
            }
            RhinoDoc.ActiveDoc.Views.ActiveView.Redraw();
            previewEnd.Enabled = false;
        }
    }
}
