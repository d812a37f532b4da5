// Stand-in for RhinoCommon's Rhino.RhinoMath and Rhino.UnitSystem: real arithmetic and unit scales.
using System;

namespace Rhino
{
  public enum UnitSystem
  {
    None = 0, Angstroms = 12, Nanometers = 13, Microns = 1, Millimeters = 2, Centimeters = 3, Decimeters = 14,
    Meters = 4, Dekameters = 15, Hectometers = 16, Kilometers = 5, Megameters = 17, Gigameters = 18,
    Microinches = 6, Mils = 7, Inches = 8, Feet = 9, Yards = 19, Miles = 10, PrinterPoints = 20, PrinterPicas = 21,
    NauticalMiles = 22, AstronomicalUnits = 23, LightYears = 24, Parsecs = 25, CustomUnits = 11, Unset = 255,
    // Older spellings that RhinoCommon still carries.
    PrinterPoint = PrinterPoints, PrinterPica = PrinterPicas, NauticalMile = NauticalMiles, Lightyears = LightYears,
    CustomUnitSystem = CustomUnits, Astronomical = AstronomicalUnits,
  }

  public static partial class RhinoMath
  {
    public const double UnsetValue = -1.23432101234321e+308;
    public const float UnsetSingle = -1.234321e+38f;
    public const double ZeroTolerance = 2.3283064365386962890625e-10;
    public const double SqrtEpsilon = 1.490116119385000000e-8;
    public const double Epsilon = double.Epsilon;

    public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
    public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x) && Math.Abs(x) < 1e308;
    public static bool IsValidSingle(float x) => x != UnsetSingle && !float.IsNaN(x) && !float.IsInfinity(x);
    public static double Clamp(double value, double min, double max) => value < min ? min : (value > max ? max : value);
    public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
    public static bool EpsilonEquals(double x, double y, double epsilon) => Math.Abs(x - y) <= epsilon;
    public static double Wrap(double value, double bound0, double bound1)
    {
      double span = bound1 - bound0;
      if (span == 0) return bound0;
      double v = (value - bound0) % span;
      if (v < 0) v += span;
      return bound0 + v;
    }

    /// <summary>Metres per unit; 1 for None and custom units.</summary>
    public static double MetersPerUnit(UnitSystem units)
    {
      switch (units)
      {
        case UnitSystem.Angstroms: return 1e-10;
        case UnitSystem.Nanometers: return 1e-9;
        case UnitSystem.Microns: return 1e-6;
        case UnitSystem.Millimeters: return 1e-3;
        case UnitSystem.Centimeters: return 1e-2;
        case UnitSystem.Decimeters: return 1e-1;
        case UnitSystem.Meters: return 1.0;
        case UnitSystem.Dekameters: return 10.0;
        case UnitSystem.Hectometers: return 100.0;
        case UnitSystem.Kilometers: return 1000.0;
        case UnitSystem.Megameters: return 1e6;
        case UnitSystem.Gigameters: return 1e9;
        case UnitSystem.Microinches: return 2.54e-8;
        case UnitSystem.Mils: return 2.54e-5;
        case UnitSystem.Inches: return 0.0254;
        case UnitSystem.Feet: return 0.3048;
        case UnitSystem.Yards: return 0.9144;
        case UnitSystem.Miles: return 1609.344;
        case UnitSystem.PrinterPoints: return 0.0254 / 72.0;
        case UnitSystem.PrinterPicas: return 0.0254 / 6.0;
        case UnitSystem.NauticalMiles: return 1852.0;
        case UnitSystem.AstronomicalUnits: return 1.495978707e11;
        case UnitSystem.LightYears: return 9.4607304725808e15;
        case UnitSystem.Parsecs: return 3.08567758e16;
        default: return 1.0;
      }
    }

    /// <summary>Factor that converts a length in <paramref name="from"/> units to <paramref name="to"/> units.</summary>
    public static double UnitScale(UnitSystem from, UnitSystem to)
    {
      if (from == to || from == UnitSystem.None || to == UnitSystem.None) return 1.0;
      return MetersPerUnit(from) / MetersPerUnit(to);
    }
  }
}
