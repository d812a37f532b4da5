/*
 * Formats Rhino geometry as short display strings for the UI panels. The single-value methods
 * round each component to UIStyles.etoPanelRounding digits and join X, Y and Z with " , ", the
 * shape EtoCoordinateTextbox accepts. The list methods return one line per item, prefixed with its
 * index and runtime type name and followed by a measure such as coordinates, a length, a radius or
 * a closed/open tag.
 */
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Soltavex.Ape.UI;
public class UIStringOperations
{

    public static string GetCoordinateString(Point3d point)
    {
        var pointVar = point;
        // Invariant culture keeps the decimal point a dot, as the coordinate pattern requires. For
        // example, with two digits of rounding, (1.234, -5, 0.5) gives "1.23 , -5 , 0.5".
        var pointX = Math.Round(pointVar.X, UIStyles.etoPanelRounding).ToString(CultureInfo.InvariantCulture);
        var pointY = Math.Round(pointVar.Y, UIStyles.etoPanelRounding).ToString(CultureInfo.InvariantCulture);
        var pointZ = Math.Round(pointVar.Z, UIStyles.etoPanelRounding).ToString(CultureInfo.InvariantCulture);
        return pointX + " , " + pointY + " , " + pointZ;
    }

    /// <summary>
    /// Same rounding and layout as GetCoordinateString, applied to a vector.
    /// </summary>
    public static string GetVectorCoordinateString(Vector3d vec)
    {
        var pointX = Math.Round(vec.X, UIStyles.etoPanelRounding).ToString(CultureInfo.InvariantCulture);
        var pointY = Math.Round(vec.Y, UIStyles.etoPanelRounding).ToString(CultureInfo.InvariantCulture);
        var pointZ = Math.Round(vec.Z, UIStyles.etoPanelRounding).ToString(CultureInfo.InvariantCulture);
        return pointX + " , " + pointY + " , " + pointZ;

    }
    
    public static List<string> GetPointCoordinateStrings(List<Point3d> points)
    {

        var pointStrings = new List<string>();
        // An empty list gives an empty result, as in every list method here.
        for ( var i = 0; i < points.Count; i++ )
        {
            var point = points[i];
            // These parts use the current culture's number format, unlike GetCoordinateString, so
            // the decimal separator follows system settings. An entry looks like "0. Point3d { 1
            // ,2 ,3 }".
            var pointX = Math.Round(point.X, UIStyles.etoPanelRounding).ToString();
            var pointY = Math.Round(point.Y, UIStyles.etoPanelRounding).ToString();
            var pointZ = Math.Round(point.Z, UIStyles.etoPanelRounding).ToString();
            var pStr = i + ". " + point.GetType().Name + " { " + pointX + " ," + pointY + " ," + pointZ + " }";
            pointStrings.Add(pStr);
        }

        return pointStrings;
    }

    public static List<string> GetVectorCoordinateStrings(List<Vector3d> vectorList)
    {
        var pointStrings = new List<string>();
        for ( var i = 0; i < vectorList.Count; i++ )
        {
            var getVector = vectorList[i];
            // The vector is copied to a Point3d only to read its components; the type name still
            // comes from the vector, so entries read "Vector3d".
            var point = new Point3d(getVector);
            var pointX = Math.Round(point.X, UIStyles.etoPanelRounding).ToString();
            var pointY = Math.Round(point.Y, UIStyles.etoPanelRounding).ToString();
            var pointZ = Math.Round(point.Z, UIStyles.etoPanelRounding).ToString();
            var pStr = i + ". " + getVector.GetType().Name + " { " + pointX + " ," + pointY + " ," + pointZ + " }";
            pointStrings.Add(pStr);
        }

        return pointStrings;
    }

    public static List<string> GetPlaneCoordinateStrings(List<Plane> planeList)
    {
        var pointStrings = new List<string>();
        for ( var i = 0; i < planeList.Count; i++ )
        {
            var plane = planeList[i];
            // Only the origin is shown; the plane's axes are left out.
            var origin = plane.Origin;
            var pointX = Math.Round(origin.X, UIStyles.etoPanelRounding).ToString();
            var pointY = Math.Round(origin.Y, UIStyles.etoPanelRounding).ToString();
            var pointZ = Math.Round(origin.Z, UIStyles.etoPanelRounding).ToString();
            var pStr = i + ". " + plane.GetType().Name + " { " + pointX + " ," + pointY + " ," + pointZ + " }";
            pointStrings.Add(pStr);
        }

        return pointStrings;
    }

