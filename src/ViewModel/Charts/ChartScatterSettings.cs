/*
 * Adds scatter-chart settings to the chart's property object, each forwarding to ScatterChart or
 * its LineAppearance on the wrapped UltraChart and raising OnSettingChanged with the bare property
 * name only when the value changed. PrepareAttributes ties the editing state of dependent
 * properties to two switches: the line properties follow ConnectWithLines and IconSize follows
 * Icon. Both switches carry RefreshProperties.All, so changing either makes the grid re-read the
 * attributes and apply the new read-only state.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartScatterSettings : ChartSettings
    {
        /// <summary>
        /// Internal, so instances are created only within this assembly.
        /// </summary>
        internal ChartScatterSettings(Infragistics.Win.UltraWinChart.UltraChart propertySource) : base(propertySource)
        {
        }

        /// <summary>
        /// The base prepares the attributes first and the ReadOnly entry is then overwritten in the
        /// dictionary keyed by attribute type, so these rules win over whatever the base put there.
        /// A property that matches no rule keeps the base result, and nothing here sets ReadOnly
        /// back to No.
        /// </summary>
        protected override void PrepareAttributes(PropertyDescriptor property, System.Collections.Generic.Dictionary<System.Type, System.Attribute> attributes)
        {
            base.PrepareAttributes(property, attributes);
            // DrawStyle, Thickness and SplineTension are all written to LineAppearance, and they
            // are locked while ConnectWithLines is false.
            if (((property.Name == "DrawStyle") || (property.Name == "Thickness")) || (property.Name == "SplineTension"))
            {
                if (!this.ConnectWithLines)
                {
                    attributes[typeof(ReadOnlyAttribute)] = ReadOnlyAttribute.Yes;
                }
            }
            // IconSize is locked while Icon is None.
            if ((property.Name == "IconSize") && (this.Icon == SymbolIcon.None))
            {
                attributes[typeof(ReadOnlyAttribute)] = ReadOnlyAttribute.Yes;
            }
        }

        [PropertyLocalization(LocalizableAttributes.Category, "Charts_ScatterCategory")]
        [LocalizableDisplayName("Charts_N_ScatterChart_ConnectWithLines")]
        [LocalizableDescription("Charts_D_ScatterChart_ConnectWithLines")]
        [DefaultValue(false)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool ConnectWithLines
        {
            get
            {
                return this.PropertySource.ScatterChart.ConnectWithLines;
            }
            set
            {
                // The old value is compared before the write, so assigning the current value again
                // raises no SettingChanged.
                bool changed = this.PropertySource.ScatterChart.ConnectWithLines != value;
                this.PropertySource.ScatterChart.ConnectWithLines = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("ConnectWithLines", value));
                }
            }
        }

        [PropertyLocalization(LocalizableAttributes.Category, "Charts_ScatterCategory")]
        [LocalizableDisplayName("Charts_N_ScatterChart_DrawStyle")]
        [LocalizableDescription("Charts_D_ScatterChart_DrawStyle")]
        [DefaultValue(LineDrawStyle.Solid)]
        [Browsable(true)]
        public LineDrawStyle DrawStyle
        {
            get
            {
                return this.PropertySource.ScatterChart.LineAppearance.DrawStyle;
            }
            set
            {
                bool changed = this.PropertySource.ScatterChart.LineAppearance.DrawStyle != value;
                this.PropertySource.ScatterChart.LineAppearance.DrawStyle = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("DrawStyle", value));
                }
            }
        }

        /// <summary>
        /// IconTypeFilterForScatter is the type converter the grid uses for this value;
        /// RefreshProperties.All lets the IconSize lock follow a change to or from None.
        /// </summary>
        [TypeConverter(typeof(IconTypeFilterForScatter))]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_ScatterCategory")]
        [LocalizableDisplayName("Charts_N_ScatterChart_Icon")]
        [LocalizableDescription("Charts_D_ScatterChart_Icon")]
        [DefaultValue(SymbolIcon.Pin)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public SymbolIcon Icon
        {
            get
            {
                return this.PropertySource.ScatterChart.Icon;
            }
            set
            {
                bool changed = this.PropertySource.ScatterChart.Icon != value;
                this.PropertySource.ScatterChart.Icon = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("Icon", value));
                }
            }
        }

        [DefaultValue(SymbolIconSize.Auto)]
        [LocalizableDisplayName("Charts_N_ScatterChart_IconSize")]
        [LocalizableDescription("Charts_D_ScatterChart_IconSize")]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_ScatterCategory")]
        [Browsable(true)]
        public SymbolIconSize IconSize
        {
            get
            {
                return this.PropertySource.ScatterChart.IconSize;
            }
            set
            {
                bool changed = this.PropertySource.ScatterChart.IconSize != value;
                this.PropertySource.ScatterChart.IconSize = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("IconSize", value));
                }
            }
        }

        /// <summary>
        /// Thickness, DrawStyle and SplineTension all share the same ScatterChart.LineAppearance
        /// object.
        /// </summary>
        [DefaultValue(3)]
        [PropertyLocalization(LocalizableAttributes.Category, "Charts_ScatterCategory")]
        [LocalizableDisplayName("Charts_N_ScatterChart_Thickness")]
        [LocalizableDescription("Charts_D_ScatterChart_Thickness")]
        [Browsable(true)]
        public int Thickness
        {
            get
            {
                return this.PropertySource.ScatterChart.LineAppearance.Thickness;
            }
            set
            {
                bool changed = this.PropertySource.ScatterChart.LineAppearance.Thickness != value;
                this.PropertySource.ScatterChart.LineAppearance.Thickness = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("Thickness", value));
                }
            }
        }

        [PropertyLocalization(LocalizableAttributes.Category, "Charts_ScatterCategory")]
        [LocalizableDisplayName("Charts_N_ScatterChart_SplineTension")]
        [LocalizableDescription("Charts_D_ScatterChart_SplineTension")]
        [DefaultValue(0.3f)]
        [Browsable(true)]
        public float SplineTension
        {
            get
            {
                return this.PropertySource.ScatterChart.LineAppearance.SplineTension;
            }
            set
            {
                bool changed = this.PropertySource.ScatterChart.LineAppearance.SplineTension != value;
                this.PropertySource.ScatterChart.LineAppearance.SplineTension = value;
                if (changed)
                {
                    this.OnSettingChanged(new SettingChangedArgs("SplineTension", value));
                }
            }
        }
    }
}
