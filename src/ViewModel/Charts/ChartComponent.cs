using System.ComponentModel;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Tells that the data of a chart has changed.
    /// </summary>
    public delegate void ChartChangedHandler(ChartComponent chart, ListChangedEventArgs e);

    /// <summary>
    /// The chart handed to the listeners of its changes.
    /// </summary>
    public class ChartComponent
    {
        public ChartComponent(UltraChart chart)
        {
            Chart = chart;
        }

        public UltraChart Chart { get; private set; }
    }
}
