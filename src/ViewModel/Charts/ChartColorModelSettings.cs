/*
 * Exposes the chart's colour-model alpha level and its tooltip highlight options as localized,
 * browsable properties, which a property grid can edit. Each property reads and writes the
 * UltraChart passed to the constructor directly. Each setter checks whether the value differs
 * before writing it, and raises OnSettingChanged under the property's name only when it did.
 * Assigning the current value still writes it but raises no event. The class is not sealed, and
 * the line-chart container settings derive from it and read HighlightDataPoint.
 */
using System.ComponentModel;
using System.Drawing;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public class ChartColorModelSettings : ChartSettings
    {
        #region Construction
        public ChartColorModelSettings(UltraChart propertySource) : base(propertySource)
        {
        }
        #endregion
        #region Color Model Properties
        /// <summary>
        /// Alpha level applied through the chart's ColorModel, with a declared default of 150.
        /// </summary>
        [LocalizableDisplayName("Charts_N_ColorModel_AlphaLevel"),
        LocalizableDescription("Charts_D_ColorModel_AlphaLevel"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_ColorModelCategory"),
        DefaultValue((byte)150), Browsable(true)]
        public byte AlphaLevel
        {
            get => PropertySource.ColorModel.AlphaLevel;
            set
            {
                // The comparison runs before the write because, once the value is stored, old and
                // new would always be equal and the event could never fire.
                var changed = PropertySource.ColorModel.AlphaLevel != value;
                PropertySource.ColorModel.AlphaLevel = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("AlphaLevel", value));
            }
        }
        #endregion

        #region Tooltips Properties
        /// <summary>
        /// RefreshProperties.All makes the grid query every property again after this one changes,
        /// so a derived class can switch other properties to read-only when this one is turned off.
        /// </summary>
        [LocalizableDisplayName("Charts_N_ColorModel_HighlightDataPoint"),
        LocalizableDescription("Charts_D_ColorModel_HighlightDataPoint"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_ColorModelCategory"),
         DefaultValue(true), Browsable(true), RefreshProperties(RefreshProperties.All)]
        public bool HighlightDataPoint
        {
            get => PropertySource.Tooltips.HighlightDataPoint;
            set
            {
                var changed = PropertySource.Tooltips.HighlightDataPoint != value;
                PropertySource.Tooltips.HighlightDataPoint = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("HighlightDataPoint", value));
            }
        }
        /// <summary>
        /// Fill colour used when a data point is highlighted, stored on the chart's Tooltips
        /// appearance, with a declared default of Yellow.
        /// </summary>
        [LocalizableDisplayName("Charts_N_ColorModel_HighlightFillColor"),
        LocalizableDescription("Charts_D_ColorModel_HighlightFillColor"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_ColorModelCategory"),
         DefaultValue(typeof(Color), "Yellow"), Browsable(true)]
        public Color HighlightFillColor
        {
            get => PropertySource.Tooltips.HighlightFillColor;
            set
            {
                var changed = PropertySource.Tooltips.HighlightFillColor != value;
                PropertySource.Tooltips.HighlightFillColor = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("HighlightFillColor", value));
            }
        }
        [LocalizableDisplayName("Charts_N_ColorModel_HighlightOutlineColor"),
        LocalizableDescription("Charts_D_ColorModel_HighlightOutlineColor"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_ColorModelCategory"),
         DefaultValue(typeof(Color), "Black"), Browsable(true)]
        public Color HighlightOutlineColor
        {
            get => PropertySource.Tooltips.HighlightOutlineColor;
            set
            {
                var changed = PropertySource.Tooltips.HighlightOutlineColor != value;
                PropertySource.Tooltips.HighlightOutlineColor = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("HighlightOutlineColor", value));
            }
        }
        #endregion
    }
}
