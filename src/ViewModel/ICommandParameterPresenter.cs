namespace Quest.PowerGUI.ViewModel
{
    /// <summary>
    /// The editor of a parameter value in the parameter prompt.
    /// </summary>
    public interface ICommandParameterPresenter
    {
    }
}
