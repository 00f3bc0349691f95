using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Creates the charts of the charts view.
    /// </summary>
    public static class ChartCreator
    {
        public static UltraChart Create()
        {
            return new UltraChart();
        }
    }
}
