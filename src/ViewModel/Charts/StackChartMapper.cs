using System.Collections.Generic;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A stacked column chart: a column per object, stacking the values of the dependent variables.
    /// </summary>
    public class StackChartMapper : ColumnChartMapper
    {
        protected override ChartType Kind
        {
            get { return ChartType.StackColumnChart; }
        }

        protected override IEnumerable<ChartSettings> CreateChartSettings(UltraChart chart)
        {
            foreach (ChartSettings settings in base.CreateChartSettings(chart))
                yield return settings;
            yield return new ChartStackSettings(chart);
        }
    }
}
