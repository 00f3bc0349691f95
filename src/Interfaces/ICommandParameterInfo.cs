namespace Quest.PowerGUI.Interfaces
{
    /// <summary>
    /// The metadata of a cmdlet or script parameter.
    /// </summary>
    public interface ICommandParameterInfo
    {
        string Name { get; }

        /// <summary>Gets the full name of the parameter's type.</summary>
        string Type { get; }

        string Description { get; }

        /// <summary>Gets the stored value; null means the default.</summary>
        ICommandParameter CommandParameter { get; }
    }
}
