namespace Quest.PowerGUI
{
    /// <summary>
    /// A part of the main window that shows a pane or the navigation tree.
    /// </summary>
    public interface IViewPart
    {
    }
}
