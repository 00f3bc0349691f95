/*
 * Exposes the labels of a doughnut chart as one expandable, localized object whose properties each
 * read and write straight through to the Labels of the wrapped appearance, viewed as a
 * PieChartAppearance. Each setter reads the old value, always assigns, and raises OnSettingChanged
 * with a dotted name such as "DoughnutChart.Labels.FillColor" only when the value differed.
 * Visible is the one property with extra logic: hiding labels caches and then blanks the leader
 * lines, fill and border, and showing them again writes the cache back. The nested type converter
 * orders the properties and marks them read-only from the current Visible and LeaderLinesVisible
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
using Quest.PowerGUI.ViewModel.Charts.Configuration;

namespace Quest.PowerGUI.ViewModel.Charts
{
    [TypeConverter(typeof(ChartPieLabelAppearance.ChartPieLabelAppearanceTypeConverter))]
    public sealed class ChartPieLabelAppearance : ChartAppearanceBase
    {
        /// <summary>
        /// Wrapped chart appearance; every label property lives on its Labels, and this class holds
        /// only the three cache fields below.
        /// </summary>
        private DoughnutChartAppearance doughnutChart;
        /// <summary>
        /// Cache of LeaderLinesVisible, FillColor and BorderThickness as they were when labels were
        /// last hidden, written back by Visible when labels are shown again.
        /// </summary>
        private Boolean leaderLinesVisible;
        /// <summary>
        /// The Transparent initializer is overwritten by the constructor, which runs after field
        /// initializers.
        /// </summary>
        private Color fillColor = Color.Transparent;
        private Int32 borderThickness;

        /// <summary>
        /// Seeds the caches from the live label settings, so if the labels start out hidden and are
        /// later shown, Visible restores whatever the chart held at construction time.
        /// </summary>
        public ChartPieLabelAppearance(ChartSettings chartSettings, DoughnutChartAppearance doughnutChart)
            : base(chartSettings)
        {
            // Must come first: the three reads below go through doughnutChart, and with the field
            // still null the Labels access would throw.
            this.doughnutChart = doughnutChart;
            this.leaderLinesVisible = this.LeaderLinesVisible;
            this.fillColor = this.FillColor;
            this.borderThickness = this.BorderThickness;
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_BorderColor")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_BorderColor")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "Black")]
        public Color BorderColor
        {
            get
            {
                // Read live from the chart on every call, so a change made to the chart elsewhere
                // shows here at once.
                return ((PieChartAppearance)this.doughnutChart).Labels.BorderColor;
            }
            set
            {
                // Captured before the assignment so the comparison sees the old value; setting the
                // same colour twice therefore notifies only once.
                Boolean changed = (((PieChartAppearance)this.doughnutChart).Labels.BorderColor != value);
                ((PieChartAppearance)this.doughnutChart).Labels.BorderColor = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.BorderColor", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_BorderDrawStyle")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_BorderDrawStyle")]
        [Browsable(true)]
        [DefaultValue(LineDrawStyle.Solid)]
        public LineDrawStyle BorderDrawStyle
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.BorderDrawStyle;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.BorderDrawStyle != value;
                ((PieChartAppearance)this.doughnutChart).Labels.BorderDrawStyle = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.BorderDrawStyle", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_BorderThickness")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_BorderThickness")]
        [Browsable(true)]
        [DefaultValue(0)]
        public Int32 BorderThickness
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.BorderThickness;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.BorderThickness != value;
                ((PieChartAppearance)this.doughnutChart).Labels.BorderThickness = value;

                if (changed)
                {
                    // Visible drives this setter to 0 when hiding labels, so this notification can
                    // fire as part of a hide.
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.BorderThickness", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_FillColor")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_FillColor")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "Transparent")]
        public Color FillColor
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.FillColor;
            }
            set
            {
                Boolean changed = (((PieChartAppearance)this.doughnutChart).Labels.FillColor != value);
                ((PieChartAppearance)this.doughnutChart).Labels.FillColor = value;

                if (changed)
                {
                    // Visible also forces this to Transparent when hiding and writes the cached
                    // colour back when showing.
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.FillColor", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_Font")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_Font")]
        [Browsable(true)]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif, 7.8pt")]
        [TypeConverter(typeof(FontTypeConverter))]
        public Font Font
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.Font;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.Font != value;
                ((PieChartAppearance)this.doughnutChart).Labels.Font = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.Font", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_FontColor")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_FontColor")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "Black")]
        public Color FontColor
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.FontColor;
            }
            set
            {
                Boolean changed = (((PieChartAppearance)this.doughnutChart).Labels.FontColor != value);
                ((PieChartAppearance)this.doughnutChart).Labels.FontColor = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.FontColor", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_LeaderDrawStyle")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_LeaderDrawStyle")]
        [Browsable(true)]
        [DefaultValue(LineDrawStyle.Dot)]
        public LineDrawStyle LeaderDrawStyle
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.LeaderDrawStyle;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.LeaderDrawStyle != value;
                ((PieChartAppearance)this.doughnutChart).Labels.LeaderDrawStyle = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.LeaderDrawStyle", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_LeaderEndStyle")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_LeaderEndStyle")]
        [Browsable(true)]
        [DefaultValue(LineCapStyle.NoAnchor)]
        public LineCapStyle LeaderEndStyle
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.LeaderEndStyle;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.LeaderEndStyle != value;
                ((PieChartAppearance)this.doughnutChart).Labels.LeaderEndStyle = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.LeaderEndStyle", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_LeaderLineColor")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_LeaderLineColor")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "Black")]
        public Color LeaderLineColor
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.LeaderLineColor;
            }
            set
            {
                Boolean changed = (((PieChartAppearance)this.doughnutChart).Labels.LeaderLineColor != value);
                ((PieChartAppearance)this.doughnutChart).Labels.LeaderLineColor = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.LeaderLineColor", value));
                }
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-query all properties after this changes, which
        /// is how the four leader-line properties pick up their new read-only state from the
        /// converter.
        /// </summary>
        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_LeaderLinesVisible")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_LeaderLinesVisible")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DefaultValue(true)]
        public Boolean LeaderLinesVisible
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.LeaderLinesVisible;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.LeaderLinesVisible != value;
                ((PieChartAppearance)this.doughnutChart).Labels.LeaderLinesVisible = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.LeaderLinesVisible", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_LeaderLineThickness")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_LeaderLineThickness")]
        [Browsable(true)]
        [DefaultValue(1)]
        public Int32 LeaderLineThickness
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.LeaderLineThickness;
            }
            set
            {
                Boolean changed = ((PieChartAppearance)this.doughnutChart).Labels.LeaderLineThickness != value;
                ((PieChartAppearance)this.doughnutChart).Labels.LeaderLineThickness = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.LeaderLineThickness", value));
                }
            }
        }

        /// <summary>
        /// RefreshProperties.All lets the grid re-evaluate the read-only state of every other label
        /// property after Visible changes.
        /// </summary>
        [LocalizableDisplayName("Charts_N_DoughnutChart_Labels_Visible")]
        [LocalizableDescription("Charts_D_DoughnutChart_Labels_Visible")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DefaultValue(true)]
        public Boolean Visible
        {
            get
            {
                return ((PieChartAppearance)this.doughnutChart).Labels.Visible;
            }
            set
            {
                // The early return keeps the caches intact: a second hide would otherwise
                // overwrite them with the already blanked values (false, Transparent, 0) and lose
                // the earlier settings.
                if (((PieChartAppearance)this.doughnutChart).Labels.Visible == value) return;

                if (!value)
                {
                    /*
                     * when labels are turned off, value of LeaderLinesVisible, Fill Color, and Border Thickness
                     * are cached and set to false, transparent, and 0 respectively
                     */
                    this.leaderLinesVisible = this.LeaderLinesVisible;
                    this.fillColor = this.FillColor;
                    this.borderThickness = this.BorderThickness;

                    // These go through the public setters, so each raises its own SettingChanged
                    // when it actually changes, before the Visible notification below.
                    this.LeaderLinesVisible = false;
                    this.FillColor = Color.Transparent;
                    this.BorderThickness = 0;
                }
                else
                {
                    // Writes the cache back; for example a fill of Red and a thickness of 2 before
                    // hiding come back as Red and 2. A value written to any of these three while
                    // hidden is replaced here by the cached one.
                    this.LeaderLinesVisible = this.leaderLinesVisible;
                    this.FillColor = this.fillColor;
                    this.BorderThickness = this.borderThickness;
                }

                ((PieChartAppearance)this.doughnutChart).Labels.Visible = value;
                // Raised after Labels.Visible is written and after the notifications of the
                // dependent properties.
                OnSettingChanged(new SettingChangedArgs("DoughnutChart.Labels.Visible", value));
            }
        }

        public override string ToString()
        {
            // Gives "(Labels Visible)" or "(Labels Not Visible)" as the one-line text for the
            // collapsed object.
            return "(Labels " + ((this.Visible) ? "" : "Not ") + "Visible)";
        }

        public class ChartPieLabelAppearanceTypeConverter : ExpandablePropertiesTypeConverter<ChartPieLabelAppearance>
        {
            /// <summary>
            /// Properties locked while labels are hidden; Visible itself is absent, so it stays
            /// editable and can turn the labels back on.
            /// </summary>
            private static List<String> s_proplist = new List<string>(new string[] 
                {
                    "BorderColor",
                    "BorderDrawStyle",
                    "BorderThickness",
                    "FillColor",
                    "Font",
                    "FontColor",
                    "LeaderDrawStyle",
                    "LeaderEndStyle",
                    "LeaderLineColor",
                    "LeaderLinesVisible",
                    "LeaderLineThickness"
                }
            );

            /// <summary>
            /// Subset that is additionally locked when LeaderLinesVisible is false;
            /// LeaderLinesVisible is not in it, so it can re-enable them.
            /// </summary>
            private static List<String> s_leaderLineProplist = new List<string>(new string[] 
                {
                    "LeaderDrawStyle",
                    "LeaderEndStyle",
                    "LeaderLineColor",
                    "LeaderLineThickness"
                }
            );

            /// <summary>
            /// Display order: Visible first, then border, fill and font settings, then
            /// LeaderLinesVisible ahead of the leader-line properties it controls.
            /// </summary>
            private static string[] s_sortlist = new string[] 
            {
                "Visible",
                "BorderColor",
                "BorderDrawStyle",
                "BorderThickness",
                "FillColor",
                "Font",
                "FontColor",
                "LeaderLinesVisible",
                "LeaderDrawStyle",
                "LeaderEndStyle",
                "LeaderLineColor",
                "LeaderLineThickness"
            };

            /// <summary>
            /// Read-only state comes from the live component. For example, with Visible true and
            /// LeaderLinesVisible false, LeaderLineColor gets ReadOnlyAttribute.Yes while
            /// BorderColor gets No; with Visible false every listed property gets Yes. Names
            /// outside s_proplist, such as Visible, get EmptyAttributes, so no read-only attribute
            /// is added here.
            /// </summary>
            protected override Attribute[] GetPropertyAttributes(ChartPieLabelAppearance component, PropertyDescriptor property)
            {
                if (s_proplist.Contains(property.Name))
                {
                    if (component.Visible)
                    {
                        if (s_leaderLineProplist.Contains(property.Name))
                        {
                            if (component.LeaderLinesVisible)
                            {
                                return new Attribute[] { ReadOnlyAttribute.No };
                            }
                            else
                            {
                                return new Attribute[] { ReadOnlyAttribute.Yes };
                            }
                        }
                        else
                        {
                            return new Attribute[] { ReadOnlyAttribute.No };
                        }
                    }
                    else
                    {
                        return new Attribute[] { ReadOnlyAttribute.Yes };
                    }
                }

                return EmptyAttributes;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // PropertyDescriptorCollection.Sort places the named properties first in
                // s_sortlist order and puts any others after them in the default order.
                return base.GetProperties(context, value, attributes).Sort(s_sortlist);
            }
        }
    }
}
