/*
 * Exposes the series labels of one chart axis as an expandable object for a property grid. Each
 * property reads and writes Axis.Labels.SeriesLabels and raises OnSettingChanged with a dotted
 * path only on a real change. SkipValue is the exception: it is kept in the
 * ChartSkipSeriesLabelsSettings given to the constructor. The nested converter makes Font,
 * FontColor, Orientation and SkipValue read-only while Visible is false, and lists Visible first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Infragistics.UltraChart.Shared.Styles;
using Quest.PowerGUI.ViewModel.Charts.Configuration;


namespace Quest.PowerGUI.ViewModel.Charts
{
    [CLSCompliant(false)]
    [TypeConverter(typeof(ChartAxisSeriesLabelAppearanceTypeConverter))]
    public sealed class ChartAxisSeriesLabelAppearance : ChartAxisAppearanceBase
    {
        #region .Ctors

        public ChartAxisSeriesLabelAppearance(ChartSkipSeriesLabelsSettings chartAxisSettings)
            :base(chartAxisSettings)
        {
        }

        #endregion

        #region object override

        public override string ToString()
        {
            // Returns the same summary text as the item-label appearance. Only Visible decides
            // between the two forms.
            return "(Labels " + (Visible ? "" : "Not ") + "Visible)";
        }

        #endregion

        #region Properties
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 7.8pt")]
        [LocalizableDisplayName("Charts_N_Axis_SeriesLabels_Font")]
        [LocalizableDescription("Charts_D_Axis_SeriesLabels_Font")]
        [TypeConverter(typeof(FontTypeConverter))]
        [Browsable(true)]
        public Font Font
        {
            get { return Axis.Labels.SeriesLabels.Font; }
            set 
            { 
                // The comparison happens before the write, so an unchanged font is written again
                // but raises no event.
                bool raiseSettingChanged = (Axis.Labels.SeriesLabels.Font != value);
                Axis.Labels.SeriesLabels.Font = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.SeriesLabels.Font", value));
            }
        }


        [DefaultValue(typeof(Color), "Black")]
        [LocalizableDisplayName("Charts_N_Axis_SeriesLabels_FontColor")]
        [LocalizableDescription("Charts_D_Axis_SeriesLabels_FontColor")]
        [Browsable(true)]
        public Color FontColor
        {
            get { return Axis.Labels.SeriesLabels.FontColor; }
            set 
            { 
                bool raiseSettingChanged = (Axis.Labels.SeriesLabels.FontColor != value);
                Axis.Labels.SeriesLabels.FontColor = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.SeriesLabels.FontColor", value));
            }
        }


        /// <summary>
        /// Unlike the item-label Orientation, this property declares a default,
        /// VerticalRightFacing.
        /// </summary>
        [DefaultValue(TextOrientation.VerticalRightFacing)]
        [LocalizableDisplayName("Charts_N_Axis_SeriesLabels_Orientation")]
        [LocalizableDescription("Charts_D_Axis_SeriesLabels_Orientation")]
        [TypeConverter(typeof(TextOrientationTypeFilter))]
        [Browsable(true)]
        public TextOrientation Orientation
        {
            get { return Axis.Labels.SeriesLabels.Orientation; }
            set
            {
                bool raiseSettingChanged = (Axis.Labels.SeriesLabels.Orientation != value);
                Axis.Labels.SeriesLabels.Orientation = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.SeriesLabels.Orientation", value));
            }
        }

        [DefaultValue(typeof(uint), "1")]
        [LocalizableDisplayName("Charts_N_Axis_SeriesLabels_SkipValue")]
        [LocalizableDescription("Charts_D_Axis_SeriesLabels_SkipValue")]
        [Browsable(true)]
        public uint SkipValue
        {
            // The cast holds because the only constructor takes a ChartSkipSeriesLabelsSettings.
            get { return ( ( ChartSkipSeriesLabelsSettings ) chartSettings ).SeriesLabelsSkipValue; }
            set 
            { 
                ((ChartSkipSeriesLabelsSettings)chartSettings).SeriesLabelsSkipValue = value;
            }
        }
        
        /// <summary>
        /// RefreshProperties.All makes the grid re-query every property, so the converter's
        /// read-only state follows Visible at once.
        /// </summary>
        [DefaultValue(true)]
        [LocalizableDisplayName("Charts_N_Axis_SeriesLabels_Visible")]
        [LocalizableDescription("Charts_D_Axis_SeriesLabels_Visible")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Visible
        {
            get { return Axis.Labels.SeriesLabels.Visible; }
            set 
            { 
                bool raiseSettingChanged = (Axis.Labels.SeriesLabels.Visible != value);
                Axis.Labels.SeriesLabels.Visible = value;
                if (raiseSettingChanged)
                    OnSettingChanged(new SettingChangedArgs("Axis.Labels.SeriesLabels.Visible", value));
            }
        }
        #endregion

        #region ChartAxisSeriesLabelAppearanceTypeConverter

        /// <summary>
        /// Decides editability from the component's current Visible value.
        /// </summary>
        public class ChartAxisSeriesLabelAppearanceTypeConverter : ExpandablePropertiesTypeConverter<ChartAxisSeriesLabelAppearance>
        {
            /// <summary>
            /// All four names exist on this type, so each of them is locked while the series labels
            /// are hidden.
            /// </summary>
            private static List<string> s_proplist = new List<string>(new string[] {
                                                                                              "Font", "FontColor", "Orientation", "SkipValue"
                                                                                          });
            protected override Attribute[] GetPropertyAttributes(ChartAxisSeriesLabelAppearance component, PropertyDescriptor property)
            {
                if (s_proplist.Contains(property.Name))
                {
                    // Example: with series labels hidden, SkipValue comes back with
                    // ReadOnlyAttribute.Yes.
                    if (component.Visible)
                        return new Attribute[] { ReadOnlyAttribute.No };
                    else
                        return new Attribute[] { ReadOnlyAttribute.Yes };
                }

                return EmptyAttributes;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // PropertyDescriptorCollection.Sort with a name list puts Visible first and sorts
                // the rest alphabetically.
                return base.GetProperties(context, value, attributes).Sort(new string[] { "Visible" });
            }
        }
        #endregion
    }
}
