using System;

namespace Quest.PowerGUI
{
    /// <summary>
    /// Which result objects an action works on.
    /// </summary>
    public enum RequireSelection
    {
        /// <summary>All the result objects.</summary>
        Without,
        /// <summary>The selected result objects only.</summary>
        With,
        /// <summary>The action's own objects, not the results.</summary>
        Object
    }

    /// <summary>
    /// How the output of an action is shown.
    /// </summary>
    public enum DisplayResults
    {
        Grid,
        GridOrText,
        Text,
        Link
    }

    /// <summary>
    /// The user interfaces an action is offered in.
    /// </summary>
    [Flags]
    public enum SupportedUI
    {
        AdminConsole = 1,
        ScriptEditor = 2,
        All = AdminConsole | ScriptEditor
    }
}
