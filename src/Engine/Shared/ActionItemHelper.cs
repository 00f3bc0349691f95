namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// An action of the actions pane.
    /// </summary>
    public interface IActionItem
    {
        /// <summary>Gets the user interfaces the action is offered in.</summary>
        SupportedUI SupportedUI { get; }
    }

    public static class ActionItemHelper
    {
        /// <summary>Determines whether the action is offered in one of the user interfaces of the mask.</summary>
        public static bool IsSupportedInUI(IActionItem action, SupportedUI mask)
        {
            return (action.SupportedUI & mask) != 0;
        }
    }
}
