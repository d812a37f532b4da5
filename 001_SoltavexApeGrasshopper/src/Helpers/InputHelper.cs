/*
 * Bridges Ape's hopper input definitions and Grasshopper parameters in both directions.
 * ConvertDefinitionInput turns a GHInputBase into a typed Grasshopper parameter seeded with the
 * input's goo data, naming it and describing slider ranges or value-list choices. ProcessInput and
 * ProcessInputList later carry the values received through those parameters back into the matching
 * GHElement input, wrapping a single value in a list when the input already holds a List<T>.
 * Element input positions and component parameter positions differ by staticInputsCount, which
 * callers pass so data access and messages use the component's numbering. The value-list helpers
 * wrap indices into range and build index-to-name tooltips.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Special;
using Rhino.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Serilog;

namespace Soltavex.Ape.Grasshopper.Helpers
{
    /// <summary>
    /// Extension and static helpers only; the class holds no state, so every method works purely on
    /// the objects passed in.
    /// </summary>
    internal static class InputHelper
    {
        internal static int GetLength(this GHValueListInput input)
        {
            return input.ValueItems.Count;
        }

        /// <summary>
        /// Returns the currently selected value-list item, falling back to the first item when
        /// nothing is selected, and returns null only for an empty list.
        /// </summary>
        internal static GHValueListItem GetSelectedItem(this GHValueListInput input)
        {
            var index = input.GetSelectedItemIndex();
            // An index of -1 means no selection here, so the first item is used rather than
            // indexing with -1.
            if (index == -1)
            {
                if (input.GetLength() == 0)
                    return null;

                index = 0;
            }

            return input.ValueItems[index];
        }

        internal static int ClampInputIndex(this GHValueListInput input, int index)
        {
            return ClampInputIndex(index, input.GetLength());
        }

        /// <summary>
        /// Wraps any integer into 0..length-1, including negatives: with length 3, index 7 gives (1
        /// + 3) % 3 = 1 and index -1 gives (-1 + 3) % 3 = 2. The length must be non-zero, since %
        /// by zero throws DivideByZeroException.
        /// </summary>
        private static int ClampInputIndex(int index, int length)
        {
            // The inner % alone keeps the sign of a negative index, so length is added back before
            // taking the modulus a second time.
            return (index % length + length) % length;
        }

        internal static string GenerateTooltip(this GHValueListInput input)
        {
            return GenerateTooltip(input.Name, input.ValueItems.Select(item => item.Name));
        }

        /// <summary>
        /// Builds a header line, a blank line, then one "index: item" line per entry, numbered from
        /// 0 in enumeration order; for name "Mode" with items A and B the text is "Mode value
        /// list", a blank line, "0: A" and "1: B".
        /// </summary>
        private static string GenerateTooltip(string name, IEnumerable<object> items)
        {
            var builder = new StringBuilder(name + " value list \n\n");
            var index = 0;
            foreach (var item in items)
            {
                builder.AppendLine(String.Format("{0}: {1}", index, item));
                index += 1;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Maps the input's data-type hint to the matching Grasshopper parameter type and seeds it
        /// with the input's goo as persistent data. A null input or an unmatched hint yields null.
        /// Each Cast&lt;&gt; requires every goo to already be of that Grasshopper type, or
        /// enumeration throws InvalidCastException.
        /// </summary>
        public static IGH_Param ConvertDefinitionInput(GHInputBase input)
        {
            IGH_Param param = null;

            // The null-conditional means a null input switches on null, matches no case and falls
            // through to the null return below.
            switch (input?.GetDataType())
            {
                case GHInputDataTypeHint.Double:
                    var numberParam = new Param_Number();
                    numberParam.SetPersistentData(input.GetGooCollection().Cast<GH_Number>());
                    // Only slider inputs get a range description; other number inputs keep the
                    // parameter's default description.
                    if (input is GHSliderInput slider)
                        numberParam.Description = GetSliderDescription(slider);
                    // Integers reuse the "Number" default name, the same as doubles.
                    setDefaultNamebyDataType(input, "Number");
                    param = numberParam;
                    break;
                case GHInputDataTypeHint.Integer:
                    var integerParam = new Param_Integer();
                    integerParam.SetPersistentData(input.GetGooCollection().Cast<GH_Integer>());
                    if (input is GHSliderInput intSlider)
                        integerParam.Description = GetSliderDescription(intSlider);

                    setDefaultNamebyDataType(input, "Number");
                    param = integerParam;
                    break;
                case GHInputDataTypeHint.Boolean:
                    var booleanParam = new Param_Boolean();
                    booleanParam.SetPersistentData(input.GetGooCollection().Cast<GH_Boolean>());
                    setDefaultNamebyDataType(input, "Boolean");
                    param = booleanParam;
                    break;
                case GHInputDataTypeHint.Color:
                    var colorParam = new Param_Colour();
                    colorParam.SetPersistentData(input.GetGooCollection().Cast<GH_Colour>());
                    
                    setDefaultNamebyDataType(input, "Color");
                    param = colorParam;
                    break;
                case GHInputDataTypeHint.Arc:
                    var arcParam = new Param_Arc();
                    arcParam.SetPersistentData(input.GetGooCollection().Cast<GH_Arc>());
                    setDefaultNamebyDataType(input, "Arc");
                    param = arcParam;
                    break;
                case GHInputDataTypeHint.Box:
                    var boxParam = new Param_Box();
                    boxParam.SetPersistentData(input.GetGooCollection().Cast<GH_Box>());
                    setDefaultNamebyDataType(input, "Box");
                    param = boxParam;
                    break;
                case GHInputDataTypeHint.Brep:
                    var brepParam = new Param_Brep();
                    brepParam.SetPersistentData(input.GetGooCollection().Cast<GH_Brep>());
                    setDefaultNamebyDataType(input, "Brep");
                    param = brepParam;
                    break;
                case GHInputDataTypeHint.Circle:
                    var circleParam = new Param_Circle();
                    circleParam.SetPersistentData(input.GetGooCollection().Cast<GH_Circle>());
                    setDefaultNamebyDataType(input, "Circle");
                    param = circleParam;
                    break;
                case GHInputDataTypeHint.Curve:
                    var curveParam = new Param_Curve();
                    curveParam.SetPersistentData(input.GetGooCollection().Cast<GH_Curve>());
                    setDefaultNamebyDataType(input, "Curve");
                    param = curveParam;
                    break;
                case GHInputDataTypeHint.Line:
                    var lineParam = new Param_Line();
                    lineParam.SetPersistentData(input.GetGooCollection().Cast<GH_Line>());
                    setDefaultNamebyDataType(input, "Line");
                    param = lineParam;
                    break;
                case GHInputDataTypeHint.Mesh:
                    var meshParam = new Param_Mesh();
                    meshParam.SetPersistentData(input.GetGooCollection().Cast<GH_Mesh>());
                    setDefaultNamebyDataType(input, "Mesh");
                    param = meshParam;
                    break;
                case GHInputDataTypeHint.Plane:
                    var planeParam = new Param_Plane();
                    planeParam.SetPersistentData(input.GetGooCollection().Cast<GH_Plane>());
                    setDefaultNamebyDataType(input, "Plane");
                    param = planeParam;
                    break;
                case GHInputDataTypeHint.Point:
                    var pointParam = new Param_Point();
                    pointParam.SetPersistentData(input.GetGooCollection().Cast<GH_Point>());
                    setDefaultNamebyDataType(input, "Point");
                    param = pointParam;
                    break;
                case GHInputDataTypeHint.Rectangle:
                    var rectangleParam = new Param_Rectangle();
                    rectangleParam.SetPersistentData(input.GetGooCollection().Cast<GH_Rectangle>());
                    setDefaultNamebyDataType(input, "Rectangle");
                    param = rectangleParam;
                    break;
                case GHInputDataTypeHint.String:
                    var textParam = new Param_String();
                    textParam.SetPersistentData(input.GetGooCollection().Cast<GH_String>());
                    setDefaultNamebyDataType(input, "String");
                    param = textParam;
                    break;
                case GHInputDataTypeHint.Surface:
                    var surfaceParam = new Param_Surface();
                    surfaceParam.SetPersistentData(input.GetGooCollection().Cast<GH_Surface>());
                    setDefaultNamebyDataType(input, "Surface");
                    param = surfaceParam;
                    break;
                case GHInputDataTypeHint.Transform:
                    var transformParam = new Param_Transform();
                    transformParam.SetPersistentData(input.GetGooCollection().Cast<GH_Transform>());
                    setDefaultNamebyDataType(input, "Transform");
                    param = transformParam;
                    break;
                case GHInputDataTypeHint.Vector:
                    var vectorParam = new Param_Vector();
                    vectorParam.SetPersistentData(input.GetGooCollection().Cast<GH_Vector>());
                    setDefaultNamebyDataType(input, "Vector");
                    param = vectorParam;
                    break;
                // The persistent datum is the selected index itself, not the item value, so the
                // downstream integer is resolved back to an item in ProcessInput.
                case GHInputDataTypeHint.ValueList:
                    var valueListParam = new Param_Integer();
                    // The value list (or an Ape Dropdown, which also answers ValueList) is exposed
                    // on the canvas as an integer parameter seeded with the selected index; the
                    // description lists each index and its item name so users know which integer
                    // picks which item.
                    var dropDown = input as GHDropDownInput;
                    valueListParam.SetPersistentData(new object[] { dropDown?.SelectedIndex ?? (input as GHValueListInput).GetSelectedItemIndex() });
                    valueListParam.Description = dropDown != null ? GenerateTooltip(input.Name, dropDown.OptionsList) : (input as GHValueListInput).GenerateTooltip();
                    setDefaultNamebyDataType(input, "ValueList");
                    param = valueListParam;
                    break;
            }

            // The name fix-up below must run after the switch, because each case may have filled
            // an empty input.Name with its default.
            if (param == null)
                return null;

            // The short nickname is the first character of the name; a whitespace-only name, which
            // the default-name step leaves as it is, becomes "_".
            var shortNickName = string.IsNullOrWhiteSpace(input.Name) ? "_" : input.Name[0].ToString();
            param.Access = input.ParamAccess;
            param.Name = input.Name;
            // A global setting chooses between full names and the one-character nickname on the
            // canvas.
            param.NickName = CentralSettings.CanvasFullNames ? param.Name : shortNickName;
            return param;
        }
        
        /// <summary>
        /// Writes back into the definition input, so the default name persists on the input itself
        /// and not only on the generated parameter.
        /// </summary>
        private static void setDefaultNamebyDataType(GHInputBase input, string defaultName)
        {
            if (String.IsNullOrEmpty(input.Name))
                input.Name = defaultName;
        }

        private static string GetSliderDescription(GHSliderInput slider)
        {
            // When GH_NumberSlider is null the type interpolates as an empty string, leaving the
            // rest of the sentence intact.
            return $"Valid values are {slider.GH_NumberSlider?.Slider.Type} " +
                   $"in the range of {slider.MinValue} to {slider.MaxValue}";
        }

        /// <summary>
        /// Copies one goo value received from the component into the element input at index. The
        /// goo's runtime type picks the branch, and goo types with no branch leave the input's
        /// Value unchanged. staticInputsCount is added only to the index shown in error messages.
        /// </summary>
        public static void ProcessInput(GH_Component owner,GHElement concerningElement, object input, int index,
            int staticInputsCount)
        {
            // The input's current Value decides the shape: if it already holds a List<T>, the new
            // single value is stored as a one-element list so the type stays the same.
            bool isListInput = IsList(concerningElement.Inputs[index].Value);
            if (input is GH_Goo<double> doubleGoo)
            {
                // An out-of-range slider value raises an error on the component, yet the value is
                // still assigned on the next line.
                if(concerningElement.Inputs[index] is GHSliderInput slider && doubleGoo.Value < slider.MinValue | doubleGoo.Value > slider.MaxValue)
                    owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"The value {doubleGoo.Value} for input {index+staticInputsCount} is out of the valid range");
                concerningElement.Inputs[index].Value = !isListInput ? doubleGoo.Value : new List<double>(){doubleGoo.Value};
            }
            else if(input is GH_Goo<int> intGoo)
            {
                // Value lists are tested before dropdowns, so an input that matches both goes
                // through the value-list path.
                if (concerningElement.Inputs[index] is GHValueListInput valueList)
                {
                    // Value-list and Ape Dropdown inputs take an integer as a selection index, not
                    // as a value; it is wrapped into range before updating the selection, so any
                    // integer selects some item.
                    valueList.UpdateSelectedItem(valueList.ClampInputIndex(intGoo.Value));
                }
                else if (concerningElement.Inputs[index] is GHDropDownInput dropDown)
                {
                    // The dropdown index is wrapped against the option count with the private
                    // overload, because a dropdown is not a GHValueListInput.
                    dropDown.DropDownComponent.SelectItem(ClampInputIndex(intGoo.Value, dropDown.OptionsList.Count));
                    // SelectedIndex is read back from the dropdown component after selecting, so
                    // it mirrors what the component actually chose and not just the requested
                    // integer.
                    dropDown.SelectedIndex = dropDown.DropDownComponent.GetCurrentIndex();
                }
                else
                {
                    // Plain integer inputs, including integer sliders, get the same range check as
                    // doubles, and the value is stored even when it fails.
                    if(concerningElement.Inputs[index] is GHSliderInput slider && intGoo.Value < slider.MinValue | intGoo.Value > slider.MaxValue)
                        owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            $"The value {intGoo.Value} for input {index+staticInputsCount} is out of the valid range");
                    concerningElement.Inputs[index].Value = !isListInput ? intGoo.Value : new List<int>(){intGoo.Value};
                }
            }
            else if(input is GH_Goo<string> stringGoo)
            {
                concerningElement.Inputs[index].Value = !isListInput ? stringGoo.Value : new List<string>(){stringGoo.Value};
            }
            else if(input is GH_Goo<bool> boolGoo)
            {
                concerningElement.Inputs[index].Value = !isListInput ? boolGoo.Value : new List<bool>(){boolGoo.Value};
            }
            else if(input is GH_Goo<Color> colorGoo)
            {
                concerningElement.Inputs[index].Value = !isListInput ? colorGoo.Value : new List<Color>(){colorGoo.Value};
            }
            else if(input is GH_Goo<DateTime> dateGoo)
            {
                concerningElement.Inputs[index].Value = !isListInput ? dateGoo.Value : new List<DateTime>(){dateGoo.Value};
            }
            else if (input is GH_Arc arc)
            {
                concerningElement.Inputs[index].Value = !isListInput ? arc.Value : new List<Arc>(){arc.Value};
            }
            else if (input is GH_Box box)
            {
                concerningElement.Inputs[index].Value = !isListInput ? box.Value : new List<Box>(){box.Value};
            }
            else if (input is GH_Brep brep)
            {
                concerningElement.Inputs[index].Value = !isListInput ? brep.Value : new List<Brep>(){brep.Value};
            }
            else if (input is GH_Circle circle)
            {
                concerningElement.Inputs[index].Value = !isListInput ? circle.Value : new List<Circle>(){circle.Value};
            }
            else if (input is GH_Curve curve)
            {
                concerningElement.Inputs[index].Value = !isListInput ? curve.Value : new List<Curve>(){curve.Value};
            }
            else if (input is GH_Line line)
            {
                concerningElement.Inputs[index].Value = !isListInput ? line.Value : new List<Line>(){line.Value};
            }
            else if (input is GH_Mesh mesh)
            {
                concerningElement.Inputs[index].Value = !isListInput ? mesh.Value : new List<Mesh>(){mesh.Value};
            }
            else if (input is GH_Plane plane)
            {
                concerningElement.Inputs[index].Value = !isListInput ? plane.Value : new List<Plane>(){plane.Value};
            }
            else if (input is GH_Rectangle rectangle)
            {
                concerningElement.Inputs[index].Value = !isListInput ? rectangle.Value : new List<Rectangle3d>(){rectangle.Value};
            }
            else if (input is GH_Surface surface)
            {
                // A surface goo is stored as the Brep that owns its first face, so surface inputs
                // hold Breps rather than Surface objects.
                concerningElement.Inputs[index].Value = !isListInput ? surface.Value.Faces[0].Brep : new List<Brep>(){surface.Value.Faces[0].Brep};
            }
            else if (input is GH_Point point)
            {
                concerningElement.Inputs[index].Value = !isListInput ? point.Value : new List<Point3d>(){point.Value};
            }
            else if (input is GH_Vector vector)
            {
                concerningElement.Inputs[index].Value = !isListInput ? vector.Value : new List<Vector3d>(){vector.Value};
            }
            else if (input is GH_Transform transform)
            {
                concerningElement.Inputs[index].Value = !isListInput ? transform.Value : new List<Transform>(){transform.Value};
            }
        }
        
        /// <summary>
        /// Reads a whole list for element input index from component parameter index +
        /// staticInputsCount and stores it as a List&lt;T&gt; chosen by the input's data-type hint;
        /// with two static inputs, element input 0 is read from parameter 2. Hints with no case do
        /// nothing.
        /// </summary>
        public static void ProcessInputList(GH_Component owner,IGH_DataAccess dataAccess, GHElement ghElement, int index, int staticInputsCount)
        {
            var accessIndex = index + staticInputsCount;
            switch (ghElement.Inputs[index].GetDataType())
            {
                
                case GHInputDataTypeHint.Double:
                    ExtractAndAssignDataList<double>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Integer:
                    ExtractAndAssignDataList<int>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Boolean:
                    ExtractAndAssignDataList<bool>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Color:
                    ExtractAndAssignDataList<Color>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Arc:
                    ExtractAndAssignDataList<Arc>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Box:
                    ExtractAndAssignDataList<Box>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Brep:
                    ExtractAndAssignDataList<Brep>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Circle:
                    ExtractAndAssignDataList<Circle>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Curve:
                    ExtractAndAssignDataList<Curve>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Line:
                    ExtractAndAssignDataList<Line>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Mesh:
                    ExtractAndAssignDataList<Mesh>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Plane:
                    ExtractAndAssignDataList<Plane>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Point:
                    ExtractAndAssignDataList<Point3d>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Rectangle:
                    ExtractAndAssignDataList<Rectangle3d>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.String:
                    ExtractAndAssignDataList<string>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Surface:
                    ExtractAndAssignDataList<Surface>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Transform:
                    ExtractAndAssignDataList<Transform>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.Vector:
                    ExtractAndAssignDataList<Vector3d>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
                case GHInputDataTypeHint.ValueList:
                    // Value-list selections arrive as a plain list of integers and are stored as
                    // that list, without updating the selection.
                    ExtractAndAssignDataList<Int32>(owner,dataAccess,ghElement, accessIndex, index);
                    break;
            }
        }
        
        /// <summary>
        /// Fills a new List&lt;T&gt; from the component, checks it against slider bounds when the
        /// target is a slider, and replaces the input's Value with that list whatever the check
        /// found.
        /// </summary>
        private static  void ExtractAndAssignDataList<T>(GH_Component owner,IGH_DataAccess dataAccess, GHElement ghElement, int accessIndex, int assignIndex)
        {
            var values = new List<T>();
            dataAccess.GetDataList(accessIndex, values);
            var element = ghElement.Inputs[assignIndex];
            if (element is GHSliderInput slider && values.Select(v => Convert.ToDouble(v)).Where(d=>d < slider.MinValue | d > slider.MaxValue).Any())
                owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Some value(s) for input {assignIndex} where outside of the allowed range");
            // A fresh list is assigned each call, so the input never shares a list with the data
            // access object.
            ghElement.Inputs[assignIndex].Value = values;
        }
        
        /// <summary>
        /// True only when the runtime object is a closed List&lt;T&gt;. Null, arrays, non-generic
        /// lists and other generic IList types all give false, because their generic definition, if
        /// any, is not assignable from List&lt;&gt;.
        /// </summary>
        private static bool IsList(object o)
        {
            if (o == null) 
                return false;

            return o is IList &&
                   o.GetType().IsGenericType &&
                   o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>));
        }
        
        /// <summary>
        /// Looks up a plug-in by a fixed id and asks it for its licence state through a dynamic
        /// call. A missing plug-in gives false, and any exception, including a runtime binder
        /// failure, is logged and also gives false.
        /// </summary>
        internal static bool HasLicense()
        {
            try
            {
                dynamic renderPlug = Rhino.PlugIns.PlugIn.Find(System.Guid.Parse("15608752-1e6b-4673-a6ce-6eb2aff6e09f"));
                if (renderPlug != null)
                {
                    // Being dynamic, this call is bound at run time; if the plug-in has no
                    // matching HasLicense method, the throw lands in the catch below.
                    return renderPlug.HasLicense();
                }

                return false;
            }
            catch (Exception e)
            {
                Log.Error(e,"Output Component Failed to Check License: " + e.Message);
                return false;
            }
        }
    }
}
