/*
 * Exposes the column spacing of a column chart as a localized, browsable property. It raises
 * OnSettingChanged only when the stored spacing actually changes.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartColumnSettings : ChartSettings
    {
        #region Construction
        public ChartColumnSettings(UltraChart propertySource) : base(propertySource)
        {
        }
        #endregion

        #region Column Chart Properties

        [LocalizableDisplayName("Charts_N_ColumnChart_ColumnSpacing"),
        LocalizableDescription("Charts_D_ColumnChart_ColumnSpacing"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_ColumnCategory"), Browsable(true)]
        public int ColumnSpacing
        {
            // The cast requires the chart's ColumnChart appearance to be a
            // ColumnChart3DAppearance; any other type throws InvalidCastException on both get and
            // set.
            get => ((ColumnChart3DAppearance)PropertySource.ColumnChart).ColumnSpacing;
            set
            {
                var changed = ((ColumnChart3DAppearance)PropertySource.ColumnChart).ColumnSpacing != value;
                ((ColumnChart3DAppearance)PropertySource.ColumnChart).ColumnSpacing = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("ColumnSpacing", value));
            }
        }
        #endregion
    }
}
