/*
 * Exposes one axis's chart gridline settings (visibility, color, thickness, draw style,
 * transparency) as editable properties by reading and writing straight through to the chart
 * library's GridlinesAppearance object held in a field. Each setter writes the value and then
 * raises OnSettingChanged with an "Axis.GridLines.*" key, but only when the value actually
 * differed. The nested type converter expands the object in a property grid, lists Visible first
 * and marks the other four properties read-only whenever Visible is false. Visible refreshes all
 * properties when it changes, so that read-only state is recomputed.
 */
using System.Collections.Generic;

using Quest.PowerGUI.ViewModel.Charts.Configuration;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Hooks the nested converter into component-model lookups, so a property grid shows this
    /// object as an expandable node and calls the converter for each child property's attributes
    /// and ordering.
    /// </summary>
    [System.ComponentModel.TypeConverter ( typeof ( ChartGridlinesAppearance.ChartGridlinesAppearanceTypeConverter ) )]
    public sealed class ChartGridlinesAppearance : ChartAxisAppearanceBase
    {
        #region Constructor
        
		/// <summary>
		/// Nothing is copied: every property reads and writes the passed-in library object, so
		/// edits here appear on the chart immediately and edits made directly on that object show
		/// up here too.
		/// </summary>
		public ChartGridlinesAppearance ( ChartAxisSettingsBase chartAxisSettings, Infragistics.UltraChart.Resources.Appearance.GridlinesAppearance gridlinesAppearance ) : base ( chartAxisSettings )
		{
            this.gridlinesAppearance = gridlinesAppearance; 
		}
        
        #endregion

        public override string ToString ()
        {
            // Gives the collapsed summary text in the grid, for example "(Gridlines Visible)" when
            // shown and "(Gridlines Not Visible)" when hidden.
            return "(Gridlines " + (Visible ? "" : "Not ") + "Visible)";
        }

        public class ChartGridlinesAppearanceTypeConverter : ExpandablePropertiesTypeConverter<ChartGridlinesAppearance>
        {
            protected override System.Attribute[] GetPropertyAttributes ( ChartGridlinesAppearance component, System.ComponentModel.PropertyDescriptor property )
            {
                // Only the four styling properties named in s_proplist get a ReadOnly attribute;
                // with gridlines hidden they are greyed out, with gridlines shown they become
                // editable again.
                if ( s_proplist.Contains ( property.Name ) )
                {
                    if ( component.Visible )
                        return new System.Attribute[] { System.ComponentModel.ReadOnlyAttribute.No };
                    else
                        return new System.Attribute[] { System.ComponentModel.ReadOnlyAttribute.Yes };
                }
                // Properties not in the list, Visible included, get no extra attribute from this
                // converter.
                return EmptyAttributes;
            }

            /// <summary>
            /// Entries are matched against PropertyDescriptor.Name, so they must spell the C#
            /// property names exactly; a renamed property would silently stay editable.
            /// </summary>
            private static List<string> s_proplist = new List<string> ( new string[] 
                { 
                    "AlphaLevel",
                    "Color",
                    "DrawStyle",
                    "Thickness"
                 } );

                #region GetProperties Method

            public override System.ComponentModel.PropertyDescriptorCollection GetProperties ( System.ComponentModel.ITypeDescriptorContext context, object value, System.Attribute[] attributes )
            {
                // PropertyDescriptorCollection.Sort puts the named properties first in the given
                // order and sorts the rest alphabetically, so Visible heads the list above
                // AlphaLevel, Color, DrawStyle and Thickness.
                return base.GetProperties ( context, value, attributes ).Sort ( new string[] { "Visible" } );
            }

                #endregion
        }



            #region Visible
        /// <summary>
        /// RefreshProperties.All makes the grid query attributes again after Visible changes, which
        /// is what lets GetPropertyAttributes switch the other four properties between read-only
        /// and editable.
        /// </summary>
        [LocalizableDescription("Charts_D_Gridlines_Visible")]
        [LocalizableDisplayName("Charts_N_Gridlines_Visible")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.NotifyParentProperty ( true )]
        [System.ComponentModel.Browsable(true)]
        public bool Visible
        {
            get { return gridlinesAppearance.Visible; }
            set
            {
                // The comparison is taken before the write; the value is then stored either way
                // and the event fires only on a real change, so handlers see the new value already
                // in place.
                bool changed = gridlinesAppearance.Visible != value;
                gridlinesAppearance.Visible = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Axis.GridLines.Visible", value ) );
            }
        }
            #endregion
            #region Color
        [LocalizableDescription("Charts_D_Gridlines_Color")]
        [LocalizableDisplayName("Charts_N_Gridlines_Color")]
        [System.ComponentModel.NotifyParentProperty ( true )]
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Color Color
        {
            get { return gridlinesAppearance.Color; }
            set
            {
                bool changed = gridlinesAppearance.Color != value;
                gridlinesAppearance.Color = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Axis.GridLines.Color", value ) );
            }
        }
            #endregion
            #region Thickness
        [LocalizableDescription("Charts_D_Gridlines_Thickness")]
        [LocalizableDisplayName("Charts_N_Gridlines_Thickness")]
        [System.ComponentModel.NotifyParentProperty ( true )]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(1)]
        public int Thickness
        {
            get { return gridlinesAppearance.Thickness; }
            set
            {
                bool changed = gridlinesAppearance.Thickness != value;
                gridlinesAppearance.Thickness = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Axis.GridLines.Thickness", value ) );
            }
        }
            #endregion

            #region DrawStyle
        [LocalizableDescription("Charts_D_Gridlines_DrawStyle")]
        [LocalizableDisplayName("Charts_N_Gridlines_DrawStyle")]
        [System.ComponentModel.NotifyParentProperty ( true )]
        [System.ComponentModel.Browsable(true)]
        public Infragistics.UltraChart.Shared.Styles.LineDrawStyle DrawStyle
        {
            get { return gridlinesAppearance.DrawStyle; }
            set
            {
                bool changed = gridlinesAppearance.DrawStyle != value;
                gridlinesAppearance.DrawStyle = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Axis.GridLines.DrawStyle", value ) );
            }
        }
            #endregion

            #region AlphaLevel
        [LocalizableDescription("Charts_D_Gridlines_AlphaLevel")]
        [LocalizableDisplayName("Charts_N_Gridlines_AlphaLevel")]
        [System.ComponentModel.NotifyParentProperty ( true )]
        [System.ComponentModel.Browsable(true)]
        public byte AlphaLevel
        {
            get { return gridlinesAppearance.AlphaLevel; }
            set
            {
                bool changed = gridlinesAppearance.AlphaLevel != value;
                gridlinesAppearance.AlphaLevel = value;
                if ( changed )
                    OnSettingChanged ( new SettingChangedArgs ( "Axis.GridLines.AlphaLevel", value ) );
            }
        }
            #endregion


        /// <summary>
        /// Chart library object that backs every property; set once in the constructor and never
        /// replaced.
        /// </summary>
        private Infragistics.UltraChart.Resources.Appearance.GridlinesAppearance gridlinesAppearance;

    }
}
