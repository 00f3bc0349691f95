/*
 * Exposes the chart's legend settings (visibility, location, colors, border, font, transparency,
 * span and margins) as property-grid entries in the legend category, reading and writing through
 * PropertySource.Legend of the wrapped UltraChart. Each scalar setter writes to the chart and then
 * raises OnSettingChanged with the property's name, but only when the value changed. Margins
 * differ: they are held in a ChartMarginsAppearance copied from the chart at construction, and
 * assigning a new one copies each changed side back and raises one event per side.
 * PrepareAttributes adjusts attributes per property, making the listed properties read-only while
 * the legend is hidden and giving Margins a default built from the library's legend-margin
 * constants.
 */
using System;
using System.Collections.Generic;

using Quest.PowerGUI.ViewModel.Charts.Configuration;

using Infragistics.Win.UltraWinChart;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.UltraChart.Resources;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartLegendSettings : ChartSettings
    {
        /// <summary>
        /// Separate object from PropertySource.Legend.Margins; it is filled from the chart in the
        /// constructor and pushed back to the chart only through the Margins setter.
        /// </summary>
        private ChartMarginsAppearance margins;


        /// <summary>
        /// Takes a snapshot of the chart's four legend margins, in bottom, left, right, top order,
        /// as the starting value shown for Margins.
        /// </summary>
        public ChartLegendSettings ( UltraChart propertySource ) : base ( propertySource )
        {
            margins = new ChartMarginsAppearance(
                PropertySource.Legend.Margins.Bottom,
                PropertySource.Legend.Margins.Left,
                PropertySource.Legend.Margins.Right,
                PropertySource.Legend.Margins.Top );
        }

        protected override void PrepareAttributes ( System.ComponentModel.PropertyDescriptor property, Dictionary<Type, System.Attribute> attributes )
        {
            // The base call runs first so the overrides below replace whatever it placed in the
            // dictionary under the same attribute type.
            base.PrepareAttributes ( property, attributes );

            // While the legend is hidden, every property named in s_proplist is forced read-only;
            // when it is visible nothing is added here, so the grid's normal read-only state
            // applies.
            if ( !LegendVisible )
            {
                if (s_proplist.Contains(property.Name))
                {
                    attributes[typeof(System.ComponentModel.ReadOnlyAttribute)] = System.ComponentModel.ReadOnlyAttribute.Yes;
                }
            }

            // Margins cannot carry a DefaultValue attribute in source because its default is an
            // object, so one is built here from the library's D_LegendMargins constants, in the
            // same bottom, left, right, top order the constructor uses.
            if (property.Name == "Margins")
            {
                ChartMarginsAppearance defaultV = new ChartMarginsAppearance(Infragistics.UltraChart.Resources.DefaultConstants.D_LegendMargins.Bottom, Infragistics.UltraChart.Resources.DefaultConstants.D_LegendMargins.Left, Infragistics.UltraChart.Resources.DefaultConstants.D_LegendMargins.Right, Infragistics.UltraChart.Resources.DefaultConstants.D_LegendMargins.Top);
                attributes[typeof(System.ComponentModel.DefaultValueAttribute)] = new System.ComponentModel.DefaultValueAttribute(defaultV);
            }
        }

        #region LegendVisible
        /// <summary>
        /// RefreshProperties.All makes the grid re-read every property's attributes after a toggle,
        /// which is what lets PrepareAttributes switch the legend properties between read-only and
        /// editable.
        /// </summary>
        [PropertyLocalization( LocalizableAttributes.Category, "Charts_LegendCategory" )]
        [LocalizableDescription("Charts_D_Legend_Visible")]
        [LocalizableDisplayName("Charts_N_Legend_Visible")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool LegendVisible
        {
            get { return PropertySource.Legend.Visible; }
            set
            {
                // Same pattern in every scalar setter: compare, write unconditionally, then raise
                // OnSettingChanged keyed by the property name only if the value differed.
                bool changed = PropertySource.Legend.Visible != value;
                PropertySource.Legend.Visible = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "LegendVisible", value ) );
            }
        }
        #endregion

        #region Location
        /// <summary>
        /// DefaultValue attributes in this class only describe the chart's usual value to the grid;
        /// they never assign it, so the actual starting value is whatever the chart's legend
        /// already holds.
        /// </summary>
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_Location")]
        [LocalizableDisplayName("Charts_N_Legend_Location")]
        [System.ComponentModel.DefaultValue ( LegendLocation.Right )]
        [System.ComponentModel.Browsable(true)]
        public LegendLocation Location
        {
            get { return PropertySource.Legend.Location; }
            set
            {
                bool changed = PropertySource.Legend.Location != value;
                PropertySource.Legend.Location = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Location", value ) );
            }
        }
        #endregion

        #region AlphaLevel
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_AlphaLevel")]
        [LocalizableDisplayName("Charts_N_Legend_AlphaLevel")]
        [System.ComponentModel.DefaultValue ( (byte)150 )]
        [System.ComponentModel.Browsable(true)]
        public byte AlphaLevel
        {
            get { return PropertySource.Legend.AlphaLevel; }
            set
            {
                bool changed = PropertySource.Legend.AlphaLevel != value;
                PropertySource.Legend.AlphaLevel = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "AlphaLevel", value ) );
            }
        }
        #endregion

        #region SpanPercentage
        /// <summary>
        /// Passed to the chart without any range check; any limits are up to the chart library.
        /// </summary>
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_SpanPercentage")]
        [LocalizableDisplayName("Charts_N_Legend_SpanPercentage")]
        [System.ComponentModel.DefaultValue ( 25 )]
        [System.ComponentModel.Browsable(true)]
        public int SpanPercentage
        {
            get { return PropertySource.Legend.SpanPercentage; }
            set
            {
                bool changed = PropertySource.Legend.SpanPercentage != value;
                PropertySource.Legend.SpanPercentage = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "SpanPercentage", value ) );
            }
        }
        #endregion


        #region BackgroundColor
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_BackgroundColor")]
        [LocalizableDisplayName("Charts_N_Legend_BackgroundColor")]
        [System.ComponentModel.DefaultValue ( typeof ( System.Drawing.Color ), "FloralWhite" )]
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Color BackgroundColor
        {
            get { return PropertySource.Legend.BackgroundColor; }
            set
            {
                bool changed = PropertySource.Legend.BackgroundColor != value;
                PropertySource.Legend.BackgroundColor = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "BackgroundColor", value ) );
            }
        }
        #endregion

        #region BorderColor
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_BorderColor")]
        [LocalizableDisplayName("Charts_N_Legend_BorderColor")]
        [System.ComponentModel.DefaultValue ( typeof ( System.Drawing.Color ), "Navy" )]
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Color BorderColor
        {
            get { return PropertySource.Legend.BorderColor; }
            set
            {
                bool changed = PropertySource.Legend.BorderColor != value;
                PropertySource.Legend.BorderColor = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "BorderColor", value ) );
            }
        }
        #endregion

        #region BorderStyle
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_BorderStyle")]
        [LocalizableDisplayName("Charts_N_Legend_BorderStyle")]
        [System.ComponentModel.DefaultValue ( LineDrawStyle.Solid )]
        [System.ComponentModel.Browsable(true)]
        public LineDrawStyle BorderStyle
        {
            get { return PropertySource.Legend.BorderStyle; }
            set
            {
                bool changed = PropertySource.Legend.BorderStyle != value;
                PropertySource.Legend.BorderStyle = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "BorderStyle", value ) );
            }
        }
        #endregion

        #region BorderThickness
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_BorderThickness")]
        [LocalizableDisplayName("Charts_N_Legend_BorderThickness")]
        [System.ComponentModel.DefaultValue ( 1 )]
        [System.ComponentModel.Browsable(true)]
        public int BorderThickness
        {
            get { return PropertySource.Legend.BorderThickness; }
            set
            {
                bool changed = PropertySource.Legend.BorderThickness != value;
                PropertySource.Legend.BorderThickness = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "BorderThickness", value ) );
            }
        }
        #endregion


        #region Font
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_Font")]
        [LocalizableDisplayName("Charts_N_Legend_Font")]
        [System.ComponentModel.TypeConverter(typeof(Quest.PowerGUI.ViewModel.Charts.Configuration.FontTypeConverter))]
        [System.ComponentModel.DefaultValue ( typeof ( System.Drawing.Font ), "Microsoft Sans Serif, 7.8pt" )]
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Font Font
        {
            get { return PropertySource.Legend.Font; }
            set
            {
                bool changed = PropertySource.Legend.Font != value;
                PropertySource.Legend.Font = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Font", value ) );
            }
        }
        #endregion

        #region FontColor
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        [LocalizableDescription("Charts_D_Legend_FontColor")]
        [LocalizableDisplayName("Charts_N_Legend_FontColor")]
        [System.ComponentModel.DefaultValue ( typeof ( System.Drawing.Color ), "Black" )]
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Color FontColor
        {
            get { return PropertySource.Legend.FontColor; }
            set
            {
                bool changed = PropertySource.Legend.FontColor != value;
                PropertySource.Legend.FontColor = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "FontColor", value ) );
            }
        }
        #endregion


        /// <summary>
        /// Names of the properties that become read-only while LegendVisible is false;
        /// LegendVisible itself is left out so the legend can always be switched back on.
        /// </summary>
        private static List<string> s_proplist = new List<string> ( new string[] 
                     { 
                        "AlphaLevel",
                        "BackgroundColor",
                        "BorderColor",
                        "BorderStyle",
                        "BorderThickness",
                        "Font",
                        "FontColor",
                        "Location",
                        "SpanPercentage",
                        "Margins",
                        "ShowConcentricLegend"
                     } );

        #region LegendMargins
        [LocalizableDescription("Charts_D_Legend_Margins")]
        [LocalizableDisplayName("Charts_N_Legend_Margins")]
        [System.ComponentModel.Browsable(true)]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_LegendCategory")]
        public ChartMarginsAppearance Margins
        {
            // Returns the cached object rather than reading the chart, so it reflects the last
            // value assigned here or the snapshot taken at construction.
            get { return margins; }
            set
            {
                // Uses the class's == operator, so assigning the value already held does nothing
                // and raises no event.
                if (margins == value)
                    return;

                // The new object is stored before the comparisons, so each check below compares
                // the chart's current side with the newly assigned value.
                margins = value;
                // Each side is compared and copied separately. For example, if the chart has
                // Bottom 5, Left 5, Right 5, Top 5 and the new value has Left 10 and the rest 5,
                // only the Left branch runs and exactly one event is raised.
                if (PropertySource.Legend.Margins.Bottom != margins.Bottom)
                {
                    PropertySource.Legend.Margins.Bottom = margins.Bottom;
                    // Every per-side event passes the whole new margins object as its value, not
                    // the single number that changed, under a "PropertySource.Legend.Margins.*"
                    // key.
                    OnSettingChanged( new SettingChangedArgs( "PropertySource.Legend.Margins.Bottom", value ) );
                }
                if (PropertySource.Legend.Margins.Left != margins.Left)
                {
                    PropertySource.Legend.Margins.Left = margins.Left;
                    OnSettingChanged ( new SettingChangedArgs ( "PropertySource.Legend.Margins.Left", value ) );
                }
                if (PropertySource.Legend.Margins.Right != margins.Right)
                {
                    PropertySource.Legend.Margins.Right = margins.Right;
                    OnSettingChanged ( new SettingChangedArgs ( "PropertySource.Legend.Margins.Right", value ) );
                }
                if (PropertySource.Legend.Margins.Top != margins.Top)
                {
                    PropertySource.Legend.Margins.Top = margins.Top;
                    OnSettingChanged ( new SettingChangedArgs ( "PropertySource.Legend.Margins.Top", value ) );
                }
            }
        }
        #endregion
    }
}
