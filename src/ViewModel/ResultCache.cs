using System.Collections.Generic;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.ViewModel
{
    /// <summary>
    /// The objects of the current result.
    /// </summary>
    public class ResultCache
    {
        /// <summary>Gets the type names of one result object, most derived first.</summary>
        public static List<string> GetObjectTypes(IList<MonadObject> objects, int index)
        {
            return objects[index].CachedObjectType;
        }
    }
}
