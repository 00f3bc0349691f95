/*
 * Adds the line-chart HighlightLines option to the inherited colour-model settings. It also makes
 * that option read-only in the property grid while HighlightDataPoint is off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartContainerLineSettings : ChartColorModelSettings
    {
        #region Construction
        public ChartContainerLineSettings(Infragistics.Win.UltraWinChart.UltraChart propertySource) : base(propertySource)
        {
        }
        #endregion

        /// <summary>
        /// The base attributes are prepared first, and the ReadOnly entry then overrides them. The
        /// grid picks up a toggle of HighlightDataPoint because that property carries
        /// RefreshProperties.All.
        /// </summary>
        protected override void PrepareAttributes(PropertyDescriptor property, Dictionary<Type, Attribute> attributes)
        {
            base.PrepareAttributes(property, attributes);
            if (!HighlightDataPoint && property.Name == "HighlightLines")
                attributes[typeof(ReadOnlyAttribute)] = ReadOnlyAttribute.Yes;
        }

        #region Line Chart Properties
        [LocalizableDisplayName("Charts_N_LineChart_HighLightLines"),
        LocalizableDescription("Charts_D_LineChart_HighLightLines"),
         PropertyLocalization(LocalizableAttributes.Category, "Charts_ColorModelCategory"),
         DefaultValue(false), Browsable(true)]
        public bool HighlightLines
        {
            get => ((LineChartAppearance)PropertySource.LineChart).HighLightLines;
            set
            {
                var changed = ((LineChartAppearance)PropertySource.LineChart).HighLightLines != value;
                ((LineChartAppearance)PropertySource.LineChart).HighLightLines = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("HighlightLines", value));
            }
        }
        #endregion
    }
}