    public static List<string> GetLineListStrings(List<Line> linesList)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < linesList.Count; i++ )
        {
            var line = linesList[i];
            var len = Math.Round(line.Length, UIStyles.etoPanelRounding).ToString();
            var lineComp = i + ". " + line.GetType().Name + " " + len;
            printLines.Add(lineComp);
        }

        return printLines;
    }

    public static List<string> GetCircleListStrings(List<Circle> newList)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < newList.Count; i++ )
        {
            var circle = newList[i];
            // The radius is appended as a double, so it also uses the current culture's format.
            var radiusComp = i + ". " + circle.GetType().Name + " R: " + Math.Round(circle.Radius, UIStyles.etoPanelRounding);
            printLines.Add(radiusComp);
        }
        return printLines;
        
    }


    public static List<string> GetCurveListStrings(List<Curve> curveList)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < curveList.Count; i++ )
        {
            var curve = curveList[i];
            // The type name is the runtime subclass, so entries name concrete curve kinds such as
            // NurbsCurve or LineCurve; the length comes from GetLength.
            var len = Math.Round(curve.GetLength(), UIStyles.etoPanelRounding).ToString();
            var curveComp = i + ". " + curve.GetType().Name + " " + len;
            printLines.Add(curveComp);
        }

        return printLines;
    }

    public static List<string> GetRectangleListStrings(List<Rectangle3d> rectList)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < rectList.Count; i++ )
        {
            var rect = rectList[i];
            // Width and height are rounded separately, giving for example "0. Rectangle3d Width: 4
            // Height: 2".
            var xWidth = Math.Round(rect.Width, UIStyles.etoPanelRounding).ToString();
            var yHeight = Math.Round(rect.Height, UIStyles.etoPanelRounding).ToString();
            var curveComp = i + ". " + rect.GetType().Name + " Width: " + xWidth + " Height: " + yHeight;
            printLines.Add(curveComp);
        }

        return printLines;
    }


    public static List<string> GetSurfaceListStrings(List<Brep> srfBreps)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < srfBreps.Count; i++ )
        {
            // Reads only each brep's first surface, so every brep must have at least one;
            // planarity comes from the parameterless IsPlanar check.
            var surface = srfBreps[i].Surfaces[0];
            var curveComp = "";
            if ( surface.IsPlanar() )
                curveComp = i + ". Planar " + surface.GetType().Name;
            else
                curveComp = i + ". Non-Planar " + surface.GetType().Name;

            printLines.Add(curveComp);
        }

        return printLines;
    }


    public static List<string> GetBoxesListStrings(List<Box> boxList)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < boxList.Count; i++ )
        {
            var box = boxList[i];
            // The X, Y and Z interval lengths are labelled Width, Length and Height, in that
            // order.
            var xWidth = Math.Round(box.X.Length, UIStyles.etoPanelRounding).ToString();
            var yHeight = Math.Round(box.Y.Length, UIStyles.etoPanelRounding).ToString();
            var zHeight = Math.Round(box.Z.Length, UIStyles.etoPanelRounding).ToString();
            var curveComp = i + ". " + box.GetType().Name + " Width: " + xWidth + " Length: " + yHeight + " Height: " + zHeight;
            printLines.Add(curveComp);
        }

        return printLines;
    }

    public static List<string> GetBrepListStrings(List<Brep> brepList)
    {
        var printLines = new List<string>();
        for ( var i = 0; i < brepList.Count; i++ )
        {
            var brep = brepList[i];
            var brepPrint = "";
            // IsSolid decides the tag: a solid brep reads "Closed", and anything else reads
            // "Open".
            if ( brep.IsSolid )
                brepPrint = i + ". Closed " + brep.GetType().Name;
            else
                brepPrint = i + ". Open " + brep.GetType().Name;

            printLines.Add(brepPrint);
        }

        return printLines;
    }

    public static List<string> GetMeshListStrings(List<Mesh> meshList)
    {
        var printLines = new List<string>();
        var i = meshList.Count;
        // Walks the list from the end, so lines come out in reverse order while each keeps its
        // original index; three meshes give entries 2, 1, 0.
        while ( i-- > 0)
        {
            var mesh = meshList[i];
            var meshPrint = "";
            if ( mesh.IsClosed )
                meshPrint = i + ". Closed " + mesh.GetType().Name;
            else
                meshPrint = i + ". Open " + mesh.GetType().Name;
            printLines.Add(meshPrint);
        }

        return printLines;
    }
}
