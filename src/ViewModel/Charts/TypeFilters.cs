using System;
using System.Collections;
using System.ComponentModel;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Enum converter that offers all values of its enum but the hidden ones.
    /// </summary>
    public abstract class EnumTypeFilter : EnumConverter
    {
        private readonly object[] hiddenValues;

        protected EnumTypeFilter(Type enumType, params object[] hiddenValues) : base(enumType)
        {
            this.hiddenValues = hiddenValues;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList values = new ArrayList(base.GetStandardValues(context));
            foreach (object value in hiddenValues)
                values.Remove(value);
            return new StandardValuesCollection(values);
        }
    }

    /// <summary>
    /// Label orientations offered by the property grid: no custom angle, which it does not edit.
    /// </summary>
    public class TextOrientationTypeFilter : EnumTypeFilter
    {
        public TextOrientationTypeFilter() : base(typeof(TextOrientation), TextOrientation.Custom)
        {
        }
    }

    /// <summary>
    /// Line icons offered by the property grid: no character icon, whose character it does not edit.
    /// </summary>
    public class IconTypeFilterForLine : EnumTypeFilter
    {
        public IconTypeFilterForLine() : base(typeof(SymbolIcon), SymbolIcon.Character)
        {
        }
    }

    /// <summary>
    /// Scatter point icons offered by the property grid: no character icon, whose character it does not edit.
    /// </summary>
    public class IconTypeFilterForScatter : EnumTypeFilter
    {
        public IconTypeFilterForScatter() : base(typeof(SymbolIcon), SymbolIcon.Character)
        {
        }
    }
}
