/*
 * DynamicViewModel keeps named values in a dictionary and offers them three ways: a string
 * indexer, dynamic member access through TryGetMember and TrySetMember, and ICustomTypeDescriptor,
 * which reports each current key as a MyCustomPropertyDescriptor so binding code sees the keys as
 * properties. Every write goes through the indexer, which raises PropertyChanged when the stored
 * reference changes, handing the call to the ISynchronizeInvoke target's thread when that target
 * needs it. VMSingleton gives one shared, lazily created view model that SetNull lets go.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape
{
    public class DynamicViewModel : DynamicObject, ICustomTypeDescriptor, INotifyPropertyChanged, IComponent, IDisposable, IBindableComponent
    {
        private BindingContext bindingContext;
        private ControlBindingsCollection dataBindings;
        private ISite site;
        /// <summary>
        /// Optional target used to raise PropertyChanged on its own thread; null means handlers run
        /// on the thread that set the value.
        /// </summary>
        private ISynchronizeInvoke synchronizeInvoke;

        /// <summary>
        /// Guards the dictionary during indexer reads and writes.
        /// </summary>
        private readonly object thisLock = new object();
        private Dictionary<string, object> dictionary = new Dictionary<string, object>();

        public event EventHandler Disposed;
        public event PropertyChangedEventHandler PropertyChanged;

        public DynamicViewModel(ISynchronizeInvoke value = null)
        {
            synchronizeInvoke = value;
        }

        [Browsable(false)]
        public BindingContext BindingContext
        {
            get
            {
                if (bindingContext == null)
                {
                    // Created on first read, so each view model gets its own context unless one is
                    // assigned.
                    bindingContext = new BindingContext();
                }
                return bindingContext;
            }
            set
            {
                bindingContext = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ControlBindingsCollection DataBindings
        {
            get
            {
                if (dataBindings == null)
                {
                    dataBindings = new ControlBindingsCollection(this);
                }
                return dataBindings;
            }
        }

        /// <summary>
        /// Only raises Disposed; the view model frees nothing itself.
        /// </summary>
        public virtual void Dispose()
        {
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public virtual ISite Site
        {
            get
            {
                return site;
            }
            set
            {
                site = value;
            }
        }

        public object this[string name]
        {
            get
            {
                lock (thisLock)
                {
                    // An unknown name throws KeyNotFoundException, so reading a member that was
                    // never set fails instead of returning null.
                    return dictionary[name];
                }
            }
            set
            {
                object oldValue = null;
                lock (thisLock)
                {
                    if (dictionary.ContainsKey(name))
                    {
                        oldValue = dictionary[name];
                    }
                    dictionary[name] = value;
                }
                // Compares references, outside the lock: storing the same string instance again
                // raises nothing, while storing 5 twice raises twice because each boxed int is a
                // new object. Setting a new name to null raises nothing.
                if (oldValue != value)
                {
                    OnPropertyChanged(name);
                }
            }
        }

        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;

            // Invoke runs the handler on the target's thread and waits for it, so the setter
            // returns only after handlers finish.
            if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.Invoke(handler, new object[] { this, new PropertyChangedEventArgs(name) });
                return;
            }
            handler(this, new PropertyChangedEventArgs(name));
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return dictionary;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetProperties(new Attribute[0]);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<MyCustomPropertyDescriptor> descriptorList = new List<MyCustomPropertyDescriptor>();
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                // One descriptor per key present now, typed from the value's runtime type, or
                // object when the value is null; the attributes argument is not used for
                // filtering. Keys added later need a fresh call to appear.
                descriptorList.Add(new MyCustomPropertyDescriptor(pair.Key, pair.Value?.GetType() ?? typeof(object)));
            }

            PropertyDescriptor[] descriptors = descriptorList.ToArray();
            return new PropertyDescriptorCollection(descriptors);
        }

        /// <summary>
        /// Removes every subscriber, so later changes notify no one until new handlers are added.
        /// </summary>
        public void ResetPropertyChangedEvent()
        {
            PropertyChanged = null;
        }
    }

    /// <summary>
    /// One entry of a DynamicViewModel as a property, read and written through the view model's indexer.
    /// </summary>
    public class MyCustomPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type propertyType;

        /// <summary>
        /// Passes no attributes; the property type is fixed here, so a later value of another type
        /// still reports this one.
        /// </summary>
        public MyCustomPropertyDescriptor(string name, Type type) : base(name, null)
        {
            propertyType = type;
        }

        public override Type ComponentType => typeof(DynamicViewModel);
        public override bool IsReadOnly => false;
        public override Type PropertyType => propertyType;
        public override bool CanResetValue(object component) => false;
        public override object GetValue(object component) => ((DynamicViewModel)component)[Name];
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) => ((DynamicViewModel)component)[Name] = value;
        public override bool ShouldSerializeValue(object component) => false;
    }

    public sealed class VMSingleton : DynamicViewModel
    {
        /// <summary>
        /// Created by the first GetInstance call and kept until SetNull.
        /// </summary>
        private static VMSingleton _instance;

        /// <summary>
        /// Passes no ISynchronizeInvoke, so the shared view model raises changes on the setting
        /// thread.
        /// </summary>
        private VMSingleton() : base()
        {

        }

        /// <summary>
        /// GetInstance method for singleton class.
        /// </summary>
        /// <returns>only one instance of Instance class.</returns>
        public static VMSingleton GetInstance()
        {
            if (_instance == null)
            {
                _instance = new VMSingleton();
            }

            return _instance;
        }

        public static void SetNull()
        {
            // The next GetInstance builds a new, empty view model; references to the old one keep
            // working on it, with its own handlers and values.
            _instance = null;
        }
    }
}
