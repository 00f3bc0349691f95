/*
 * Shows an axis's minimum, maximum and range type in the property grid, writing each one directly
 * to the AxisAppearance. A setter raises OnSettingChanged with the plain property name only when
 * the value actually changes. PrepareAttributes makes RangeMin and RangeMax read-only while
 * RangeType is Automatic. RangeType carries RefreshProperties.All, so changing it makes the grid
 * fetch those attributes again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public class ChartAxisRangeSettings : ChartAxisSettingsBase
    {
        public ChartAxisRangeSettings ( AxisAppearance axis, AxisType type ) : base ( axis, type )
        {
        }

        [LocalizableDisplayName("Charts_N_Axis_RangeMin")]
        [LocalizableDescription("Charts_D_Axis_RangeMin")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [Browsable(true)]
        [DefaultValue(0d)]
        public double RangeMin
        {
            get { return Axis.RangeMin; }
            set
            {
                // The old value is compared with the exact double it replaces, so setting the same
                // number again raises nothing.
                bool raiseSettingChanged = (Axis.RangeMin != value);
                Axis.RangeMin = value;
                if ( raiseSettingChanged )
                    OnSettingChanged(new SettingChangedArgs("RangeMin", value));
            }
        }

        [LocalizableDisplayName("Charts_N_Axis_RangeMax")]
        [LocalizableDescription("Charts_D_Axis_RangeMax")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [Browsable(true)]
        [DefaultValue(0d)]
        public double RangeMax
        {
            get { return Axis.RangeMax; }
            set
            {
                bool raiseSettingChanged = (Axis.RangeMax != value);
                Axis.RangeMax = value;
                if ( raiseSettingChanged )
                    OnSettingChanged(new SettingChangedArgs("RangeMax", value));
            }
        }

        /// <summary>
        /// Refreshing every property here is what lets RangeMin and RangeMax become editable or
        /// locked as soon as RangeType changes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [LocalizableDisplayName("Charts_N_Axis_RangeType")]
        [LocalizableDescription("Charts_D_Axis_RangeType")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory")]
        [Browsable(true)]
        [DefaultValue(AxisRangeType.Automatic)]
        public AxisRangeType RangeType
        {
            get { return Axis.RangeType; }
            set
            {
                bool raiseSettingChanged = (Axis.RangeType != value);
                Axis.RangeType = value;
                if ( raiseSettingChanged )
                    OnSettingChanged(new SettingChangedArgs("RangeType", value));
            }
        }

        /// <summary>
        /// The base attributes are prepared first, and then only the read-only entry is overridden.
        /// Example: with RangeType Automatic, RangeMin gets ReadOnlyAttribute.Yes; with any other
        /// range type it keeps whatever the base set.
        /// </summary>
        protected override void PrepareAttributes ( PropertyDescriptor property, Dictionary< Type, Attribute > attributes )
        {
            base.PrepareAttributes(property, attributes);
            bool isRangeProperty = property.Name == "RangeMin" || property.Name == "RangeMax";
            if ( isRangeProperty && ( RangeType == AxisRangeType.Automatic ) )
                attributes[typeof(ReadOnlyAttribute)] = ReadOnlyAttribute.Yes;
        }
    }
}
