/*
 * Provides skip-capable series-label settings for one axis. Labels is a
 * ChartAxisSeriesLabelAppearance bound to this object, so the grid edits Axis.Labels.SeriesLabels.
 * When series-label visibility changes while item labels are hidden, the parent
 * ChartAxisAppearenceSettings is told to call SkipExtent.
 */
using System;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
namespace Quest.PowerGUI.ViewModel.Charts
{
    [CLSCompliant(false)]
    public sealed class ChartAxisSeriesAsLabelsSettings : ChartSkipSeriesLabelsSettings
    {
        #region Ctors

        public ChartAxisSeriesAsLabelsSettings(AxisAppearance axis, AxisType type,
            ChartAxisAppearenceSettings chartAxisAppearenceSettings)
            : base(axis, type)
        {
            this.chartAxisAppearenceSettings = chartAxisAppearenceSettings;
            // The appearance object receives this instance, which its SkipValue accessors cast to
            // ChartSkipSeriesLabelsSettings.
            Labels = new ChartAxisSeriesLabelAppearance(this);
        }
        #endregion


        #region Base overloads

        public override void OnSettingChanged(SettingChangedArgs e)
        {
            base.OnSettingChanged(e);

            // Example: with item labels off, hiding the series labels calls SkipExtent(true) and
            // showing them calls SkipExtent(false). With item labels on, nothing is passed on.
            if (e.PropertyName == "Axis.Labels.SeriesLabels.Visible" && !Axis.Labels.Visible)
                chartAxisAppearenceSettings.SkipExtent(!Labels.Visible);
        }
        #endregion


        #region Properties
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [LocalizableDisplayName("Charts_N_Axis_Labels")]
        [LocalizableDescription("Charts_D_Axis_Labels")]
        public ChartAxisSeriesLabelAppearance Labels
        {
            get;
            private set;
        }
        #endregion
        private ChartAxisAppearenceSettings chartAxisAppearenceSettings;
    }
}
