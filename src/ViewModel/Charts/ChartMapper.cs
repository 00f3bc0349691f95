using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// A kind of chart: how the property values of the objects fill the chart's data table, and which
    /// settings the chart offers. Unless a kind says otherwise, the table has one row per object: the value
    /// of the independent variable as the row's label, then one number column per dependent variable.
    /// </summary>
    public abstract class ChartMapper
    {
        #region Kind

        /// <summary>
        /// The chart type that ResetChartAndApplyInitialSettings sets on the chart.
        /// </summary>
        protected abstract ChartType Kind { get; }

        /// <summary>
        /// Whether the chart swaps the table's rows and columns when it shows one series per dependent variable.
        /// </summary>
        public virtual bool SwapRowsAndColumnsDefault
        {
            get { return false; }
        }

        /// <summary>
        /// The colour model with one series per dependent variable: the palette of the definitions.
        /// </summary>
        public virtual ColorModels DefaultColorModel
        {
            get { return ColorModels.CustomLinear; }
        }

        /// <summary>
        /// The colour model with rows and columns swapped the other way: one series per object.
        /// </summary>
        public virtual ColorModels SwapColorModel
        {
            get { return ColorModels.PureRandom; }
        }

        /// <summary>
        /// Whether the settings of each dependent variable apply to the chart as it is first shown.
        /// </summary>
        public virtual bool ByDefaultDefinitionsIsRelevant
        {
            get { return true; }
        }

        /// <summary>
        /// Two mappers are equal when they have the same runtime type; their state is not compared.
        /// Throws when either one is null.
        /// </summary>
        public static bool IsEquals(ChartMapper x, ChartMapper y)
        {
            return x.GetType() == y.GetType();
        }

        #endregion

        #region Chart

        /// <summary>
        /// Clears the chart: no data, and the look of a new chart.
        /// </summary>
        public static void ResetChart(UltraChart chart)
        {
            // Detaching the source and rebinding clears the old data out of the chart before its
            // look is reset.
            chart.DataSource = null;
            chart.DataBind();
            chart.LineChart.LineAppearances.Clear();
            // A fresh chart saved as a preset carries the default look. Loading that preset here
            // restores every setting a preset covers.
            using (UltraChart blank = new UltraChart())
            using (MemoryStream defaults = new MemoryStream())
            {
                blank.SavePreset(defaults, string.Empty, string.Empty, WinChartHelper.PresetType.All);
                // Rewind so LoadPreset reads what SavePreset has just written.
                defaults.Position = 0;
                chart.LoadPreset(new StreamReader(defaults), false);
            }
        }

        /// <summary>
        /// The reset must run first. Loading the blank preset would otherwise overwrite the chart
        /// type, swap and colour model set after it.
        /// </summary>
        public void ResetChartAndApplyInitialSettings(UltraChart chart)
        {
            ResetChart(chart);
            chart.ChartType = Kind;
            chart.Data.SwapRowsAndColumns = SwapRowsAndColumnsDefault;
            chart.ColorModel.ModelStyle = DefaultColorModel;
        }

        /// <summary>
        /// Gives the definitions new settings that edit the chart: the chart-wide ones to the container,
        /// and each dependent variable its own.
        /// </summary>
        public void BuildChartSettings(ChartDefinitionContainer definitions, UltraChart chart)
        {
            // Old settings are dropped first, so calling this again does not add a second set to
            // each definition.
            foreach (ChartDefinition def in definitions.AllChartDefinitions)
                def.ClearSettings();
            foreach (ChartSettings settings in CreateChartSettings(chart))
                definitions.AddSettings(settings);
            // The index is the definition's position in Definitions, which is also the order of
            // the number columns in the table.
            for (int i = 0; i < definitions.Definitions.Count; i++)
            {
                foreach (ChartSettings settings in CreateDefinitionSettings(chart, i))
                    definitions.Definitions[i].AddSettings(settings);
            }
        }

        protected abstract IEnumerable<ChartSettings> CreateChartSettings(UltraChart chart);

        /// <summary>
        /// By default each dependent variable gets a colour setting; a kind may yield more.
        /// </summary>
        protected virtual IEnumerable<ChartSettings> CreateDefinitionSettings(UltraChart chart, int index)
        {
            yield return new ChartDefinitionColorSettings(index, chart);
        }

        /// <summary>
        /// The settings of an axis that shows one label per object (and skips labels on demand),
        /// and of the axis of values.
        /// </summary>
        protected static IEnumerable<ChartSettings> CreateAxesSettings(UltraChart chart)
        {
            // One appearance object backs both the tick-mark and the label settings, so both edit
            // the same X axis appearance.
            ChartAxisAppearenceSettings appearance = new ChartAxisAppearenceSettings(chart.Axis.X, AxisType.X);
            ChartSettings labels = new ChartAxisLabelAppearenceSettingsEx(chart.Axis.X, AxisType.X, appearance);
            yield return ChartSettings.DecorateSettings(ChartSettings.DecorateSettings(new ChartAxisTickMarkSettings(chart.Axis.X, AxisType.X), appearance), labels);
            yield return AxisSettingsHelper.GetFullAxisSettings(chart.Axis.Y, AxisType.Y);
        }

        #endregion

        #region Data

        /// <summary>
        /// Builds the chart's settings and data table; false when an object lacks a variable of the chart.
        /// </summary>
        public bool CreateChart(ChartDefinitionContainer definitions, IList<PSObject> data, UltraChart chart, out DataTable scheme)
        {
            scheme = null;
            // Every object is checked before anything is built. On false, neither the definitions'
            // settings nor the chart are touched, and scheme stays null. An empty list passes and
            // gives an empty table.
            if (data.Any(obj => !Fits(obj, definitions)))
                return false;
            BuildChartSettings(definitions, chart);
            scheme = CreateScheme(definitions);
            for (int i = 0; i < data.Count; i++)
                AddPSObjectData(data[i], scheme, definitions, i);
            return true;
        }

        /// <summary>
        /// Rows per object. The rows of object index start at index times this count; with 2 rows,
        /// object 3 fills rows 6 and 7.
        /// </summary>
        public virtual int GetRowCountPerObject(ChartDefinitionContainer definitions)
        {
            return 1;
        }

        public void AddPSObjectData(PSObject obj, DataTable scheme, ChartDefinitionContainer definitions, int index)
        {
            int count = GetRowCountPerObject(definitions);
            for (int i = 0; i < count; i++)
            {
                DataRow row = scheme.NewRow();
                row.ItemArray = GetRowValues(obj, definitions, i);
                // Inserting rather than appending keeps the rows in object order when an object is
                // added in the middle. Rows of later objects move down by count.
                scheme.Rows.InsertAt(row, index * count + i);
            }
        }

        public void ChangePSObject(PSObject obj, DataTable scheme, ChartDefinitionContainer definitions, int index)
        {
            // There is nothing to change before a chart has been created.
            if (scheme == null)
                return;
            int count = GetRowCountPerObject(definitions);
            for (int i = 0; i < count; i++)
                scheme.Rows[index * count + i].ItemArray = GetRowValues(obj, definitions, i);
        }

        public void RemovePSObjectData(DataTable scheme, ChartDefinitionContainer definitions, int index)
        {
            if (scheme == null)
                return;
            int count = GetRowCountPerObject(definitions);
            for (int i = 0; i < count; i++)
                scheme.Rows.RemoveAt(index * count);
        }

        /// <summary>
        /// Column names are the variable names. The independent variable must differ from every
        /// dependent one, and dependent ones must be distinct, because DataColumnCollection rejects
        /// duplicate names.
        /// </summary>
        protected virtual DataTable CreateScheme(ChartDefinitionContainer definitions)
        {
            DataTable scheme = new DataTable();
            scheme.Columns.Add(definitions.IndependentVariable, typeof(string));
            foreach (ChartDefinition def in definitions.Definitions)
                scheme.Columns.Add(def.DependentVariable, typeof(double));
            return scheme;
        }

        /// <summary>
        /// The values of one of the rows of an object.
        /// </summary>
        protected virtual object[] GetRowValues(PSObject obj, ChartDefinitionContainer definitions, int row)
        {
            PSPropertyInfo label = obj.Properties[definitions.IndependentVariable];
            // A missing property or a null value gives DBNull rather than a label.
            object text = label == null || label.Value == null ? (object)DBNull.Value : label.Value.ToString();
            return new[] { text }.Concat(definitions.Definitions.Select(def => GetNumber(obj, def.DependentVariable))).ToArray();
        }

        /// <summary>
        /// Whether the object has the chart's variables, with numbers in the dependent ones
        /// unless the chart may use any property.
        /// </summary>
        protected virtual bool Fits(PSObject obj, ChartDefinitionContainer definitions)
        {
            // The independent variable only has to exist; its value may be of any type or null.
            return obj.Properties[definitions.IndependentVariable] != null
                && definitions.Definitions.All(def => IsNumber(obj, def.DependentVariable, definitions.CanUseAnyProperty));
        }

        protected static bool IsNumber(PSObject obj, string property, bool anyType)
        {
            PSPropertyInfo info = obj.Properties[property];
            if (info == null)
                return false;
            // A null value counts as a number; GetNumber later turns it into DBNull.
            if (anyType || info.Value == null)
                return true;
            TypeCode code = Type.GetTypeCode(info.Value.GetType());
            // This TypeCode range covers the integral types, Single, Double and Decimal. Boolean,
            // Char, DateTime and String fall outside it.
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        /// <summary>
        /// The value of a property as a number; DBNull when it has none.
        /// </summary>
        protected static object GetNumber(PSObject obj, string property)
        {
            PSPropertyInfo info = obj.Properties[property];
            double number;
            // Going through an invariant string lets numeric strings count too: "2.5" gives 2.5,
            // while "2,5" or "True" give DBNull. With any property allowed, whatever does not
            // parse becomes an empty cell.
            if (info != null && info.Value != null
                && double.TryParse(Convert.ToString(info.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            return DBNull.Value;
        }

        #endregion
    }
}
