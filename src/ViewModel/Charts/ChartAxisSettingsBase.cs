/*
 * Base for settings tied to one chart axis. It keeps the axis appearance and axis type, takes the
 * owning chart as its property source, and tags each property's category and display name with the
 * axis type so that several axes can share one grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Win.UltraWinChart;
using Infragistics.UltraChart.Resources.Appearance;

namespace Quest.PowerGUI.ViewModel.Charts {
    public abstract class ChartAxisSettingsBase : ChartSettings {
        /// <summary>
        /// The axis's ChartComponent must be an UltraChart; any other object makes this cast throw.
        /// </summary>
        public ChartAxisSettingsBase(AxisAppearance axis, AxisType type) : base((UltraChart)axis.ChartComponent) {
            this.Axis = axis;
            this.AxisType = type;
        }
        protected override void PrepareAttributes(PropertyDescriptor property, Dictionary<Type, Attribute> attributes) {
            base.PrepareAttributes(property, attributes);
            if (attributes.ContainsKey(typeof(CategoryAttribute))) {
                CategoryAttribute oldCat = (CategoryAttribute)attributes[typeof(CategoryAttribute)];
                // Example: for an axis type named X, the category Axis becomes {X} Axis, and the
                // display name below gets the same prefix.
                attributes[typeof(CategoryAttribute)] = new CategoryAttribute("{" + AxisType.ToString() + "} " + oldCat.Category);
            }

            if (!string.IsNullOrEmpty(property.DisplayName)) {
                attributes[typeof(DisplayNameAttribute)] = new DisplayNameAttribute("{" + AxisType.ToString() + "} " + property.DisplayName);
            }
        }
        [Browsable(false)]
        public AxisAppearance Axis {
            get;
            private set;
        }
        [Browsable(false)]
        public AxisType AxisType {
            get;
            private set;
        }
        /// <summary>
        /// Keeps settings of the same class but for different axes apart when they are saved and
        /// restored.
        /// </summary>
        protected override string ID {
            get {
                return AxisType.ToString();
            }
        }
    }
}
