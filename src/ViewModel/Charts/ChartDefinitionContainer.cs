using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// The definitions of a chart: the independent variable, with the chart-wide settings,
    /// and one ChartDefinition per dependent variable, with its own settings.
    /// </summary>
    public class ChartDefinitionContainer : ChartDefinition
    {
        #region Construction

        protected ChartDefinitionContainer(string independentVariable)
            : base(independentVariable, null)
        {
            Definitions = new List<ChartDefinition>();
        }

        /// <summary>
        /// Creates the definitions of a chart; null when a variable is missing.
        /// </summary>
        public static ChartDefinitionContainer CreateDefinitions(string independentVariable, List<string> dependentVariables)
        {
            if (string.IsNullOrEmpty(independentVariable) || dependentVariables.Count == 0 || dependentVariables.Exists(string.IsNullOrEmpty))
                return null;
            ChartDefinitionContainer container = new ChartDefinitionContainer(independentVariable);
            foreach (string dependentVariable in dependentVariables)
                container.Definitions.Add(new ChartDefinition(independentVariable, dependentVariable));
            return container;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether any property may be charted, whatever its type.
        /// </summary>
        public bool CanUseAnyProperty { get; set; }

        /// <summary>
        /// Whether the settings of the dependent variables are hidden (they do not apply to the chart as it is shown).
        /// </summary>
        public bool NotShowInnerDefinitions { get; set; }

        public IList<ChartDefinition> Definitions { get; private set; }

        /// <summary>
        /// The container itself, then its definitions.
        /// </summary>
        public IEnumerable<ChartDefinition> AllChartDefinitions
        {
            get { return new ChartDefinition[] { this }.Concat(Definitions); }
        }

        #endregion

        #region Operations

        public override bool ContainsSettings(ChartSettings setting)
        {
            return base.ContainsSettings(setting) || Definitions.Any(def => def.ContainsSettings(setting));
        }

        protected internal override void ChangeIndependentVariable(string newPropertyName)
        {
            base.ChangeIndependentVariable(newPropertyName);
            foreach (ChartDefinition def in Definitions)
                def.ChangeIndependentVariable(newPropertyName);
        }

        /// <summary>
        /// Makes the settings of each definition take effect again on the chart.
        /// </summary>
        public void ForceDefinitions()
        {
            for (int i = 0; i < Definitions.Count; i++)
                Definitions[i].Settings.ForceDefinitionSettings(i);
        }

        public static bool IsEquals(ChartDefinitionContainer x, ChartDefinitionContainer y)
        {
            return x.IndependentVariable == y.IndependentVariable
                && x.CanUseAnyProperty == y.CanUseAnyProperty
                && x.NotShowInnerDefinitions == y.NotShowInnerDefinitions
                && Utils.IsListEquals(x.AllChartDefinitions.ToList(), y.AllChartDefinitions.ToList(),
                    (a, b) => a.DependentVariable == b.DependentVariable && ChartSettings.IsEquals(a.Settings, b.Settings));
        }

        #endregion
    }
}
