/*
 * Holds the editable parameters and their defaults for the geometry tools: lines, arcs, circles,
 * cylinders, tubes, cones, spheres, arrays, bounding-box display, curve division, box offset and
 * the sketch highlight flag. RhiObjVMSingleton exposes one lazily created shared instance. The
 * properties are plain auto-properties, so assigning them from code raises PropertyChanged only if
 * OnPropertyChanged is called afterwards with the property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Soltavex.Ape;

namespace Soltavex.Ape.UI
{
   public class RhinoObjectViewModel : INotifyPropertyChanged
   {
      #region INotifyPropertyChanged implementation

      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// CallerMemberName fills in the calling member's name when no argument is given. Called from
      /// a property's setter, that is the property's own name.
      /// </summary>
      public void OnPropertyChanged([CallerMemberName] string propertyName = "")
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      #endregion

      #region Object Properties
      public int vanillaLine_DivisionPts { get; set; } = 10;
      public int vanillaLine_ExtensionIndex { get; set; } = 1;
      public double vanillaLine_ExtensionLength { get; set; } = 20;
      public double vanillaArc_RotationAngle { get; set; }
      public double vanillaArc_Length { get; set; }
      public double vanillaArc_Radius { get; set; }

      public string vanillaArc_Centroid { get; set; } = "";

      // Closed shapes
      public double vanillaCircle_Circum { get; set; }

      public double vanillaCircle_Area { get; set; }

      public double vanillaCylinder_Radius { get; set; }

      public bool vanillaCylinder_CapTop { get; set; } = true;

      public bool vanillaCylinder_CapBottom { get; set; } = true;

      public double vanillaTube_RadInner { get; set; }

      public double vanillaTube_RadOuter { get; set; }

      public double vanillaCone_Radius { get; set; }

      public double vanillaCone_Apex { get; set; }

      public double vanillaCone_Height { get; set; }

      public double vanillaSphere_Radius { get; set; }
      /// <summary>
      /// The array defaults are four copies along X, one along Y and one along Z, spaced 10 apart
      /// on each axis.
      /// </summary>
      public int vanillaArray_X { get; set; } = 4;
      public int vanillaArray_Y { get; set; } = 1;
      public int vanillaArray_Z { get; set; } = 1;
      public double vanillaArray_Xdistance { get; set; } = 10;
      public double vanillaArray_Ydistance { get; set; } = 10;
      public double vanillaArray_Zdistance { get; set; } = 10;

      // display options
      public int vanillaBBox_Mode { get; set; }

      public int vanillaCurve_DivisionPts { get; set; } = 10;

      // sketch mode
      public bool IsPolylineHighlightEnabled { get; set; }

      public double vanillaBox_Offset { get; set; } = 10;

      #endregion
   }

   /// <summary>
   /// Sinlgeton for the Rhino Object View Model (because it is needed in various places and just needs to be created once)
   /// </summary>
   public sealed class RhiObjVMSingleton : RhinoObjectViewModel
   {
      /// <summary>
      /// Shared by every caller of GetInstance until SetNull clears it.
      /// </summary>
      private static RhiObjVMSingleton _instance;

      private RhiObjVMSingleton()
      {
      }

      /// <summary>
      /// Creates the instance on the first call and returns that same object on every later call.
      /// </summary>
      public static RhiObjVMSingleton GetInstance()
      {
         if (_instance == null)
         {
            _instance = new RhiObjVMSingleton();
         }
         return _instance;
      }

      /// <summary>
      /// Drops the shared reference so the next GetInstance builds a fresh instance with default
      /// values. Controls bound earlier keep pointing at the old object.
      /// </summary>
      public static void SetNull()
      {
         _instance = null;
      }
   }
}
