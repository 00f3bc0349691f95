/*
 * Turns each result object into one table row per chart definition, so the scatter chart gets one
 * point per object and dependent variable. GetRowCountPerObject tells the base mapper how many
 * rows each object takes, and GetRowValues treats its row argument as an index into Definitions,
 * so row must stay below that count. Each row holds the independent variable's number as X, the
 * dependent variable's number as Y, and the dependent variable's name, which groups the points
 * into series. Fits admits an object only if the base check passes and its independent variable is
 * numeric.
 */
using System.Collections.Generic;
using System.Data;
using System.Management.Automation;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A scatter chart: a point per object and dependent variable, with the independent variable's value as X.
    /// The table has a row per point (X, Y, and the dependent variable's name, which groups the points in series).
    /// </summary>
    public class ScatterChartMapper : ChartMapper
    {
        private const string ValueColumn = "Value";
        private const string SeriesColumn = "Variable";

        protected override ChartType Kind
        {
            get { return ChartType.ScatterChart; }
        }

        protected override IEnumerable<ChartSettings> CreateChartSettings(UltraChart chart)
        {
            yield return new ChartLegendSettings(chart);
            yield return AxisSettingsHelper.GetFullAxisSettings(chart.Axis.X, AxisType.X);
            yield return AxisSettingsHelper.GetFullAxisSettings(chart.Axis.Y, AxisType.Y);
            yield return new ChartColorModelSettings(chart);
            yield return new ChartScatterSettings(chart);
        }

        public override int GetRowCountPerObject(ChartDefinitionContainer definitions)
        {
            return definitions.Definitions.Count;
        }

        protected override DataTable CreateScheme(ChartDefinitionContainer definitions)
        {
            DataTable scheme = new DataTable();
            scheme.Columns.Add(definitions.IndependentVariable, typeof(double));
            // A null name makes DataColumnCollection pick a default column name. That keeps Add
            // from throwing a duplicate-name error when the independent variable is itself called
            // "Value" or "Variable".
            scheme.Columns.Add(scheme.Columns.Contains(ValueColumn) ? null : ValueColumn, typeof(double));
            scheme.Columns.Add(scheme.Columns.Contains(SeriesColumn) ? null : SeriesColumn, typeof(string));
            return scheme;
        }

        protected override object[] GetRowValues(PSObject obj, ChartDefinitionContainer definitions, int row)
        {
            // For example, with definitions CPU and Memory, row 1 gives { x, the Memory number,
            // "Memory" }.
            string dependentVariable = definitions.Definitions[row].DependentVariable;
            return new object[] { GetNumber(obj, definitions.IndependentVariable), GetNumber(obj, dependentVariable), dependentVariable };
        }

        protected override bool Fits(PSObject obj, ChartDefinitionContainer definitions)
        {
            return base.Fits(obj, definitions) && IsNumber(obj, definitions.IndependentVariable, definitions.CanUseAnyProperty);
        }
    }
}
