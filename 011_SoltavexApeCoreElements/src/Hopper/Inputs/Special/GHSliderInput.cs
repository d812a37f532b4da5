/*
 * Connects a Grasshopper number slider to the input base. At construction it records the slider's
 * range and accuracy type, and the slider's current value becomes a double. Assignments are
 * converted to decimal and passed to the slider, then the solution is expired. Range and type are
 * also written and read as extra serialization entries, so a restored input still has them before
 * it is reattached.
 */
using ApeCommon.Adapters;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Soltavex.Ape.Core.Elements.UIAdapters;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Special
{
    [Serializable]
    public class GHSliderInput : GHInputBase
    {
        public GH_NumberSlider GH_NumberSlider
        {
            get
            {
                // This is null when the wrapped object is not a number slider or no component is
                // loaded.
                return GrasshopperComponent as GH_NumberSlider;
            }
        }

        /// <summary>
        /// Both bounds are copied from the slider in Initialize and persisted in GetObjectData.
        /// AssignValue does not check against them.
        /// </summary>
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        /// <summary>
        /// This is set from the slider's accuracy in Initialize or restored from serialization.
        /// Outside this class it can be read but not set.
        /// </summary>
        public SliderDataType SliderDataType { get; private set; }

        public double SliderValue
        {
            get
            {
                // The value is unboxed as a double, matching what GetInitialValue stores.
                return (double)Value;
            }
            set
            {
                Value = value;
            }
        }

        public GHSliderInput(GH_NumberSlider gH_NumberSlider) : base(gH_NumberSlider)
        {
            this.InputType = GHInputDataType.Slider;
            // This replaces the name chosen through GetControlName, preferring ImpliedNickName and
            // falling back to NickName only when that is null.
            this.Name = gH_NumberSlider.ImpliedNickName ?? gH_NumberSlider.NickName;
        }

        /// <summary>
        /// The base constructor has already restored the common entries. This second pass over the
        /// same entries picks up only the three slider keys.
        /// </summary>
        protected GHSliderInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var element = enumerator.Current;
                switch (element.Name)
                {
                    case "MaxValue":
                        MaxValue = info.GetDouble(element.Name);
                        break;
                    case "MinValue":
                        MinValue = info.GetDouble(element.Name);
                        break;
                    case "SliderDataType":
                        this.SliderDataType = CommonUtils.General.GetValue<SliderDataType>(info, element.Name);
                        break;
                }
            }
        }

        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);
            // The base call must run first because GH_NumberSlider reads the stored component.
            var slider = GH_NumberSlider.Slider;
            ParamAccess = GH_NumberSlider.Access;

            MaxValue = decimal.ToDouble(slider.Maximum);
            MinValue = decimal.ToDouble(slider.Minimum);
            SliderDataType = SliderDataType.Unset;

            // Integer, Odd and Even map one-to-one, and every other accuracy becomes Double, so
            // Unset lasts only until the checks below it.
            if (GH_NumberSlider.Slider.Type == GH_SliderAccuracy.Integer)
            {
                this.SliderDataType = SliderDataType.Integer;
                return;
            }
            else if (GH_NumberSlider.Slider.Type == GH_SliderAccuracy.Odd)
            {
                this.SliderDataType = SliderDataType.Odd;
                return;
            }
            else if (GH_NumberSlider.Slider.Type == GH_SliderAccuracy.Even)
            {
                this.SliderDataType = SliderDataType.Even;
                return;
            }
            else 
            {
                this.SliderDataType = SliderDataType.Double;
            }
        }

        protected override string GetControlName(GH_ActiveObject gH_ActiveObject)
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }
            else
            {
                return gH_ActiveObject.NickName;
            }
        }

        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
            try
            {
                
                // Any value Convert can turn into a decimal works, such as a double 3.5 or an int
                // 3. Anything else throws before the slider is touched.
                decimal v = Convert.ToDecimal(val);
                GH_NumberSlider.SetSliderValue(v);
                // Expiring with recompute makes Grasshopper solve again with the new slider value.
                GrasshopperComponent.ExpireSolution(true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();
            // The slider reports a decimal, which is stored as a double so SliderValue can unbox
            // it.
            this.value = decimal.ToDouble(GH_NumberSlider.CurrentValue);
        }

        /// <summary>
        /// This adds the three keys the slider deserialization constructor reads after the base
        /// entries.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("MaxValue", this.MaxValue);
            info.AddValue("MinValue", this.MinValue);
            info.AddValue("SliderDataType", this.SliderDataType);
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            var prop = typeof(GHInputBase).GetProperty("Value");
            // Decimal places come from the live slider, while the range and type come from the
            // recorded fields.
            return new SliderBinder(Name, Group, SliderValue, MinValue, MaxValue, GH_NumberSlider.Slider.DecimalPlaces, SliderDataType, displayOrder, this, IsParent, prop, owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            var cur = SliderValue;
            // The current value is the default answer. For example, from 2.5, entering 4 assigns
            // 4.0 and returns NewValue, while accepting 2.5 returns Default.
            var res = RhinoGet.GetNumber("Enter " + Name + " value", true, ref cur);
            if (res == Result.Cancel) { return CommandLineResult.Cancelled; }

            if (cur != SliderValue)
            {
                SliderValue = cur;
                return CommandLineResult.NewValue;
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Double;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // A slider always yields one GH_Number.
            return new GH_Number[] { new GH_Number(SliderValue) };
        }
    }
}
