/*
 * Binds a numeric slider with bounds, decimal places and a required number kind, and checks and
 * clamps the value before the base class writes it back.
 */
using ApeCommon.Adapters;
using System;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class SliderBinder : ControlBinder<double>
    {
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public int DecimalPlaces { get; set; }
        public SliderDataType Type { get; set; }
        public SliderBinder(string name, string controlGroup, double value, double minValue, double maxValue, int decimalPlaces, SliderDataType dataType, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, ControlType.Slider, concerningObject, isParent, pInfo, owner)
        {
            MaxValue = maxValue;
            MinValue = minValue;
            DecimalPlaces = decimalPlaces;
            Type = dataType;
        }

        public override void UpdateValue()
        {
            // Enum ToString gives the kind's name, e.g. "Value should be Odd".
            var errorString = "Value should be " + Type;
            // The kind checks run before clamping and throw instead of correcting, e.g. 2.5 fails
            // Integer, 3 fails Even and 4 fails Odd.
            if (Type == SliderDataType.Integer && value % 1 != 0)
            {
                throw new ArgumentException(errorString);
            }
            if (Type == SliderDataType.Even && value % 2 != 0)
            {
                throw new ArgumentException(errorString);
            }
            if (Type == SliderDataType.Odd && value % 2 == 0)
            {
                throw new ArgumentException(errorString);
            }
            // Clamping happens only for a minimum of exactly zero and a positive maximum, e.g.
            // with min 0 and max 10, -1 becomes 0 and 12 becomes 10; other bounds are not enforced
            // here.
            if (MinValue == 0 && value < 0)
            {
                value = 0;
            }
            if (MaxValue > 0 && value > MaxValue)
            {
                value = MaxValue;
            }
            base.UpdateValue();
        }
    }
}
