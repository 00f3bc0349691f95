/*
 * Holds the settings for one axis and owns a ChartAxisLabelAppearance built over this object.
 * After the base handling of a change, it tells the ChartAxisAppearenceSettings supplied at
 * construction to call SkipExtent whenever item-label visibility changes.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public class ChartAxisLabelAppearenceSettings : ChartAxisSettingsBase
    {
        #region Ctors

        public ChartAxisLabelAppearenceSettings ( AxisAppearance axis, AxisType type, 
            ChartAxisAppearenceSettings chartAxisAppearenceSettings ) : base ( axis, type )
        {
            this.chartAxisAppearenceSettings = chartAxisAppearenceSettings;
            Labels = new ChartAxisLabelAppearance(this);
        }
        #endregion


        #region Base overloads

        public override void OnSettingChanged(SettingChangedArgs e)
        {
            base.OnSettingChanged (e);

            // Matches the name raised by ChartAxisLabelAppearance.Visible. Hiding the labels
            // passes true to SkipExtent and showing them passes false.
            if ( e.PropertyName == "Axis.Labels.Visible" )
                chartAxisAppearenceSettings.SkipExtent ( ! Labels.Visible );
        }
        #endregion


        #region Properties
        [NotifyParentProperty(true)]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]        
        [LocalizableDisplayName("Charts_N_Axis_Labels")]        
        [LocalizableDescription("Charts_D_Axis_Labels")]        
        [Browsable(true)]
        public ChartAxisLabelAppearance Labels
        {
            get;
            private set;
        }
        #endregion
        /// <summary>
        /// This field is used without a null check, so a null constructor argument fails at the
        /// first visibility change.
        /// </summary>
        private ChartAxisAppearenceSettings chartAxisAppearenceSettings;
    }
}
