using System.Collections.Generic;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.ViewModel
{
    /// <summary>
    /// The rows of a result table.
    /// </summary>
    public class ResultDataEntiesViewModel
    {
        /// <summary>Gets the objects a result table carries, or null.</summary>
        public static IList<MonadObject> GetMonadObjects(EnginePartEventArgs ea)
        {
            return ea.Result.Columns[0].ExtendedProperties[MonadShell.MonadObjectsKey] as IList<MonadObject>;
        }
    }
}
