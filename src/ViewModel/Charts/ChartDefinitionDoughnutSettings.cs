/*
 * Exposes whether one definition's slice of a doughnut chart is pulled out, keyed by the
 * definition's index. State lives only in the chart's list of explicitly broken slices. Removing a
 * definition rebuilds that list so later slices keep their break after their indices shift down.
 * Adding or forcing a definition changes nothing.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartDefinitionDoughnutSettings : ChartSettings, IDefinitionDependentSetting
    {

        #region Construction

        public ChartDefinitionDoughnutSettings(UltraChart propertySource, int index) : base(propertySource)
        {
            ChartDefinitionIndex = index;
        }

        #endregion

        #region PieChart/DoughnutChart Per Chart Settings

        [LocalizableDisplayName("Charts_N_DoughnutChart_BreakSlice"),
        LocalizableDescription("Charts_D_DoughnutChart_BreakSlice"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_DoughnutCategory"),
         DefaultValue(false), Browsable(true)]
        public bool BreakSlice
        {
            get
            {
                // True only when this index appears among the explicitly broken slices.
                var slices = ((PieChartAppearance) PropertySource.DoughnutChart).GetOnlyExplicitlyBrokenSlices();
                foreach (int slice in slices)
                    if (slice == ChartDefinitionIndex)
                        return true;
                return false;
            }
            set
            {
                // The old state is read through the getter before BreakSlice changes it.
                var changed = BreakSlice != value;
                ((PieChartAppearance)PropertySource.DoughnutChart).BreakSlice(ChartDefinitionIndex, value);
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.BreakSlice", value));
            }
        }
        #endregion

        #region Definition Depended Operations
        [Browsable(false)]
        public int ChartDefinitionIndex { get; private set; }

        void IDefinitionDependentSetting.RemoveDefinition(int index)
        {
            // The list is copied before BreakSliceReset clears the chart's state. Each remaining
            // slice is then re-broken, with indices above the removed one moved down by one; for
            // example, {1,3,5} with index 3 removed becomes {1,4}.
            var explicitlyBrokenSlices = new System.Collections.ArrayList(((PieChartAppearance)PropertySource.DoughnutChart).GetOnlyExplicitlyBrokenSlices());
            ((PieChartAppearance)PropertySource.DoughnutChart).BreakSliceReset();
            foreach (int brokenSlice in explicitlyBrokenSlices)
            {
                if (brokenSlice == index)
                    continue;
                ((PieChartAppearance)PropertySource.DoughnutChart).BreakSlice(brokenSlice > index ? brokenSlice - 1 : brokenSlice, true);
            }
        }
        void IDefinitionDependentSetting.AddDefinition()
        {
        }
        void IDefinitionDependentSetting.ForceDefinition(int index)
        {
        }

        #endregion
    }
}
