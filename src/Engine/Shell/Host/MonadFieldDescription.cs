using System.Management.Automation;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// A field the PowerShell host prompts for.
    /// </summary>
    public class MonadFieldDescription
    {
        private readonly PSObject _defaultValue;

        public MonadFieldDescription(string name, string parameterTypeFullName, string helpMessage, PSObject defaultValue)
        {
            Name = name;
            ParameterTypeFullName = parameterTypeFullName;
            HelpMessage = helpMessage;
            _defaultValue = defaultValue;
        }

        public string Name { get; private set; }
        public string ParameterTypeFullName { get; private set; }
        public string HelpMessage { get; private set; }

        /// <summary>Gets the default value, or null when the field has none.</summary>
        public PSObject GetDefaultValue()
        {
            return _defaultValue;
        }
    }
}
