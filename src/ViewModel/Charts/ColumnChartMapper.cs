/*
 * Picks the column chart type for ChartMapper and lazily yields the settings objects built for a
 * chart: row and column swap, legend, axes, color model and columns.
 */
using System.Collections.Generic;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A column chart: a group of columns per object, one column per dependent variable.
    /// </summary>
    public class ColumnChartMapper : ChartMapper
    {
        protected override ChartType Kind
        {
            get { return ChartType.ColumnChart; }
        }

        protected override IEnumerable<ChartSettings> CreateChartSettings(UltraChart chart)
        {
            yield return new ChartSwapRowsAndColumnsSettings(chart);
            yield return new ChartLegendSettings(chart);
            // StackChartMapper reuses this whole sequence and appends its stack settings after it.
            foreach (ChartSettings axis in CreateAxesSettings(chart))
                yield return axis;
            yield return new ChartColorModelSettings(chart);
            yield return new ChartColumnSettings(chart);
        }
    }
}
