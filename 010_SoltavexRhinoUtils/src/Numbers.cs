/*
 * Converts lengths into a document's model units. Each public overload compares the input unit
 * with the document's ModelUnitSystem and, when they differ, multiplies by ScaleFactor. The
 * overloads without a RhinoDoc use the active document, and those without a unit assume
 * millimeters. ScaleFactor looks up the length in meters of each of the two units in
 * ScaleFactorsToMeters and divides one by the other.
 */
using Rhino;

namespace Soltavex.RhinoUtils
{
    public class Numbers
    {
        /// <summary>
        /// Takes millimeters and returns the active document's units: in a document set to
        /// centimeters, 25 gives 25 * (0.001 / 0.01) = 2.5.
        /// </summary>
        public static double GetValInRhinoUnitSystem(double value)
        {
            return GetValInRhinoUnitSystem(RhinoDoc.ActiveDoc, value, UnitSystem.Millimeters);
        }

        public static double GetValInRhinoUnitSystem(double value, UnitSystem inputUnitSystem)
        {
            UnitSystem toUnitSystem = RhinoDoc.ActiveDoc.ModelUnitSystem;
            // Equal units return the value untouched, so no rounding from a multiplication is
            // added.
            if (toUnitSystem == inputUnitSystem) return value;
            // Example: 2 feet into a document in inches gives 2 * (0.3048 / 0.0254) = 24.
            return value * ScaleFactor(inputUnitSystem, toUnitSystem);
        }

        public static double GetValInRhinoUnitSystem(RhinoDoc doc, double value)
        {
            // Uses the same millimeter default as the active-document overload, but for the given
            // document.
            return GetValInRhinoUnitSystem(doc, value, UnitSystem.Millimeters);
        }

        public static double GetValInRhinoUnitSystem(RhinoDoc doc, double value, UnitSystem inputUnitSystem)
        {
            UnitSystem toUnitSystem = doc.ModelUnitSystem;
            if (toUnitSystem == inputUnitSystem) return value;
            // Converting 1 meter into a millimeter document multiplies by 1.0 / 0.001 = 1000.
            return value * ScaleFactor(inputUnitSystem, toUnitSystem);
        }

