namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The update of a link that is applied to all its related nodes at once.
    /// </summary>
    public class UpdateLinkInfo
    {
    }
}
