/*
 * Presents an axis's scroll-and-scale settings as an expandable object, forwarding each property
 * to the inherited Axis.ScrollScale and raising OnSettingChanged with an "Axis.ScrollScale." name
 * only when the value changed. NotifyParentProperty on each property lets the parent entry refresh
 * when one of them changes. The nested converter lists Visible first and locks Height, Scale,
 * Scroll and Width while the scroll scale is hidden. Visible carries RefreshProperties.All, so the
 * lock follows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Quest.PowerGUI.ViewModel.Charts
{
    [TypeConverter(typeof(ChartScrollScaleAppearance.ChartScrollScaleAppearanceTypeConverter))]
    public sealed class ChartScrollScaleAppearance : ChartAxisAppearanceBase
    {
        /// <summary>
        /// Passes the owning axis settings to the base; every property below reads and writes
        /// through the inherited Axis member.
        /// </summary>
        public ChartScrollScaleAppearance(ChartAxisSettingsBase chartAxisSettings)
            : base(chartAxisSettings)
        {
        }

        [LocalizableDisplayName("Charts_N_ScrollScale_Height")]
        [LocalizableDescription("Charts_D_ScrollScale_Height")]
        [Browsable(true)]
        [DefaultValue(10)]
        [NotifyParentProperty(true)]
        public Int32 Height
        {
            get
            {
                return this.Axis.ScrollScale.Height;
            }
            set
            {
                Boolean changed = this.Axis.ScrollScale.Height != value;
                this.Axis.ScrollScale.Height = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("Axis.ScrollScale.Height", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_ScrollScale_Scale")]
        [LocalizableDescription("Charts_D_ScrollScale_Scale")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Double Scale
        {
            get
            {
                return this.Axis.ScrollScale.Scale;
            }
            set
            {
                Boolean changed = this.Axis.ScrollScale.Scale != value;
                this.Axis.ScrollScale.Scale = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("Axis.ScrollScale.Scale", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_ScrollScale_Scroll")]
        [LocalizableDescription("Charts_D_ScrollScale_Scroll")]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        public Double Scroll
        {
            get
            {
                return this.Axis.ScrollScale.Scroll;
            }
            set
            {
                Boolean changed = this.Axis.ScrollScale.Scroll != value;
                this.Axis.ScrollScale.Scroll = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("Axis.ScrollScale.Scroll", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_ScrollScale_Visible")]
        [LocalizableDescription("Charts_D_ScrollScale_Visible")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public Boolean Visible
        {
            get
            {
                return this.Axis.ScrollScale.Visible;
            }
            set
            {
                Boolean changed = this.Axis.ScrollScale.Visible != value;
                // Turning the scroll scale off changes nothing else; the other four properties
                // keep their values and are only made read-only by the converter.
                this.Axis.ScrollScale.Visible = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("Axis.ScrollScale.Visible", value));
                }
            }
        }

        [LocalizableDisplayName("Charts_N_ScrollScale_Width")]
        [LocalizableDescription("Charts_D_ScrollScale_Width")]
        [Browsable(true)]
        [DefaultValue(15)]
        [NotifyParentProperty(true)]
        public Int32 Width
        {
            get
            {
                return this.Axis.ScrollScale.Width;
            }
            set
            {
                Boolean changed = this.Axis.ScrollScale.Width != value;
                this.Axis.ScrollScale.Width = value;

                if (changed)
                {
                    OnSettingChanged(new SettingChangedArgs("Axis.ScrollScale.Width", value));
                }
            }
        }

        public override string ToString()
        {
            // Gives "(ScrollScale Visible)" or "(ScrollScale Not Visible)" as the collapsed text.
            return "(ScrollScale " + ((this.Visible) ? "" : "Not ") + "Visible)";
        }

        public class ChartScrollScaleAppearanceTypeConverter : ExpandablePropertiesTypeConverter<ChartScrollScaleAppearance>
        {
            /// <summary>
            /// Every property except Visible; these are editable only while the scroll scale is
            /// visible.
            /// </summary>
            static List<string> s_proplist = new List<string>(new string[]
            {
                "Height",
                "Scale",
                "Scroll",
                "Width"
            });

            /// <summary>
            /// Example: with Visible false, Width gets ReadOnlyAttribute.Yes. Visible is not listed
            /// and gets EmptyAttributes, so it stays changeable and can show the scale again.
            /// </summary>
            protected override Attribute[] GetPropertyAttributes(ChartScrollScaleAppearance component, PropertyDescriptor property)
            {
                if (s_proplist.Contains(property.Name))
                {
                    if (component.Visible)
                    {
                        return new Attribute[] { ReadOnlyAttribute.No };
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
                // Only Visible is named, so it is listed first and the rest follow in the default
                // order.
                return base.GetProperties(context, value, attributes).Sort(new string[] { "Visible" });
            }
        }
    }
}
