namespace Quest.PowerGUI.Engine.Shared.CustomIcon
{
    /// <summary>
    /// The sizes an icon is drawn in, in pixels.
    /// </summary>
    public enum IconSize
    {
        Medium = 32
    }
}
