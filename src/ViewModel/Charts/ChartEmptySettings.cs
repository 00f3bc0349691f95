namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A settings object with no chart behind it. The base receives null as its property source.
    /// </summary>
    internal sealed class ChartEmptySettings : ChartSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartEmptySettings"/> class.
        /// </summary>
        internal ChartEmptySettings() : base(null)
        {
        }
    }
}
