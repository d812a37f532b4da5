// Stands in for the handlers of an Eto platform (Eto.Wpf/Eto.Mac in Rhino): one generic handler for every
// Eto handler interface, made with a RealProxy. Property setters keep the value, getters give it back (or a
// plain default), void methods do nothing; the few members that matter (showing windows, message boxes,
// file dialogs, Application.Invoke, image and font creation) are handled in TextUi and HandlerBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Eto;

namespace EtoText
{
    /// <summary>The generic handler behind every Eto widget of the text platform.</summary>
    public partial class HandlerProxy : RealProxy, IRemotingTypeInfo
    {
        readonly Type handlerType;
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        HandlerProxy(Type handlerType) : base(handlerType)
        {
            this.handlerType = handlerType;
        }

        /// <summary>Creates a handler implementing the given handler interface.</summary>
        public static object Create(Type handlerType) => new HandlerProxy(handlerType).GetTransparentProxy();

        /// <summary>The proxy behind a handler object made by <see cref="Create"/>, or null.</summary>
        public static HandlerProxy Of(object handler)
            => handler != null && RemotingServices.IsTransparentProxy(handler) ? RemotingServices.GetRealProxy(handler) as HandlerProxy : null;

        /// <summary>The proxy behind a widget's handler, or null.</summary>
        public static HandlerProxy Of(Widget widget) => widget == null || widget.IsDisposed ? null : Of(widget.Handler);

        public Type HandlerType => handlerType;

        public Widget Widget => Get("Widget") as Widget;

        /// <summary>True once a value was set for the property.</summary>
        public bool Has(string name) => values.ContainsKey(name);

        /// <summary>The stored value of a property, or null.</summary>
        public object Get(string name) => values.TryGetValue(name, out var v) ? v : null;

        /// <summary>Stores a value without the change events that a property set raises.</summary>
        public void Put(string name, object value) => values[name] = value;

        public T Get<T>(string name, T fallback) => values.TryGetValue(name, out var v) && v is T t ? t : fallback;

        string IRemotingTypeInfo.TypeName
        {
            get => handlerType.FullName;
            set { }
        }

        bool IRemotingTypeInfo.CanCastTo(Type fromType, object o) => fromType.IsAssignableFrom(handlerType);

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var args = call.Args;
            try
            {
                var result = Call((MethodInfo)call.MethodBase, args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        object Call(MethodInfo method, object[] args)
        {
            var name = method.Name;
            if (method.DeclaringType == typeof(object))
            {
                switch (name)
                {
                    case nameof(Equals): return ReferenceEquals(GetTransparentProxy(), args[0]);
                    case nameof(GetHashCode): return RuntimeHelpers.GetHashCode(this);
                    case nameof(ToString): return handlerType.FullName;
                    case nameof(GetType): return handlerType;
                }
            }
            if (HandlerBehaviour.TryCall(this, method, args, out var special))
                return special;
            if (name.StartsWith("get_", StringComparison.Ordinal) && args.Length == 0)
            {
                var prop = name.Substring(4);
                return values.TryGetValue(prop, out var v) ? Convert(v, method.ReturnType) : DefaultOf(prop, method.ReturnType);
            }
            if (name.StartsWith("set_", StringComparison.Ordinal) && args.Length == 1)
            {
                Set(name.Substring(4), args[0], method.GetParameters()[0].ParameterType);
                return null;
            }
            if (name == "Create")
            {
                // constructors of handlers: keep the arguments by parameter name (width, height, size, family, controller...)
                var ps = method.GetParameters();
                for (int i = 0; i < ps.Length && i < args.Length; i++)
                    values[ps[i].Name] = args[i];
            }
            return DefaultOf(name, method.ReturnType);
        }

        /// <summary>Sets a property as the widget's code does, raising its change event when the value changes.</summary>
        public void Set(string prop, object value, Type type)
        {
            var old = values.TryGetValue(prop, out var v) ? v : DefaultOf(prop, type);
            values[prop] = value;
            if (!Equals(old, value))
                HandlerBehaviour.Changed(this, prop, old, value);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value) || type == typeof(void))
                return value;
            try
            {
                var target = Nullable.GetUnderlyingType(type) ?? type;
                if (target.IsEnum)
                    return Enum.ToObject(target, value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return DefaultOf(null, type);
        }

        /// <summary>The value of a property never set: true for Enabled/Visible-like flags, -1 for indexes, empty text and lists.</summary>
        public static object DefaultOf(string name, Type type)
        {
            if (type == typeof(void))
                return null;
            switch (name)
            {
                case "Enabled":
                case "Visible":
                case "TabStop":
                case "RecurseToChildren":
                case "Closeable":
                case "Resizable":
                case "Minimizable":
                case "Maximizable":
                case "ShowInTaskbar":
                case "ShowBorder":
                case "ShowHeader":
                case "Sortable":
                case "AutoSize":
                    if (type == typeof(bool)) return true;
                    break;
                case "Checked":
                    if (type == typeof(bool?)) return false;
                    break;
                case "SelectedIndex":
                case "SelectedRow":
                    if (type == typeof(int)) return -1;
                    break;
                case "MaxValue":
                case "MaximumValue":
                    if (type == typeof(double)) return double.MaxValue;
                    if (type == typeof(int)) return 100;
                    break;
                case "MinValue":
                case "MinimumValue":
                    if (type == typeof(double)) return double.MinValue;
                    break;
                case "Increment":
                case "TickFrequency":
                    if (type == typeof(double)) return 1.0;
                    if (type == typeof(int)) return 1;
                    break;
                case "Opacity":
                    if (type == typeof(double)) return 1.0;
                    break;
                case "ID":
                case "DataStore": // null until set: lists fill in their default items then (EnumDropDown)
                    return null;
            }
            if (type == typeof(string))
                return "";
            if (type == typeof(Task))
                return Task.FromResult(true);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var arg = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(arg).Invoke(null, new[] { DefaultOf(null, arg) });
            }
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.IsInterface && typeof(IEnumerable).IsAssignableFrom(type)
                && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return Array.CreateInstance(type.GetGenericArguments()[0], 0);
            if (type == typeof(IEnumerable))
                return new object[0];
            return null;
        }
    }
}
