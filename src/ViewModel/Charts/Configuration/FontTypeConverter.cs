using System.Drawing;

namespace Quest.PowerGUI.ViewModel.Charts.Configuration
{
    /// <summary>
    /// Converter of the chart settings' fonts in the property grid: a font is edited as text or by its parts.
    /// </summary>
    public class FontTypeConverter : FontConverter
    {
    }
}
