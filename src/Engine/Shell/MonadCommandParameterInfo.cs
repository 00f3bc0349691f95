using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// A parameter of a cmdlet or of a prompt, with its stored value.
    /// </summary>
    public class MonadCommandParameterInfo : ICommandParameterInfo
    {
        public MonadCommandParameterInfo(string name, string typeFullName, string helpMessage)
        {
            Name = name;
            Type = typeFullName;
            Description = helpMessage;
        }

        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Description { get; private set; }

        /// <summary>Gets or sets the stored value; null means the default.</summary>
        public MonadCommandParameter ParamValue { get; set; }

        /// <summary>Gets or sets whether the value is asked for when the command runs.</summary>
        public bool Prompted { get; set; }

        ICommandParameter ICommandParameterInfo.CommandParameter
        {
            get { return ParamValue; }
        }
    }
}
