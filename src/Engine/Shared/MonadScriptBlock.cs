using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// A script of a node or an action together with its parameter values.
    /// </summary>
    public class MonadScriptBlock : ICloneable
    {
        private readonly string _script;

        public MonadScriptBlock(string script)
        {
            _script = script;
            Parameters = new List<MonadCommandParameter>();
        }

        public List<MonadCommandParameter> Parameters { get; private set; }

        /// <summary>Gets or sets whether no parameter is prompted.</summary>
        public bool NotPrompted { get; set; }

        /// <summary>Gets the number of lines of the script.</summary>
        public int LinesCount
        {
            get { return _script.Split('\n').Length; }
        }

        /// <summary>Gets the parameters as they follow the command in a script.</summary>
        public string ToHistory()
        {
            return string.Concat(Parameters.Where(p => p.ValueToString(true).Length > 0).Select(p => " -" + p.Name + ":" + p.ValueToString(true)));
        }

        /// <summary>Makes a copy with copies of the parameters.</summary>
        public object Clone()
        {
            MonadScriptBlock copy = (MonadScriptBlock)MemberwiseClone();
            copy.Parameters = Parameters.Select(p => new MonadCommandParameter(p.Name, p.Value, p.TypeName) { Prompted = p.Prompted }).ToList();
            return copy;
        }

        public override string ToString()
        {
            return _script;
        }
    }

    /// <summary>
    /// A script that is a single cmdlet.
    /// </summary>
    public class MonadCommand : MonadScriptBlock
    {
        public MonadCommand(string name)
            : base(name)
        {
        }

        /// <summary>Gets the name of the cmdlet.</summary>
        public string Name
        {
            get { return ToString(); }
        }
    }
}
