namespace Quest.PowerGUI.Interfaces
{
    /// <summary>
    /// The kinds of log entries.
    /// </summary>
    public enum LogEventType
    {
        Error
    }
}
