/*
 * Base for nested appearance objects that edit one part of a chart. Each object keeps the settings
 * object it belongs to, reports edits through that object, and expands in a property grid through
 * its converter.
 */
using Infragistics.Win.UltraWinChart;
using System.ComponentModel;

namespace Quest.PowerGUI.ViewModel.Charts {
	[TypeConverter(typeof(ChartAppearanceBase.ChartAppearanceBaseTypeConverter))]
	public class ChartAppearanceBase {
        protected ChartSettings chartSettings;
		public ChartAppearanceBase(ChartSettings chartSettings) {
            this.chartSettings = chartSettings;
		}

		protected void OnSettingChanged(SettingChangedArgs e) {
            chartSettings.OnSettingChanged(e);
		}

		public class ChartAppearanceBaseTypeConverter : ExpandablePropertiesTypeConverter<ChartAppearanceBase> {
		}
	}
}
