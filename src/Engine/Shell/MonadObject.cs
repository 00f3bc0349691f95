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
    }
}
