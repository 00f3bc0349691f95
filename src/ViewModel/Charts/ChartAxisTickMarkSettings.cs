/*
 * Shows an axis's tick mark interval and tick style in the property grid, writing each one
 * directly to the AxisAppearance. A setter raises OnSettingChanged only on a real change.
 * PrepareAttributes locks TickMarkInterval while TickStyle is Smart. TickStyle carries
 * RefreshProperties.All, so switching it makes the grid fetch that attribute again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartAxisTickMarkSettings : ChartAxisSettingsBase
    {
        public ChartAxisTickMarkSettings ( AxisAppearance axis, AxisType type ) : base ( axis, type )
        {
        }

        [LocalizableDisplayName("Charts_N_Axis_TickmarkInterval")]
        [LocalizableDescription("Charts_D_Axis_TickmarkInterval")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [Browsable(true)]
        public double TickMarkInterval
        {
            get { return Axis.TickmarkInterval; }
            set
            {
                // Writes through to Axis.TickmarkInterval. The event carries "TickMarkInterval",
                // which is this property's name rather than the axis member's name.
                bool raiseSettingChanged = (Axis.TickmarkInterval != value);
                Axis.TickmarkInterval = value;
                if ( raiseSettingChanged )
                    OnSettingChanged(new SettingChangedArgs("TickMarkInterval", value));
            }
        }

        /// <summary>
        /// RefreshProperties.All makes a TickStyle change update the read-only state of
        /// TickMarkInterval right away.
        /// </summary>
        [LocalizableDisplayName("Charts_N_Axis_TickStyle")]
        [LocalizableDescription("Charts_D_Axis_TickStyle")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DefaultValue(AxisTickStyle.Smart)]
        public AxisTickStyle TickStyle
        {
            get { return Axis.TickmarkStyle; }
            set
            {
                bool raiseSettingChanged = (Axis.TickmarkStyle != value);
                Axis.TickmarkStyle = value;
                if ( raiseSettingChanged )
                    OnSettingChanged(new SettingChangedArgs("TickStyle", value));
            }
        }

        /// <summary>
        /// The base attributes are prepared first. Example: with TickStyle Smart, TickMarkInterval
        /// is forced to ReadOnlyAttribute.Yes; with any other style it keeps the base attributes.
        /// </summary>
        protected override void PrepareAttributes(PropertyDescriptor property, Dictionary<Type, Attribute> attributes)
        {
            base.PrepareAttributes(property, attributes);
            if (property.Name == "TickMarkInterval" && TickStyle == AxisTickStyle.Smart)
                attributes[typeof(ReadOnlyAttribute)] = ReadOnlyAttribute.Yes;
        }
    }
}
