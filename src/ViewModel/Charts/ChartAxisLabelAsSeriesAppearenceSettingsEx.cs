/*
 * Provides skip-capable axis settings whose SeriesLabels property wraps the item-label appearance
 * type, ChartAxisLabelAppearanceEx, bound to this object. On a change to item-label visibility,
 * the parent ChartAxisAppearenceSettings is told to call SkipExtent, but only while the axis's
 * series labels are hidden.
 */
using System;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
namespace Quest.PowerGUI.ViewModel.Charts
{
    [CLSCompliant(false)]
    public class ChartAxisLabelAsSeriesAppearenceSettingsEx : ChartSkipLabelsSettings
    {
        #region Ctors

        public ChartAxisLabelAsSeriesAppearenceSettingsEx(AxisAppearance axis, AxisType type,
            ChartAxisAppearenceSettings chartAxisAppearenceSettings)
            : base(axis, type)
        {
            this.chartAxisAppearenceSettings = chartAxisAppearenceSettings;
            // Because the wrapped type is ChartAxisLabelAppearanceEx, SeriesLabels.Visible reads
            // and writes Axis.Labels.Visible, not Axis.Labels.SeriesLabels.Visible.
            SeriesLabels = new ChartAxisLabelAppearanceEx(this);
        }
        #endregion


        #region Base overloads

        public override void OnSettingChanged(SettingChangedArgs e)
        {
            base.OnSettingChanged(e);

            // Example: with series labels hidden, hiding the item labels calls SkipExtent(true)
            // and showing them calls SkipExtent(false). With series labels shown, nothing is
            // passed on.
            if (e.PropertyName == "Axis.Labels.Visible" && ! Axis.Labels.SeriesLabels.Visible)
                chartAxisAppearenceSettings.SkipExtent(!SeriesLabels.Visible);
        }
        #endregion


        #region Properties
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [LocalizableDisplayName("Charts_N_Axis_SeriesLabels")]
        [LocalizableDescription("Charts_D_Axis_SeriesLabels")]
        public ChartAxisLabelAppearanceEx SeriesLabels
        {
            get;
            private set;
        }
        #endregion
        private ChartAxisAppearenceSettings chartAxisAppearenceSettings;
    }
}
