using System.Collections.Generic;

namespace Quest.PowerGUI.Interfaces
{
    /// <summary>
    /// The metadata of a cmdlet: its parameters.
    /// </summary>
    public interface ICommandInfo
    {
        IEnumerable<ICommandParameterInfo> Parameters { get; }
    }
}
