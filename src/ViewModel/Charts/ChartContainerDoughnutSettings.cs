/*
 * Exposes doughnut-chart settings that apply to the whole chart: inner radius, concentric spacing
 * and legend, start angle, the "others" category, and a nested label editor. Every property reads
 * and writes the chart's DoughnutChart appearance, casting it to PieChartAppearance where needed.
 * Setters raise OnSettingChanged only when the stored value changed. StartAngle is the only
 * property whose value is translated: users see it shifted by 270 degrees from what the chart
 * stores, so 0 here is stored as 270.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartContainerDoughnutSettings : ChartSettings
    {
        #region Construction

        public ChartContainerDoughnutSettings(UltraChart propertySource) : base(propertySource)
        {
            // Labels is created once here and bound to this instance and the chart's DoughnutChart
            // appearance, and its setter is private.
            Labels = new ChartPieLabelAppearance(this, PropertySource.DoughnutChart);
            // Assigning through the property stores 270 on the chart, and it raises
            // OnSettingChanged only if the chart held a different angle.
            StartAngle = 0;
        }

        #endregion

        #region PieChart/DoughnutChart Properties

        [LocalizableDisplayName("Charts_N_DoughnutChart_InnerRadius"),
        LocalizableDescription("Charts_D_DoughnutChart_InnerRadius"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"),
        DefaultValue(50), Browsable(true)]
        public int InnerRadius
        {
            get => PropertySource.DoughnutChart.InnerRadius;
            set
            {
                var changed = PropertySource.DoughnutChart.InnerRadius != value;
                PropertySource.DoughnutChart.InnerRadius = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("InnerRadius", value));
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_ConcentricSpacing"),
        LocalizableDescription("Charts_D_DoughnutChart_ConcentricSpacing"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"),
         DefaultValue(0.25d), Browsable(true)]
        public double ConcentricSpacing
        {
            get => ((PieChartAppearance)PropertySource.DoughnutChart).ConcentricSpacing;
            set
            {
                var changed = ((PieChartAppearance)PropertySource.DoughnutChart).ConcentricSpacing != value;
                ((PieChartAppearance)PropertySource.DoughnutChart).ConcentricSpacing = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("ConcentricSpacing", value));
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_ShowConcentricLegend"),
        LocalizableDescription("Charts_D_DoughnutChart_ShowConcentricLegend"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory"),
         DefaultValue(true), Browsable(true)]
        public bool ShowConcentricLegend
        {
            get => ((PieChartAppearance)PropertySource.DoughnutChart).ShowConcentricLegend;
            set
            {
                var changed = ((PieChartAppearance)PropertySource.DoughnutChart).ShowConcentricLegend != value;
                ((PieChartAppearance)PropertySource.DoughnutChart).ShowConcentricLegend = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("ShowConcentricLegend", value));
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_StartAngle"),
        LocalizableDescription("Charts_D_DoughnutChart_StartAngle"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"),
        DefaultValue(0), Browsable(true)]
        public int StartAngle
        {
            get
            {
                // Subtracting 270 undoes the setter's offset, and a negative result wraps by
                // adding 360. For example, stored 10 gives -260, which returns 100; stored 360
                // gives 90.
                var angle = ((PieChartAppearance)PropertySource.DoughnutChart).StartAngle - 270;
                angle = angle >= 0 ? angle : angle + 360;
                return angle;
            }
            set
            {
                // Adding 270 converts to the chart's angle, and results above 360 wrap by
                // subtracting 360. For example, 0 becomes 270, 90 becomes 360 (kept, since the
                // limit is inclusive), and 100 becomes 370, stored as 10.
                var newValue = value + 270;
                newValue = newValue <= 360 ? newValue : newValue - 360;
                var changed = ((PieChartAppearance)PropertySource.DoughnutChart).StartAngle != newValue;
                ((PieChartAppearance)PropertySource.DoughnutChart).StartAngle = newValue;
                // The event carries the value as the user entered it, not the offset angle written
                // to the chart.
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("StartAngle", value));
            }
        }

        #endregion

        #region Doughnut Labels Category
        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_OthersCategoryText"),
        LocalizableDescription("Charts_D_DoughnutChart_Labels_OthersCategoryText"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"),
         DefaultValue("Others"), Browsable(true)]
        public string OthersCategoryText
        {
            get =>  ((PieChartAppearance)PropertySource.DoughnutChart).OthersCategoryText;
            set
            {
                var changed = ((PieChartAppearance)PropertySource.DoughnutChart).OthersCategoryText != value;
                ((PieChartAppearance)PropertySource.DoughnutChart).OthersCategoryText = value;
                // Listeners receive this change under the key DoughnutChart.OtherCategoryText
                // rather than under the property's own name.
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.OtherCategoryText", value));
            }
        }

        /// <summary>
        /// Threshold, declared with a default of 3.0, read and written on the chart's
        /// OthersCategoryPercent.
        /// </summary>
        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_OthersCategoryPercent"),
        LocalizableDescription("Charts_D_DoughnutChart_Labels_OthersCategoryPercent"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"),
         DefaultValue(3.0), Browsable(true)]
        public double OthersCategoryPercent
        {
            get => ((PieChartAppearance)PropertySource.DoughnutChart).OthersCategoryPercent;
            set
            {
                var changed = ((PieChartAppearance)PropertySource.DoughnutChart).OthersCategoryPercent != value;
                ((PieChartAppearance)PropertySource.DoughnutChart).OthersCategoryPercent = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.OthersCategoryPercent", value));
            }
        }
        #endregion

        #region Doughnut Labels Properties
        /// <summary>
        /// NotifyParentProperty(true) tells the property grid that edits made inside the nested
        /// label object count as changes to this property.
        /// </summary>
        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels"),
        LocalizableDescription("Charts_D_DoughnutChart_Labels"), NotifyParentProperty(true),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"), Browsable(true)]
        public ChartPieLabelAppearance Labels { get; private set; }

        #endregion
    }
}
