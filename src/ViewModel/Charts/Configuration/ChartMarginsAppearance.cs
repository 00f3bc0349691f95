using System.Collections;
using System.ComponentModel;

namespace Quest.PowerGUI.ViewModel.Charts.Configuration
{
    /// <summary>
    /// Margins of the chart legend. A value: the property grid edits a side by making new margins,
    /// so that the owning setting sees the change.
    /// </summary>
    [TypeConverter(typeof(ChartMarginsAppearance.ChartMarginsAppearanceTypeConverter))]
    public sealed class ChartMarginsAppearance
    {
        public ChartMarginsAppearance(int bottom, int left, int right, int top)
        {
            Bottom = bottom;
            Left = left;
            Right = right;
            Top = top;
        }

        public int Bottom { get; private set; }

        public int Left { get; private set; }

        public int Right { get; private set; }

        public int Top { get; private set; }

        public class ChartMarginsAppearanceTypeConverter : ExpandableObjectConverter
        {
            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
            {
                return new ChartMarginsAppearance((int)propertyValues["Bottom"], (int)propertyValues["Left"],
                    (int)propertyValues["Right"], (int)propertyValues["Top"]);
            }
        }
    }
}
