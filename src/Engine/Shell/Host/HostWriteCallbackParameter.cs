using System;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// The colours of a text that the PowerShell host writes.
    /// </summary>
    public class HostWriteCallbackParameter
    {
        public HostWriteCallbackParameter(ConsoleColor foregroundColor, ConsoleColor backgroundColor)
        {
            ForegroundColor = foregroundColor;
            BackgroundColor = backgroundColor;
        }

        public ConsoleColor ForegroundColor { get; private set; }
        public ConsoleColor BackgroundColor { get; private set; }
    }
}
