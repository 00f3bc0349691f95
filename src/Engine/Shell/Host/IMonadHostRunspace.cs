using System.Management.Automation.Runspaces;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// A shell part's PowerShell runspace.
    /// </summary>
    public interface IMonadHostRunspace
    {
        Runspace Runspace { get; }
    }

    /// <summary>
    /// Asks the user for the parameters of an action; false when the user cancels.
    /// </summary>
    public delegate bool PromptEventHandler(object sender, NodeScriptItem action, MonadScriptBlock scriptParam, out MonadScriptBlock result);
}
