using System.Collections.Generic;
using System.Linq;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The metadata of a cmdlet, or of the fields a prompt asks for.
    /// </summary>
    public class MonadCommandInfo : ICommandInfo
    {
        private readonly MonadCommandParameterInfo[] _parameters;

        /// <remarks>The flag and the two objects tell the command's kind and origin; the view model reads neither.</remarks>
        public MonadCommandInfo(bool isCmdlet, string name, object snapin, object helpInfo, MonadCommandParameterInfo[] parameters)
        {
            Name = name;
            _parameters = parameters;
            NeedSortParams = true;
        }

        public string Name { get; private set; }

        /// <summary>Gets or sets whether the parameters are listed by name rather than in their own order.</summary>
        public bool NeedSortParams { get; set; }

        public IEnumerable<ICommandParameterInfo> Parameters
        {
            get { return NeedSortParams ? _parameters.OrderBy(p => p.Name) : (IEnumerable<ICommandParameterInfo>)_parameters; }
        }
    }
}
