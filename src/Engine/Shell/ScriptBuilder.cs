using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// A pipeline element that filters the objects of a node, such as a where clause.
    /// </summary>
    public class MonadFilter
    {
        public MonadFilter(string script)
        {
            Script = script;
        }

        public string Script { get; private set; }
    }

    /// <summary>
    /// Builds the scripts of nodes.
    /// </summary>
    public static class ScriptBuilder
    {
        /// <summary>Joins the filters of a node into one pipeline.</summary>
        public static MonadFilter BuildFilter(IList<MonadFilter> filters)
        {
            return new MonadFilter(string.Join(" | ", filters.Select(filter => filter.Script).Where(script => !string.IsNullOrEmpty(script))));
        }
    }
}
