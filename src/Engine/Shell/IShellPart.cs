using System.Collections.Generic;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// Delivers messages to the host parts.
    /// </summary>
    public interface IMessageDispatcher
    {
        /// <summary>Delivers the message to its target part, or to all parts when it has none.</summary>
        void SendMessage(HostPartEventArgs e);
    }

    /// <summary>
    /// The PowerShell shell part that runs the scripts.
    /// </summary>
    public interface IShellPart : IHostPart
    {
        /// <summary>Runs the script on the input objects and returns its output.</summary>
        IList<MonadObject> Invoke(MonadScriptBlock script, IList<MonadObject> input);

        /// <summary>Gets the metadata of the cmdlets loaded in the shell.</summary>
        IEnumerable<MonadCommandInfo> GetCommands();

        /// <summary>Gets the names of the WMI classes in a WMI namespace.</summary>
        IEnumerable<string> GetWMIClasses(string wmiNamespace);

        /// <summary>Gets the registered snap-ins, and the available modules when includeModules is set.</summary>
        List<SnapinInfo> GetModulesSnapins(bool includeModules, ScriptParameters parameters);

        /// <summary>Loads the snap-ins and modules into the shell.</summary>
        void ConfigureSnapinModule(IEnumerable<SnapinInfo> snapins, ScriptParameters parameters);
    }
}
