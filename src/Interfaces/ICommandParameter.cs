using System;

namespace Quest.PowerGUI.Interfaces
{
    /// <summary>
    /// The value of a cmdlet or script parameter.
    /// </summary>
    public interface ICommandParameter
    {
        object Value { get; }
        Type SysType { get; }
    }
}
