/*
 * Exposes the look of one chart axis to a property grid: line colour, draw style, end cap,
 * thickness and extent, plus nested gridline and scroll-scale objects. Each scalar property reads
 * and writes the wrapped AxisAppearance directly and raises a setting-changed notification only
 * when the value actually differs. SkipExtent lets callers zero the extent for a time and later
 * restore the width it remembered. Display names, descriptions and categories come from the
 * attributes, which the base classes rewrite when the grid asks for properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;

namespace Quest.PowerGUI.ViewModel.Charts {
    public sealed class ChartAxisAppearenceSettings : ChartAxisSettingsBase {
        /// <summary>
        /// Holds the extent saved by SkipExtent(true). It starts at the declared default of 80, so
        /// an unskip with no earlier skip still has a width to restore when the extent is zero.
        /// </summary>
        private int extentTemp = 80;
        public ChartAxisAppearenceSettings(AxisAppearance axis, AxisType type) : base(axis, type) {
            // The nested objects are created once here and their setters are private, so each
            // lives as long as this settings object.
            MajorGridLines = new ChartGridlinesAppearance(this, Axis.MajorGridLines);
            MinorGridLines = new ChartGridlinesAppearance(this, Axis.MinorGridLines);
            ScrollScale = new ChartScrollScaleAppearance(this);
        }
        /// <summary>
        /// Adds nothing beyond the axis base, which prefixes the axis type to the category and the
        /// display name.
        /// </summary>
        protected override void PrepareAttributes(PropertyDescriptor property, Dictionary<Type, Attribute> attributes) {
            base.PrepareAttributes(property, attributes);
        }

        /// <summary>
        /// Example: with extent 50, SkipExtent(true) stores 50 and sets 0, and SkipExtent(false)
        /// then sees 0 and restores 50. Two skips in a row store 0 the second time, so the restore
        /// falls back to 80.
        /// </summary>
        public void SkipExtent(bool skip) {
            if (skip) {
                extentTemp = this.Extent;
                this.Extent = 0;
            }
            else {
                // A non-zero extent set between skip and unskip is kept; only a zero extent gets
                // restored.
                if (this.Extent == 0)
                    this.Extent = extentTemp == 0 ? 80 : extentTemp;
            }
        }

        [LocalizableDescription("Charts_D_Axis_Extent"),
        LocalizableDisplayName("Charts_N_Axis_Extent"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true),
        DefaultValue(80)]
        public int Extent {
            get {
                return Axis.Extent;
            }
            set {
                // The values are compared before assigning so the event fires only for real
                // changes. Assigning an equal value still writes to the axis but stays silent.
                bool settingChanged = Axis.Extent != value;
                Axis.Extent = value;
                if (settingChanged)
                    OnSettingChanged(new SettingChangedArgs("Extent", value));
            }
        }

        [LocalizableDescription("Charts_D_Axis_LineColor"),
        LocalizableDisplayName("Charts_N_Axis_LineColor"),
        DefaultValue(typeof(System.Drawing.Color), "Black"), 
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true)]
        public System.Drawing.Color LineColor {
            get {
                return Axis.LineColor;
            }
            set {
                // Color equality compares the whole struct, so a named colour and the same ARGB
                // value built another way count as different and do raise the event.
                bool settingChanged = Axis.LineColor != value;
                Axis.LineColor = value;
                if (settingChanged)
                    OnSettingChanged(new SettingChangedArgs("LineColor", value));
            }
        }

        [LocalizableDescription("Charts_D_Axis_LineDrawStyle"),
        LocalizableDisplayName("Charts_N_Axis_LineDrawStyle"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true),
        DefaultValue(Infragistics.UltraChart.Shared.Styles.LineDrawStyle.Solid)]
        public Infragistics.UltraChart.Shared.Styles.LineDrawStyle LineDrawStyle {
            get {
                return Axis.LineDrawStyle;
            }
            set {
                bool settingChanged = Axis.LineDrawStyle != value;
                Axis.LineDrawStyle = value;
                if (settingChanged)
                    OnSettingChanged(new SettingChangedArgs("LineDrawStyle", value));
            }
        }

        [LocalizableDescription("Charts_D_Axis_LineEndCapStyle"),
        LocalizableDisplayName("Charts_N_Axis_LineEndCapStyle"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true),
        DefaultValue(Infragistics.UltraChart.Shared.Styles.LineCapStyle.Flat)]
        public Infragistics.UltraChart.Shared.Styles.LineCapStyle LineEndCapStyle {
            get {
                return Axis.LineEndCapStyle;
            }
            set {
                bool settingChanged = Axis.LineEndCapStyle != value;
                Axis.LineEndCapStyle = value;
                if (settingChanged)
                    OnSettingChanged(new SettingChangedArgs("LineEndCapStyle", value));
            }
        }

        [LocalizableDescription("Charts_D_Axis_LineThickness"),
        LocalizableDisplayName("Charts_N_Axis_LineThickness"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true),
        DefaultValue(2)]
        public int LineThickness {
            get {
                return Axis.LineThickness;
            }
            set {
                bool settingChanged = Axis.LineThickness != value;
                Axis.LineThickness = value;
                if (settingChanged)
                    OnSettingChanged(new SettingChangedArgs("LineThickness", value));
            }
        }

        /// <summary>
        /// NotifyParentProperty lets edits inside the nested object refresh this property in the
        /// grid.
        /// </summary>
        [LocalizableDescription("Charts_D_Axis_MajorGridLines"),
        LocalizableDisplayName("Charts_N_Axis_MajorGridLines"),
        NotifyParentProperty(true),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true)]
        public ChartGridlinesAppearance MajorGridLines {
            get;
            // Set only in the constructor.
            private set;
        }

        [LocalizableDescription("Charts_D_Axis_MinorGridLines"),
        LocalizableDisplayName("Charts_N_Axis_MinorGridLines"),
        NotifyParentProperty(true),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true)]
        public ChartGridlinesAppearance MinorGridLines {
            get;
            private set;
        }

        [LocalizableDescription("Charts_D_Axis_ScrollScale"),
        LocalizableDisplayName("Charts_N_Axis_ScrollScale"),
        NotifyParentProperty(true),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_AxisCategory"),
        Browsable(true)]
        public ChartScrollScaleAppearance ScrollScale {
            get;
            private set;
        }
    }
}
