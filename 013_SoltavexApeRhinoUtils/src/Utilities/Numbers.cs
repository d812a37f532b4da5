/*
 * Converts a length from a given unit, millimeters by default, into the model unit system of a
 * document, either the one passed in or the active document. Each unit maps to its size in meters,
 * and the factor between two units is the ratio of their sizes. When source and target units are
 * identical, the value is returned unchanged without any lookup.
 */
using Rhino;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    /// <summary>
    /// Scale Factor for unit systems
    /// </summary>
    public class Numbers
    {
        /// <summary>
        /// Assumes the value is in millimeters and converts it to the active document's model
        /// units.
        /// </summary>
        public static double GetValInRhinoUnitSystem(double value)
        {
            return GetValInRhinoUnitSystem(RhinoDoc.ActiveDoc, value, UnitSystem.Millimeters);
        }


        /// <summary>
        /// Performs the same conversion as the overload that takes a document, but targets
        /// whichever document is active at call time.
        /// </summary>
        public static double GetValInRhinoUnitSystem(double value, UnitSystem inputUnitSystem)
        {
            var toUnitSystem = RhinoDoc.ActiveDoc.ModelUnitSystem;

            // Equal systems return the input directly without looking up any factor.
            if (toUnitSystem == inputUnitSystem)
            {
                return value;
            }

            // For example, 25 millimeters into a meter model is 25 × (0.001 / 1) = 0.025, and 1
            // inch into a millimeter model is 0.0254 / 0.001 = 25.4.
            return value*ScaleFactor(inputUnitSystem, toUnitSystem);
        }

        /// <summary>
        /// Defaults the input unit to millimeters for the given document.
        /// </summary>
        public static double GetValInRhinoUnitSystem(RhinoDoc doc, double value)
        {
            return GetValInRhinoUnitSystem(doc, value, UnitSystem.Millimeters);
        }


        /// <summary>
        /// Reads the target from doc.ModelUnitSystem each time it is called, then scales by the
        /// input's meters per unit divided by the target's.
        /// </summary>
        public static double GetValInRhinoUnitSystem(RhinoDoc doc, double value, UnitSystem inputUnitSystem)
        {
            var toUnitSystem = doc.ModelUnitSystem;

            if (toUnitSystem == inputUnitSystem)
            {
                return value;
            }

            return value*ScaleFactor(inputUnitSystem, toUnitSystem);
        }



        /// <summary>
        /// Returns how many target units make up one source unit. Any unit that matches no case
        /// keeps a size of 1 and is therefore treated like meters.
        /// </summary>
        private static double ScaleFactor(UnitSystem fromUnitSystem, UnitSystem toUnitSystem)
        {
            double convertFrom = 1;
            double convertToSystem = 1;
            // The first switch looks up the source unit's size in meters.
            switch (fromUnitSystem)
            {
                case UnitSystem.Angstroms:
                    convertFrom = ScaleFactorsToMeters.Angstroms;
                    break;

                case UnitSystem.AstronomicalUnits:
                    convertFrom = ScaleFactorsToMeters.Astronomical;
                    break;

                case UnitSystem.Centimeters:
                    convertFrom = ScaleFactorsToMeters.Centimeters;
                    break;

                // A custom unit system gets a fixed size of one meter; no scale is read from the
                // document.
                case UnitSystem.CustomUnitSystem:
                    convertFrom = ScaleFactorsToMeters.CustomUnitSystem;
                    break;

                case UnitSystem.Decimeters:
                    convertFrom = ScaleFactorsToMeters.Decimeters;
                    break;

                
                
                case UnitSystem.Dekameters:
                    convertFrom = ScaleFactorsToMeters.Dekameters;
                    break;

                case UnitSystem.Feet:
                    convertFrom = ScaleFactorsToMeters.Feet;
                    break;

                case UnitSystem.Gigameters:
                    convertFrom = ScaleFactorsToMeters.Gigameters;
                    break;

                case UnitSystem.Hectometers:
                    convertFrom = ScaleFactorsToMeters.Hectometers;
                    break;

                case UnitSystem.Inches:
                    convertFrom = ScaleFactorsToMeters.Inches;
                    break;

                case UnitSystem.Kilometers:
                    convertFrom = ScaleFactorsToMeters.Kilometers;
                    break;

                case UnitSystem.Lightyears:
                    convertFrom = ScaleFactorsToMeters.Lightyears;
                    break;

                case UnitSystem.Megameters:
                    convertFrom = ScaleFactorsToMeters.Megameters;
                    break;

                case UnitSystem.Meters:
                    convertFrom = ScaleFactorsToMeters.Meters;
                    break;

                case UnitSystem.Microinches:
                    convertFrom = ScaleFactorsToMeters.Microinches;
                    break;

                case UnitSystem.Microns:
                    convertFrom = ScaleFactorsToMeters.Microns;
                    break;

                case UnitSystem.Miles:
                    convertFrom = ScaleFactorsToMeters.Miles;
                    break;

                case UnitSystem.Millimeters:
                    convertFrom = ScaleFactorsToMeters.Millimeters;
                    break;

                case UnitSystem.Mils:
                    convertFrom = ScaleFactorsToMeters.Mils;
                    break;

                case UnitSystem.Nanometers:
                    convertFrom = ScaleFactorsToMeters.Nanometers;
                    break;

                case UnitSystem.NauticalMile:
                    convertFrom = ScaleFactorsToMeters.NauticalMile;
                    break;

                // None is also sized at one meter, so unitless values convert as if they were
                // meters.
                case UnitSystem.None:
                    convertFrom = ScaleFactorsToMeters.None;
                    break;

                case UnitSystem.Parsecs:
                    convertFrom = ScaleFactorsToMeters.Parsecs;
                    break;

                case UnitSystem.PrinterPica:
                    convertFrom = ScaleFactorsToMeters.PrinterPica;
                    break;

                case UnitSystem.PrinterPoint:
                    convertFrom = ScaleFactorsToMeters.PrinterPoint;
                    break;

                case UnitSystem.Yards:
                    convertFrom = ScaleFactorsToMeters.Yards;
                    break;

            }
            // Looks up the target the same way, case for case, from the same table.
            switch (toUnitSystem)
            {
                case UnitSystem.Angstroms:
                    convertToSystem = ScaleFactorsToMeters.Angstroms;
                    break;

                case UnitSystem.AstronomicalUnits:
                    convertToSystem = ScaleFactorsToMeters.Astronomical;
                    break;

                case UnitSystem.Centimeters:
                    convertToSystem = ScaleFactorsToMeters.Centimeters;
                    break;

                case UnitSystem.CustomUnitSystem:
                    convertToSystem = ScaleFactorsToMeters.CustomUnitSystem;
                    break;

                case UnitSystem.Decimeters:
                    convertToSystem = ScaleFactorsToMeters.Decimeters;
                    break;



                case UnitSystem.Dekameters:
                    convertToSystem = ScaleFactorsToMeters.Dekameters;
                    break;

                case UnitSystem.Feet:
                    convertToSystem = ScaleFactorsToMeters.Feet;
                    break;

                case UnitSystem.Gigameters:
                    convertToSystem = ScaleFactorsToMeters.Gigameters;
                    break;

                case UnitSystem.Hectometers:
                    convertToSystem = ScaleFactorsToMeters.Hectometers;
                    break;

                case UnitSystem.Inches:
                    convertToSystem = ScaleFactorsToMeters.Inches;
                    break;

                case UnitSystem.Kilometers:
                    convertToSystem = ScaleFactorsToMeters.Kilometers;
                    break;

                case UnitSystem.Lightyears:
                    convertToSystem = ScaleFactorsToMeters.Lightyears;
                    break;

                case UnitSystem.Megameters:
                    convertToSystem = ScaleFactorsToMeters.Megameters;
                    break;

                case UnitSystem.Meters:
                    convertToSystem = ScaleFactorsToMeters.Meters;
                    break;

                case UnitSystem.Microinches:
                    convertToSystem = ScaleFactorsToMeters.Microinches;
                    break;

                case UnitSystem.Microns:
                    convertToSystem = ScaleFactorsToMeters.Microns;
                    break;

                case UnitSystem.Miles:
                    convertToSystem = ScaleFactorsToMeters.Miles;
                    break;

                case UnitSystem.Millimeters:
                    convertToSystem = ScaleFactorsToMeters.Millimeters;
                    break;

                case UnitSystem.Mils:
                    convertToSystem = ScaleFactorsToMeters.Mils;
                    break;

                case UnitSystem.Nanometers:
                    convertToSystem = ScaleFactorsToMeters.Nanometers;
                    break;

                case UnitSystem.NauticalMile:
                    convertToSystem = ScaleFactorsToMeters.NauticalMile;
                    break;

                case UnitSystem.None:
                    convertToSystem = ScaleFactorsToMeters.None;
                    break;

                case UnitSystem.Parsecs:
                    convertToSystem = ScaleFactorsToMeters.Parsecs;
                    break;

                case UnitSystem.PrinterPica:
                    convertToSystem = ScaleFactorsToMeters.PrinterPica;
                    break;

                case UnitSystem.PrinterPoint:
                    convertToSystem = ScaleFactorsToMeters.PrinterPoint;
                    break;

                case UnitSystem.Yards:
                    convertToSystem = ScaleFactorsToMeters.Yards;
                    break;

            }
            // Dividing gives target units per source unit: feet to inches is 0.3048 / 0.0254,
            // which is 12 up to floating rounding.
            return convertFrom/convertToSystem;

        }


        /// <summary>
        /// Holds the size of one of each unit in meters; these constants are the only data the
        /// conversion uses.
        /// </summary>
        private struct ScaleFactorsToMeters
        {
            public const double None = 1.0;
            public const double Angstroms = 1e-10;
            public const double Nanometers = 1e-9;
            public const double Microns = 1e-6;
            public const double Millimeters = 1.0e-3;
            public const double Centimeters = 1.0e-2;
            public const double Decimeters = 1.0e-1;
            public const double Meters = 1.0;
            public const double Dekameters = 10.0;
            public const double Hectometers = 100.0;
            public const double Kilometers = 1000.0;
            public const double Megameters = 1e+6;
            public const double Gigameters = 1e+9;
            /// <summary>
            /// Microinches, mils and inches are built on 0.0254 meters per inch; a mil is a
            /// thousandth of an inch and a microinch a millionth.
            /// </summary>
            public const double Microinches = 2.54e-8;
            public const double Mils = 2.54e-5; //Milli-inch
            public const double Inches = 2.54e-2;
            public const double Feet = 0.3048;
            public const double Yards = 0.9144;
            public const double Miles = 1609.344;
            public const double CustomUnitSystem = 1.0;

            // These are distances defined in printer's terms.
            public const double PrinterPoint = 3.5277777777777776e-4;
            /// <summary>
            /// Printer sizes follow 72 points or 6 picas per inch, that is 0.0254 / 72 and 0.0254 /
            /// 6.
            /// </summary>
            public const double PrinterPica = 4.233333333333333e-3;

            public const double NauticalMile = 1852.0;
            /// <summary>
            /// These astronomical sizes carry only six or seven significant digits, which limits
            /// the precision of conversions through them.
            /// </summary>
            public const double Parsecs = 3.085678e16;
            public const double Astronomical = 1.495979e+11;
            public const double Lightyears = 9.46073e+15;
        }
    }
}
