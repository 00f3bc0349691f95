namespace Quest.PowerGUI.ViewModel
{
    /// <summary>
    /// The kinds of parameter editors.
    /// </summary>
    public enum CommandParameterType
    {
        String,
        Boolean,
        Switch,
        Enum,
        DateTime,
        SecureString,
        Array,
        /// <summary>
        /// A parameter mapped to the WMI class list for its cmdlet.
        /// </summary>
        WMIClasses
    }
}
