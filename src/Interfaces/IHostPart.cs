using System;

namespace Quest.PowerGUI.Interfaces
{
    /// <summary>
    /// A part of the application's host that sends and receives messages.
    /// </summary>
    public interface IHostPart
    {
        Guid ID { get; }
    }
}
