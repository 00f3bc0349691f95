using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Tells the parts which action produced a message, and how its output is shown.
    /// </summary>
    public class ActionHostPartEventArg
    {
        private const string ActionDisplayKey = "ActionDisplay_93934408-F39F-4789-9C8D-82DACDCD3943";

        private readonly RequireSelection _requireSelection;
        private readonly DisplayResults _displayResults;

        public ActionHostPartEventArg(NodeScriptItem action)
        {
            _requireSelection = action.RequireSelection;
            _displayResults = action.DisplayResults;
        }

        /// <summary>
        /// Determines whether the message comes from an action whose output is shown as text,
        /// so that the grid and what depends on it stay as they are.
        /// </summary>
        public static bool IsLeaveAsIs(HostPartEventArgs ea)
        {
            ActionHostPartEventArg action = ea.GetData<ActionHostPartEventArg>(ActionDisplayKey);
            return action != null && action._displayResults == DisplayResults.Text;
        }

        /// <summary>Gets the selection that the action producing the message works on.</summary>
        public static RequireSelection GetSelection(HostPartEventArgs ea)
        {
            ActionHostPartEventArg action = ea.GetData<ActionHostPartEventArg>(ActionDisplayKey);
            return action == null ? RequireSelection.Without : action._requireSelection;
        }
    }
}
