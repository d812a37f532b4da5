/*
 * Binds a trigger control that runs a method on the concerning object through reflection, passing
 * the transform of the block instance the adapter is bound to. It keeps a timestamped log of any
 * string the method returns.
 */
using ApeCommon.Adapters;
using Rhino.Geometry;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class SparkBinder : ControlBinder<bool>
    {
        internal MethodInfo MethodInfo { get; private set; }
        public string Log;
        public SparkBinder(string name, string controlGroup, bool value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, MethodInfo methodInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
            MethodInfo = methodInfo;
            IsParent = isParent;
        }
        private Transform GetBoundBlockTransform()
        {
            // Identity is used when the owner is not a GHElementAdapter.
            Transform transform = Transform.Identity;
            if (owner is GHElementAdapter adapter)
            {
                transform = adapter.ReferencedObject.InstanceXform;
            }
            return transform;
        }
        public override void UpdateValue()
        {
            if (NeedsUpdate)
            {
                // The method runs once per pending change, and its result replaces Log even when
                // that result produces no text.
                var result = MethodInfo.Invoke(ConcerningObject, new object[] { GetBoundBlockTransform() });
                Log = BuildLog(result);
                NeedsUpdate = false;
            }
        }

        private string BuildLog(object result)
        {
            if(result == null)
                return string.Empty;
            // Only string results are logged: "[time]", a newline, the text with a line ending,
            // then one more newline. Null and other results give an empty log.
            if(result is string res)
            {
                var log = new StringBuilder();
                log.Append("[");
                log.Append(DateTime.Now);
                log.Append("]");
                log.Append("\n");
                log.AppendLine(res);
                log.Append("\n");
                return log.ToString();
            }
            return string.Empty;
        }
    }
}
