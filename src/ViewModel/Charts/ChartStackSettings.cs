/*
 * Adds a single StackStyle setting for stacked charts, forwarding to StackChart.StackStyle on the
 * wrapped UltraChart and raising OnSettingChanged with the name "StackStyle" only when the value
 * actually changed.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public class ChartStackSettings : ChartSettings
    {
        public ChartStackSettings(Infragistics.Win.UltraWinChart.UltraChart propertySource) : base(propertySource)
        {
        }

        [PropertyLocalization(LocalizableAttributes.Category, "Charts_StackCategory")]
        [LocalizableDisplayName("Charts_N_StackChart_StackStyle")]
        [LocalizableDescription("Charts_D_StackChart_StackStyle")]
        [DefaultValue(StackStyle.Normal)]
        [Browsable(true)]
        public StackStyle StackStyle
        {
            get
            {
                return this.PropertySource.StackChart.StackStyle;
            }
            set
            {
                // Compared before the write, so reassigning the current style raises no
                // notification.
                bool changed = this.PropertySource.StackChart.StackStyle != value;
                this.PropertySource.StackChart.StackStyle = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("StackStyle", value));
                }
            }
        }
    }
}
