/*
 * Builds the combined settings for one chart axis by linking four per-axis settings objects into a
 * single decorator chain, so a property grid shows them as one object.
 */
using Infragistics.UltraChart.Resources.Appearance;

namespace Quest.PowerGUI.ViewModel.Charts {
    public static class AxisSettingsHelper {
        public static ChartSettings GetFullAxisSettings(AxisAppearance axis, AxisType type) {
            ChartAxisAppearenceSettings appearanceSettings = new ChartAxisAppearenceSettings(axis, type);
            ChartAxisSettingsBase labelSettings = new ChartAxisLabelAppearenceSettings(axis, type, appearanceSettings);
            ChartAxisSettingsBase tickMarkSettings = new ChartAxisTickMarkSettings(axis, type);
            ChartAxisSettingsBase rangeSettings = new ChartAxisRangeSettings(axis, type);
            // The final chain runs label, appearance, range, tick mark, and the label object
            // returned below is its head.
            ChartSettings axisSettings = ChartSettings.DecorateSettings(tickMarkSettings, rangeSettings);
            axisSettings = ChartSettings.DecorateSettings(axisSettings, appearanceSettings);
            axisSettings = ChartSettings.DecorateSettings(axisSettings, labelSettings);

            return axisSettings;
        }
    }
}
