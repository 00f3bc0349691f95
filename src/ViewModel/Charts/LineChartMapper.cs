using System.Collections.Generic;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A line chart. The chart draws each row as a line, so rows and columns are swapped by default:
    /// one line per dependent variable, one point per object.
    /// </summary>
    public class LineChartMapper : ChartMapper
    {
        protected override ChartType Kind
        {
            get { return ChartType.LineChart; }
        }

        public override bool SwapRowsAndColumnsDefault
        {
            get { return true; }
        }

        protected override IEnumerable<ChartSettings> CreateChartSettings(UltraChart chart)
        {
            yield return new ChartSwapRowsAndColumnsSettings(chart);
            yield return new ChartLegendSettings(chart);
            foreach (ChartSettings axis in CreateAxesSettings(chart))
                yield return axis;
            yield return new ChartContainerLineSettings(chart);
        }

        protected override IEnumerable<ChartSettings> CreateDefinitionSettings(UltraChart chart, int index)
        {
            foreach (ChartSettings settings in base.CreateDefinitionSettings(chart, index))
                yield return settings;
            yield return new ChartDefinitionLineSettings(chart.LineChart.LineAppearances, index);
        }
    }
}
