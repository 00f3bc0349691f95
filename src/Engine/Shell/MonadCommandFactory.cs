using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The metadata of the cmdlets the shell part has loaded, and the special editors of their parameters.
    /// </summary>
    public static class MonadCommandFactory
    {
        private static Dictionary<string, MonadCommandInfo> _commands;

        static MonadCommandFactory()
        {
            CmdletParamCtrls = new Dictionary<string, Dictionary<string, string>>();
            foreach (string cmdlet in new[] { "get-wmiobject", "invoke-wmimethod", "register-wmievent", "remove-wmiobject", "set-wmiinstance" })
            {
                CmdletParamCtrls[cmdlet] = new Dictionary<string, string> { { "class", "CollectionWMIClasses" } };
            }
            WMIClasses = new WMIClassesProvider();
        }

        /// <summary>Gets the editor control names by lower-case cmdlet and parameter names.</summary>
        public static Dictionary<string, Dictionary<string, string>> CmdletParamCtrls { get; private set; }

        public static WMIClassesProvider WMIClasses { get; private set; }

        internal static IShellPart Shell
        {
            get { return HostFactory.GetPartByID(SettingsManager.ID_SHELLPART) as IShellPart; }
        }

        /// <summary>Gets the metadata of a cmdlet, or null when the shell does not know it.</summary>
        public static MonadCommandInfo GetCommand(string name)
        {
            if (_commands == null)
            {
                ImportCommands();
            }
            MonadCommandInfo info;
            _commands.TryGetValue(name, out info);
            return info;
        }

        /// <summary>Reads the cmdlet metadata from the shell part again.</summary>
        internal static void ImportCommands()
        {
            var commands = new Dictionary<string, MonadCommandInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (MonadCommandInfo info in Shell.GetCommands())
            {
                commands[info.Name] = info;
            }
            _commands = commands;
        }
    }

    /// <summary>
    /// The WMI classes of WMI namespaces, as the shell part lists them.
    /// </summary>
    public class WMIClassesProvider
    {
        public IEnumerable<WMIClassInfo> GetClasses(string wmiNamespace)
        {
            return MonadCommandFactory.Shell.GetWMIClasses(wmiNamespace).Select(name => new WMIClassInfo(name));
        }
    }

    public class WMIClassInfo
    {
        public WMIClassInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
