// Stand-in for Windows PowerShell's System.Management.Automation assembly (PSObject and its properties).
// Only the members the view-model library and its callers use; PowerShell itself does not run here.
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Management.Automation
{
    /// <summary>
    /// Wraps a .NET object: its type names are the object's type hierarchy, most derived first,
    /// and its properties are read from the wrapped object.
    /// </summary>
    public class PSObject
    {
        public PSObject(object obj)
        {
            _baseObject = obj;
            TypeNames = new Collection<string>();
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
                TypeNames.Add(t.FullName);
            Properties = new PSPropertyInfoCollection(obj);
        }

        private readonly object _baseObject;

        public object BaseObject
        {
            get { return _baseObject; }
        }

        public Collection<string> TypeNames { get; private set; }

        public PSPropertyInfoCollection Properties { get; private set; }

        public override string ToString()
        {
            return _baseObject.ToString();
        }
    }

    /// <summary>The properties of a wrapped object, looked up by name (case-insensitive).</summary>
    public class PSPropertyInfoCollection
    {
        private readonly object _obj;

        internal PSPropertyInfoCollection(object obj)
        {
            _obj = obj;
        }

        /// <summary>Gets the property with that name, or null.</summary>
        public PSPropertyInfo this[string name]
        {
            get
            {
                PropertyInfo pi = _obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                return pi == null ? null : new PSPropertyInfo(pi.GetValue(_obj, null));
            }
        }
    }

    /// <summary>One property of a wrapped object.</summary>
    public class PSPropertyInfo
    {
        internal PSPropertyInfo(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
