using System;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Raised by ChartSettings.SettingChanged when a chart setting gets a new value.
    /// </summary>
    public class SettingChangedArgs : EventArgs
    {
        public SettingChangedArgs(string propertyName, object propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public string PropertyName { get; private set; }

        public object PropertyValue { get; private set; }

        /// <summary>
        /// Set by a listener: a follow-up change that the setting applies to its chart.
        /// </summary>
        public Action<UltraChart> Response { get; set; }
    }

    /// <summary>
    /// The custom values of one chart settings object, kept while its chart is rebuilt.
    /// </summary>
    public class CustomPropertiesStorage
    {
        public CustomPropertiesStorage(Type settingsType, string id, object value)
        {
            SettingsType = settingsType;
            ID = id;
            Value = value;
        }

        public Type SettingsType { get; private set; }

        public string ID { get; private set; }

        public object Value { get; private set; }
    }
}
