/*
 * Has the same structure as ChartAxisLabelAppearenceSettings, but derives from
 * ChartSkipLabelsSettings. Labels is a ChartAxisLabelAppearanceEx, so the grid also exposes the
 * skip value. A change to "Axis.Labels.Visible" makes the parent ChartAxisAppearenceSettings call
 * SkipExtent with the inverse of the new visibility.
 */
using System;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
namespace Quest.PowerGUI.ViewModel.Charts
{
    [CLSCompliant(false)]
    public class ChartAxisLabelAppearenceSettingsEx : ChartSkipLabelsSettings
    {
        #region Ctors

        public ChartAxisLabelAppearenceSettingsEx(AxisAppearance axis, AxisType type,
            ChartAxisAppearenceSettings chartAxisAppearenceSettings)
            : base(axis, type)
        {
            this.chartAxisAppearenceSettings = chartAxisAppearenceSettings;
            Labels = new ChartAxisLabelAppearanceEx( this );
        }
        #endregion


        #region Base overloads

        public override void OnSettingChanged(SettingChangedArgs e)
        {
            base.OnSettingChanged(e);

            // Example: turning labels off leads to SkipExtent(true) and turning them back on leads
            // to SkipExtent(false). Other property names are handled by the base override alone.
            if (e.PropertyName == "Axis.Labels.Visible")
                chartAxisAppearenceSettings.SkipExtent(!Labels.Visible);
        }
        #endregion


        #region Properties
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [LocalizableDisplayName("Charts_N_Axis_Labels")]
        [LocalizableDescription("Charts_D_Axis_Labels")]
        public ChartAxisLabelAppearanceEx Labels
        {
            get;
            private set;
        }
        #endregion
        /// <summary>
        /// This field must be non-null, because it is dereferenced on every label visibility
        /// change.
        /// </summary>
        private ChartAxisAppearenceSettings chartAxisAppearenceSettings;
    }
}
