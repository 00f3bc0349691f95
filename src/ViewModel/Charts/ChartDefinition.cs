using System;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Chart Definition class is used to link Dependent and Independant variables.
    /// </summary>
    public class ChartDefinition
    {
        /// <summary>
        /// Initializes a new instance of the ChartDefinition class
        /// </summary>
        public ChartDefinition(string independentVariable, string dependentVariable)
        {
            DependentVariable = dependentVariable;
            IndependentVariable = independentVariable;

            // Set initial Settings to empty
            Settings = new ChartEmptySettings();
        }

        public void ClearSettings()
        {
            Settings = new ChartEmptySettings();
        }

        public override string ToString()
        {
            return Name;
        }

        public void AddSettings(ChartSettings decorator)
        {
            // Decorate 
            Settings = Charts.ChartSettings.DecorateSettings(Settings, decorator);
        }

        public virtual bool ContainsSettings(ChartSettings setting)
        {
            return Settings.ContainsSettings(setting);
        }

        public string IndependentVariable { get; private set; }

        public virtual string DependentVariable { get; private set; }

        public ChartSettings Settings { get; private set; }

        /// <summary>
        /// Name of the current ChartDefiniton
        /// </summary>
        public virtual string Name
        {
            get
            {
                // Double braces emit literal braces, so "Time" and "Load" give "{Time; Load}".
                return string.Format("{{{0}; {1}}}", IndependentVariable, DependentVariable);
            }
        }

        /// NOTE: care.
        /// It has to be "internal"; it should not be exposed to plug-in builders!
        internal string ChartSettingsCustomPropertiesXML { get; set; }
        internal void ApplyChartSettingsCustomProperties()
        {
            // Null or empty XML leaves Settings as they are.
            if (String.IsNullOrEmpty(ChartSettingsCustomPropertiesXML))
                return;

            // Applies to whatever Settings holds now, so call this after the settings chain is
            // built. A later ClearSettings swaps in a new empty object and drops what was applied
            // here.
            Settings.DeserializeCustomProperties(ChartSettingsCustomPropertiesXML);
        }

        protected internal virtual void ChangeIndependentVariable(string newPropertyName)
        {
            // Name is computed on each read, so it reflects this change.
            IndependentVariable = newPropertyName;
        }
    }
}
