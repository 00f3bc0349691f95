/*
 * Exposes the item labels of one chart axis as an expandable object for a property grid. Each
 * property reads and writes Axis.Labels on the axis that the base class holds. A setter calls
 * OnSettingChanged with a dotted path such as "Axis.Labels.Font" only when the new value differs
 * from the current one. The nested type converter makes the dependent label properties read-only
 * while Visible is false, and lists Visible first. ChartAxisLabelAppearanceEx adds SkipValue,
 * which is stored in the ChartSkipLabelsSettings given to its constructor rather than on the axis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Infragistics.UltraChart.Shared.Styles;
using Quest.PowerGUI.ViewModel.Charts.Configuration;


namespace Quest.PowerGUI.ViewModel.Charts
{
    [TypeConverter(typeof(ChartAxisLabelAppearanceTypeConverter))]
    public class ChartAxisLabelAppearance : ChartAxisAppearanceBase
    {
        #region .Ctors

        public ChartAxisLabelAppearance(ChartAxisSettingsBase chartAxisSettings)
            :base(chartAxisSettings)
        {
        }

        #endregion

        #region object override

        public override string ToString()
        {
            // Returns "(Labels Visible)" or "(Labels Not Visible)", depending only on Visible.
            return "(Labels " + (Visible ? "" : "Not ") + "Visible)";
        }

        #endregion

        #region Properties
        [NotifyParentProperty( true )]
        [LocalizableDisplayName("Charts_N_Axis_Labels_Font")]
        [LocalizableDescription("Charts_D_Axis_Labels_Font")]
        [TypeConverter(typeof(FontTypeConverter))]
        [Browsable(true)]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 7.8pt")]
        public Font Font
        {
            get { return Axis.Labels.Font; }
            set 
            { 
                // The comparison is taken before the assignment, so it sees the old value.
                // Assigning an equal value still writes the axis but raises no event.
                bool raiseSettingChanged = (Axis.Labels.Font != value);
                Axis.Labels.Font = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.Font", value));
            }
        }


        [NotifyParentProperty(true)]
        [LocalizableDisplayName("Charts_N_Axis_Labels_FontColor")]
        [LocalizableDescription("Charts_D_Axis_Labels_FontColor")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "Black")]
        public Color FontColor
        {
            get { return Axis.Labels.FontColor; }
            set 
            { 
                bool raiseSettingChanged = (Axis.Labels.FontColor != value);
                Axis.Labels.FontColor = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.FontColor", value));
            }
        }

        [NotifyParentProperty( true )]
        [LocalizableDisplayName("Charts_N_Axis_Labels_Orientation")]
        [LocalizableDescription("Charts_D_Axis_Labels_Orientation")]
        [TypeConverter(typeof(TextOrientationTypeFilter))]
        [Browsable(true)]
        public TextOrientation Orientation
        {
            get { return Axis.Labels.Orientation; }
            set
            {
                bool raiseSettingChanged = (Axis.Labels.Orientation != value);
                Axis.Labels.Orientation = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.Orientation", value));
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the property grid query every property again after Visible
        /// changes. That lets the converter below switch the other label properties between
        /// read-only and editable.
        /// </summary>
        [NotifyParentProperty( true )]
        [LocalizableDisplayName("Charts_N_Axis_Labels_Visible")]
        [LocalizableDescription("Charts_D_Axis_Labels_Visible")]
        [Browsable(true)]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Visible
        {
            get { return Axis.Labels.Visible; }
            set 
            { 
                bool raiseSettingChanged = (Axis.Labels.Visible != value);
                Axis.Labels.Visible = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.Visible", value));
            }
        }
        #endregion

        #region ChartAxisLabelAppearanceTypeConverter

        /// <summary>
        /// Works out per-property attributes from the component's current Visible value and fixes
        /// the order in which properties are listed.
        /// </summary>
        public class ChartAxisLabelAppearanceTypeConverter : ExpandablePropertiesTypeConverter<ChartAxisLabelAppearance>
        {
            /// <summary>
            /// The list includes SkipValue even though only ChartAxisLabelAppearanceEx declares it.
            /// For the base type that entry has no property to match.
            /// </summary>
            private static List<string> s_proplist = new List<string>(new string[] {
                                                                                              "Font", "FontColor", "Orientation", "SkipValue"
                                                                                          });
            protected override Attribute[] GetPropertyAttributes(ChartAxisLabelAppearance component, PropertyDescriptor property)
            {
                if (s_proplist.Contains(property.Name))
                {
                    // Example: with Visible false, Font, FontColor and Orientation come back with
                    // ReadOnlyAttribute.Yes until the labels are shown again.
                    if (component.Visible)
                        return new Attribute[] { ReadOnlyAttribute.No };
                    else
                        return new Attribute[] { ReadOnlyAttribute.Yes };
                }

                // Visible, and any property not in the list, gets no extra attribute from this
                // converter.
                return EmptyAttributes;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // PropertyDescriptorCollection.Sort with a name list puts Visible first and sorts
                // the remaining properties alphabetically.
                return base.GetProperties(context, value, attributes).Sort(new string[] { "Visible" });
            }
        }
        #endregion
    }

    /// <summary>
    /// The constructor accepts only ChartSkipLabelsSettings, which is the type that the SkipValue
    /// accessors cast chartSettings to.
    /// </summary>
    [CLSCompliant(false)]
    public class ChartAxisLabelAppearanceEx : ChartAxisLabelAppearance
    {
        public ChartAxisLabelAppearanceEx(ChartSkipLabelsSettings chartAxisSettings)
            : base(chartAxisSettings)
        {
        }

        [LocalizableDisplayName("Charts_N_Axis_Labels_SkipValue")]
        [LocalizableDescription("Charts_D_Axis_Labels_SkipValue")]
        [Browsable(true)]
        [DefaultValue(typeof(uint), "1")]
        public uint SkipValue
        {
            get { return ((ChartSkipLabelsSettings)chartSettings).LabelsSkipValue; }
            // This setter raises no event itself. LabelsSkipValue turns 0 into 1 and raises
            // "Labels.SkipValue" only on a real change.
            set 
            { 
                ((ChartSkipLabelsSettings)chartSettings).LabelsSkipValue = value;
            }
        }
    }
}
