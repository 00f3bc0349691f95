/*
 * Picks the doughnut chart type for ChartMapper and lazily yields its settings: chart-wide ones
 * with no axis settings, and, for each definition index, the base class's settings followed by
 * doughnut ones.
 */
using System.Collections.Generic;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A doughnut chart: a ring per object, a slice per dependent variable.
    /// </summary>
    public class DoughnutChartMapper : ChartMapper
    {
        protected override ChartType Kind
        {
            get { return ChartType.DoughnutChart; }
        }

        protected override IEnumerable<ChartSettings> CreateChartSettings(UltraChart chart)
        {
            yield return new ChartSwapRowsAndColumnsSettings(chart);
            yield return new ChartLegendSettings(chart);
            yield return new ChartColorModelSettings(chart);
            yield return new ChartContainerDoughnutSettings(chart);
        }

        protected override IEnumerable<ChartSettings> CreateDefinitionSettings(UltraChart chart, int index)
        {
            foreach (ChartSettings settings in base.CreateDefinitionSettings(chart, index))
                yield return settings;
            // Comes after the inherited settings for the same index; LineChartMapper extends its
            // definition settings the same way.
            yield return new ChartDefinitionDoughnutSettings(chart, index);
        }
    }
}
