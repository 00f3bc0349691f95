using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// One object of a PowerShell result.
    /// </summary>
    public class MonadObject
    {
        public MonadObject(PSObject internalObject)
        {
            InternalObject = internalObject;
            CachedObjectType = new List<string>(internalObject.TypeNames);
        }

        public PSObject InternalObject { get; private set; }

        /// <summary>Gets the type names of the object, most derived first.</summary>
        public List<string> CachedObjectType { get; private set; }

        /// <summary>Gets the object's Name property, or its text when it has none.</summary>
        public string Name
        {
            get { return Convert.ToString(GetProperty<object>("Name") ?? InternalObject); }
        }

        /// <summary>Gets a property value of the object; the default value of T when it has no such property.</summary>
        public T GetProperty<T>(string name)
        {
            PSPropertyInfo property = InternalObject.Properties[name];
            return property == null ? default(T) : (T)property.Value;
        }
    }
}
