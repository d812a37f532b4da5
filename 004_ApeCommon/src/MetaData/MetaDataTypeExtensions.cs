/*
 * Converts between MetaDataType values and the CLR types they stand for, in both directions.
 */
using System;
using System.Drawing;

namespace ApeCommon.MetaData
{
    public static class MetaDataTypeExtensions
    {
        /// <summary>
        /// Returns null for any enum value outside the six handled cases.
        /// </summary>
        public static Type ToType(this MetaDataType dataType)
        {
            Type result = null;
            switch (dataType)
            {
                case MetaDataType.Boolean:
                    result = typeof(bool);
                    break;
                case MetaDataType.DateTime:
                    result = typeof(DateTime);
                    break;
                case MetaDataType.String:
                    result = typeof(string);
                    break;
                case MetaDataType.Integer:
                    result = typeof(int);
                    break;
                case MetaDataType.Double:
                    result = typeof(double);
                    break;
                case MetaDataType.Color:
                    result = typeof(Color);
                    break;
            }

            return result;
        }
        /// <summary>
        /// Matches on the type's full name, so Int16, Int32 and Int64 all map to Integer and any
        /// unlisted type falls back to String. The round trip is lossy: typeof(long) gives Integer,
        /// which ToType turns into int, and typeof(float) gives String.
        /// </summary>
        public static MetaDataType ToMetaDataType(this Type type)
        {
            MetaDataType result = MetaDataType.String;
            switch (type.ToString())
            {
                case "System.Boolean":
                    result = MetaDataType.Boolean;
                    break;
                case "System.Int32":
                case "System.Int16":
                case "System.Int64":
                    result = MetaDataType.Integer;
                    break;
                case "System.Double":
                    result = MetaDataType.Double;
                    break;
                case "System.DateTime":
                    result = MetaDataType.DateTime;
                    break;
                case "System.Drawing.Color":
                    result = MetaDataType.Color;
                    break;
            }
            return result;
        }
    }
}
