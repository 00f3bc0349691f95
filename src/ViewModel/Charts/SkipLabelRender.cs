using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Infragistics.UltraChart.Resources;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Tells where the labels of one kind (item labels or series labels) come from in a chart's data table:
    /// series labels are the texts of the rows' first column, item labels the names of the other columns,
    /// and the other way round while the chart swaps rows and columns.
    /// </summary>
    public class SkipDescriptionBase
    {
        private readonly UltraChart chart;
        private readonly bool itemLabels;

        private SkipDescriptionBase(UltraChart chart, bool itemLabels)
        {
            this.chart = chart;
            this.itemLabels = itemLabels;
        }

        public static SkipDescriptionBase GetLabelSkipDescription(UltraChart chart)
        {
            return new SkipDescriptionBase(chart, true);
        }

        public static SkipDescriptionBase GetSeriesSkipDescription(UltraChart chart)
        {
            return new SkipDescriptionBase(chart, false);
        }

        /// <summary>
        /// Position of the label among the chart's labels of this kind, or -1.
        /// </summary>
        public int IndexOf(string label)
        {
            DataTable data = chart.DataSource as DataTable;
            if (data == null)
                return -1;
            List<string> labels = new List<string>();
            if (itemLabels == chart.Data.SwapRowsAndColumns)
            {
                foreach (DataRow row in data.Rows)
                    labels.Add(Convert.ToString(row[0]));
            }
            else
            {
                for (int i = 1; i < data.Columns.Count; i++)
                    labels.Add(data.Columns[i].ColumnName);
            }
            return labels.IndexOf(label);
        }
    }

    /// <summary>
    /// Label renderer of UltraChart.LabelHash that draws only every n-th label of one kind
    /// (or skips every n-th): the others get an empty text.
    /// </summary>
    [CLSCompliant(false)]
    public class SkipLabelRender : IRenderLabel
    {
        private readonly uint skipValue;
        private readonly SkipType skipType;
        private readonly SkipDescriptionBase description;
        private readonly string labelKey;

        /// <param name="chart">The chart whose labels are drawn; its labels are found through description.</param>
        /// <param name="labelKey">The context key of the label text: "ITEM_LABEL" or "SERIES_LABEL".</param>
        public SkipLabelRender(UltraChart chart, uint skipValue, SkipType skipType, SkipDescriptionBase description, string labelKey)
        {
            this.skipValue = skipValue;
            this.skipType = skipType;
            this.description = description;
            this.labelKey = labelKey;
        }

        public string ToString(Hashtable context)
        {
            string label = Convert.ToString(context[labelKey]);
            int index = description.IndexOf(label);
            if (index < 0)
                return label;
            bool draw = skipType == SkipType.DrawEveryIndex ? index % skipValue == 0 : (index + 1) % skipValue != 0;
            return draw ? label : string.Empty;
        }
    }
}
