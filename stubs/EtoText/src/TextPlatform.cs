// Stands in for the Eto platform that Rhino brings (Eto.Wpf on Windows, Eto.Mac on macOS): a platform whose
// handlers keep their values (HandlerProxy) and whose windows are shown as text (TextUi).
using System;
using System.Linq;
using System.Linq.Expressions;
using Eto;
using Eto.Forms;

namespace EtoText
{
    /// <summary>The text platform: registers the generic handler for every Eto handler interface.</summary>
    public partial class TextPlatform : Platform
    {
        static readonly object gate = new object();

        public override string ID => "Text";

        public override bool IsDesktop => true;

        public TextPlatform()
        {
            var types = typeof(Widget).Assembly.GetTypes();
            var handlerTypes = types
                .SelectMany(t => t.GetCustomAttributes(typeof(HandlerAttribute), false).OfType<HandlerAttribute>().Select(a => a.Type))
                .Concat(types.Where(t => t.IsInterface && (t.IsPublic || t.IsNestedPublic) && t.Name.StartsWith("I", StringComparison.Ordinal)
                                         && t.Name.EndsWith("Handler", StringComparison.Ordinal)))
                .Where(t => t.IsInterface && !t.IsGenericTypeDefinition)
                .Distinct();
            var create = typeof(HandlerProxy).GetMethod(nameof(HandlerProxy.Create));
            foreach (var type in handlerTypes)
            {
                // a Func<IHandler> as a real platform registers, since Eto casts it back (Platform.Find<T>)
                var body = Expression.Convert(Expression.Call(create, Expression.Constant(type, typeof(Type))), type);
                Add(type, (Func<object>)Expression.Lambda(typeof(Func<>).MakeGenericType(type), body).Compile());
            }
        }

        /// <summary>
        /// Creates the Eto application on the text platform, once; later calls do nothing.
        /// Call it before any Eto widget is made.
        /// </summary>
        public static void Initialize()
        {
            lock (gate)
            {
                if (Application.Instance == null)
                    new Application(new TextPlatform());
                Application.Instance.UIThreadCheckMode = UIThreadCheckMode.None;
            }
        }
    }
}