        // <summary>Gets multiplier to convert from fromUnits to toUnits</summary>
        // <param name="fromUnitSystem">Input values unit system</param>
        // <param name="toUnitSystem">Output values unit system</param>
        // <returns>Scale factor that converts from "fromUnits" to "toUnits".</returns>
        static double ScaleFactor(UnitSystem fromUnitSystem, UnitSystem toUnitSystem)
        {
            // Both scales start at 1.0, so a unit value with no matching case below is treated as
            // one meter per unit.
            double fromScale = 1.0, toScale = 1.0;
            // Picks how many meters one input unit measures.
            switch (fromUnitSystem)
            {
                case UnitSystem.Angstroms: fromScale = ScaleFactorsToMeters.Angstroms; break;
                case UnitSystem.Astronomical: fromScale = ScaleFactorsToMeters.Astronomical; break;
                case UnitSystem.Centimeters: fromScale = ScaleFactorsToMeters.Centimeters; break;
                // The custom case uses the fixed 1.0 from the table; no custom scale is read from
                // any document here.
                case UnitSystem.CustomUnitSystem: fromScale = ScaleFactorsToMeters.CustomUnitSystem; break;
                case UnitSystem.Decimeters: fromScale = ScaleFactorsToMeters.Decimeters; break;
                case UnitSystem.Dekameters: fromScale = ScaleFactorsToMeters.Dekameters; break;
                case UnitSystem.Feet: fromScale = ScaleFactorsToMeters.Feet; break;
                case UnitSystem.Gigameters: fromScale = ScaleFactorsToMeters.Gigameters; break;
                case UnitSystem.Hectometers: fromScale = ScaleFactorsToMeters.Hectometers; break;
                case UnitSystem.Inches: fromScale = ScaleFactorsToMeters.Inches; break;
                case UnitSystem.Kilometers: fromScale = ScaleFactorsToMeters.Kilometers; break;
                case UnitSystem.Lightyears: fromScale = ScaleFactorsToMeters.Lightyears; break;
                case UnitSystem.Megameters: fromScale = ScaleFactorsToMeters.Megameters; break;
                case UnitSystem.Meters: fromScale = ScaleFactorsToMeters.Meters; break;
                case UnitSystem.Microinches: fromScale = ScaleFactorsToMeters.Microinches; break;
                case UnitSystem.Microns: fromScale = ScaleFactorsToMeters.Microns; break;
                case UnitSystem.Miles: fromScale = ScaleFactorsToMeters.Miles; break;
                case UnitSystem.Millimeters: fromScale = ScaleFactorsToMeters.Millimeters; break;
                case UnitSystem.Mils: fromScale = ScaleFactorsToMeters.Mils; break;
                case UnitSystem.NauticalMile: fromScale = ScaleFactorsToMeters.NauticalMile; break;
                case UnitSystem.Nanometers: fromScale = ScaleFactorsToMeters.Nanometers; break;
                // None also maps to 1.0, so unitless values are handled as meters.
                case UnitSystem.None: fromScale = ScaleFactorsToMeters.None; break;
                case UnitSystem.Parsecs: fromScale = ScaleFactorsToMeters.Parsecs; break;
                case UnitSystem.PrinterPica: fromScale = ScaleFactorsToMeters.PrinterPica; break;
                case UnitSystem.PrinterPoint: fromScale = ScaleFactorsToMeters.PrinterPoint; break;
                case UnitSystem.Yards: fromScale = ScaleFactorsToMeters.Yards; break;
            }

            // Applies the same mapping to the output unit; the two switches list the same cases,
            // so the conversion works the same in either direction.
            switch (toUnitSystem)
            {
                case UnitSystem.Angstroms: toScale = ScaleFactorsToMeters.Angstroms; break;
                case UnitSystem.Astronomical: toScale = ScaleFactorsToMeters.Astronomical; break;
                case UnitSystem.Centimeters: toScale = ScaleFactorsToMeters.Centimeters; break;
                case UnitSystem.CustomUnitSystem: toScale = ScaleFactorsToMeters.CustomUnitSystem; break;
                case UnitSystem.Decimeters: toScale = ScaleFactorsToMeters.Decimeters; break;
                case UnitSystem.Dekameters: toScale = ScaleFactorsToMeters.Dekameters; break;
                case UnitSystem.Feet: toScale = ScaleFactorsToMeters.Feet; break;
                case UnitSystem.Gigameters: toScale = ScaleFactorsToMeters.Gigameters; break;
                case UnitSystem.Hectometers: toScale = ScaleFactorsToMeters.Hectometers; break;
                case UnitSystem.Inches: toScale = ScaleFactorsToMeters.Inches; break;
                case UnitSystem.Kilometers: toScale = ScaleFactorsToMeters.Kilometers; break;
                case UnitSystem.Lightyears: toScale = ScaleFactorsToMeters.Lightyears; break;
                case UnitSystem.Megameters: toScale = ScaleFactorsToMeters.Megameters; break;
                case UnitSystem.Meters: toScale = ScaleFactorsToMeters.Meters; break;
                case UnitSystem.Microinches: toScale = ScaleFactorsToMeters.Microinches; break;
                case UnitSystem.Microns: toScale = ScaleFactorsToMeters.Microns; break;
                case UnitSystem.Miles: toScale = ScaleFactorsToMeters.Miles; break;
                case UnitSystem.Millimeters: toScale = ScaleFactorsToMeters.Millimeters; break;
                case UnitSystem.Mils: toScale = ScaleFactorsToMeters.Mils; break;
                case UnitSystem.NauticalMile: toScale = ScaleFactorsToMeters.NauticalMile; break;
                case UnitSystem.Nanometers: toScale = ScaleFactorsToMeters.Nanometers; break;
                case UnitSystem.None: toScale = ScaleFactorsToMeters.None; break;
                case UnitSystem.Parsecs: toScale = ScaleFactorsToMeters.Parsecs; break;
                case UnitSystem.PrinterPica: toScale = ScaleFactorsToMeters.PrinterPica; break;
                case UnitSystem.PrinterPoint: toScale = ScaleFactorsToMeters.PrinterPoint; break;
                case UnitSystem.Yards: toScale = ScaleFactorsToMeters.Yards; break;
            }

            // Dividing meters per input unit by meters per output unit gives output units per
            // input unit; for example, inches to millimeters is 0.0254 / 0.001 = 25.4.
            return fromScale / toScale;
        }

        // Helper struct to hold Unit/Scale values 
        struct ScaleFactorsToMeters
        {
            /// <summary>
            /// Each constant is the length of one unit in meters, the common base that lets
            /// ScaleFactor relate any two units.
            /// </summary>
            public const double None = 1.0;
            public const double Angstroms = 1.0e-10;
            public const double Nanometers = 1.0e-9;
            public const double Microns = 1.0e-6;
            public const double Millimeters = 1.0e-3;
            public const double Centimeters = 1.0e-2;
            public const double Decimeters = 1.0e-1;
            public const double Meters = 1.0e-0;
            public const double Dekameters = 1.0e+1;
            public const double Hectometers = 1.0e+2;
            public const double Kilometers = 1.0e+3;
            public const double Megameters = 1.0e+6;
            public const double Gigameters = 1.0e+9;
            /// <summary>
            /// Microinches and mils are a millionth and a thousandth of the 0.0254 m inch.
            /// </summary>
            public const double Microinches = 2.54e-8;
            public const double Mils = 2.54e-5;
            public const double Inches = 0.0254;
            public const double Feet = 0.3048;
            public const double Yards = 0.9144;
            /// <summary>
            /// A mile is 5280 feet of 0.3048 m each.
            /// </summary>
            public const double Miles = 1609.344;
            public const double CustomUnitSystem = 1.0;
            /// <summary>
            /// A printer point is 1/72 inch, that is 0.0254 / 72; the pica below is 1/6 inch, that
            /// is 0.0254 / 6.
            /// </summary>
            public const double PrinterPoint = 0.00035277777777777776;
            public const double PrinterPica = 0.004233333333333333;
            /// <summary>
            /// The international nautical mile is defined as exactly 1852 m.
            /// </summary>
            public const double NauticalMile = 1852.0;
            /// <summary>
            /// These astronomical lengths carry about seven significant digits, which limits the
            /// precision of any conversion through them.
            /// </summary>
            public const double Parsecs = 3.085678e16;
            public const double Astronomical = 1.495979e+11;
            public const double Lightyears = 9.46073e15;
        }

    }
}
