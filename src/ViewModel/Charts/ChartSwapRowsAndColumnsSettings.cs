/*
 * Adds the SwapRowsAndColumns data setting, forwarding to Data.SwapRowsAndColumns on the wrapped
 * UltraChart.
 */
using System.ComponentModel;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartSwapRowsAndColumnsSettings : ChartSettings
    {
        public ChartSwapRowsAndColumnsSettings(Infragistics.Win.UltraWinChart.UltraChart propertySource) : base(propertySource)
        {
        }

        [LocalizableDisplayName("Charts_N_Data_SwapRowsAndColumns")]
        [LocalizableDescription("Charts_D_Data_SwapRowsAndColumns")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_DataCategory")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool SwapRowsAndColumns
        {
            get
            {
                return this.PropertySource.Data.SwapRowsAndColumns;
            }
            set
            {
                bool swapRowsAndColumns = this.PropertySource.Data.SwapRowsAndColumns;
                this.PropertySource.Data.SwapRowsAndColumns = value;
                if (swapRowsAndColumns != value)
                {
                    // The args are kept in a local so that, after OnSettingChanged returns, any
                    // Response a handler set can be read. If one is present it is invoked with the
                    // UltraChart after the swap has already been written.
                    SettingChangedArgs e = new SettingChangedArgs(SwapPropertyName, value);
                    this.OnSettingChanged(e);
                    if (e.Response != null)
                    {
                        e.Response.Invoke(this.PropertySource);
                    }
                }
            }
        }
        /// <summary>
        /// Shared name for the event raised above, also readable by code outside the class.
        /// </summary>
        public static readonly string SwapPropertyName = "SwapRowsAndColumns";
    }
}
