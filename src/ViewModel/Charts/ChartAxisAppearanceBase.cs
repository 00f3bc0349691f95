/*
 * Appearance base for objects tied to one chart axis. It reads the axis and axis type from the
 * axis settings passed in, which also go to the base for change reporting.
 */
using System.ComponentModel;

namespace Quest.PowerGUI.ViewModel.Charts {
    public class ChartAxisAppearanceBase: ChartAppearanceBase  {
        private ChartAxisSettingsBase chartAxisSettings;
        public ChartAxisAppearanceBase(ChartAxisSettingsBase chartAxisSettings) : base(chartAxisSettings) {
            this.chartAxisSettings = chartAxisSettings;
        }

        [Browsable( false )]
        public Infragistics.UltraChart.Resources.Appearance.AxisAppearance Axis {
            get {
                return chartAxisSettings.Axis;
            }
        }
        [Browsable( false )]
        public AxisType AxisType {
            get {
                return chartAxisSettings.AxisType;
            }
        }
    }
}
