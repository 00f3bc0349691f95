/*
 * Binds one chart definition, identified by its index, to one slot of the chart's custom colour
 * palette. Before every read or write, the palette is grown with generated colours so the slot
 * exists. The colour is saved to XML as one invariant-format Color element, and the whole palette
 * array is kept as the stored custom value. Through IDefinitionDependentSetting, removing a
 * definition drops its colour and shifts later ones down, while adding or forcing a definition
 * only grows the palette.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartDefinitionColorSettings : ChartSettings, IDefinitionDependentSetting
    {
        #region XML elements

        private const string XML_ColorElement = "Color";

        #endregion

        #region Construction

        public ChartDefinitionColorSettings(int chartDefinitionIndex, Infragistics.Win.UltraWinChart.UltraChart propertySource) : base(propertySource)
        {
            ChartDefinitionIndex = chartDefinitionIndex;
        }

        #endregion
        
        #region Properties

        [LocalizableDisplayName("Charts_N_Color_DefinitionColor"),
        LocalizableDescription("Charts_D_Color_DefinitionColor"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_ColorCategory"), Browsable(true)]
        public Color DefinitionColor
        {
            get
            {
                // Growing first keeps the indexer below from going out of range when the palette
                // is shorter than this definition's index.
                FixPaletteColorCount(ChartDefinitionIndex);
                return PropertySource.ColorModel.CustomPalette[ChartDefinitionIndex];
            }
            set
            {
                FixPaletteColorCount(ChartDefinitionIndex);
                var palette = PropertySource.ColorModel.CustomPalette;
                var changed = palette[ChartDefinitionIndex] != value;
                palette[ChartDefinitionIndex] = value;
                // The edited array is assigned back, so the chart's CustomPalette setter runs with
                // the new colour in it.
                PropertySource.ColorModel.CustomPalette = palette;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("DefinitionColor", value));
            }
        }

        #endregion


        #region ExternalSettingsStorage

        protected override bool ShouldSerializeCustomProperties => true;

        protected override void SaveCustomProperties(XmlElement properties)
        {
            var el = properties.OwnerDocument.CreateElement(XML_ColorElement);
            // The colour is written as an invariant string, so XML saved under one culture parses
            // the same under another.
            el.InnerText = _colorConverter.ConvertToInvariantString(DefinitionColor);
            properties.AppendChild(el);
        }

        protected override void ParseCustomProperties(XmlNode properties)
        {
            // This reads the InnerText of the whole properties node, which is the text of the
            // single Color element that SaveCustomProperties writes.
            DefinitionColor = (Color) _colorConverter.ConvertFromInvariantString(properties.InnerText);
        }

        protected override object StoreCustomPropertiesCore()
        {
            return PropertySource.ColorModel.CustomPalette;
        }

        protected override void RestoreCustomPropertiesCore(CustomPropertiesStorage storage)
        {
            // A null stored value leaves the current palette untouched.
            if (storage.Value == null)
                return;
            PropertySource.ColorModel.CustomPalette = (Color[])storage.Value;
        }

        #endregion

        #region Definition Depended Operations

        [Browsable(false)]
        public int ChartDefinitionIndex { get; private set; }

        private void FixPaletteColorCount(int definitionIndex)
        {
            if (PropertySource.ColorModel.CustomPalette.Length > definitionIndex)
                return;
            // For example, with a palette of 2 and index 4, a 5-slot array is built: the 2
            // existing colours are copied, and 3 generated ones fill slots 2 to 4. The generator
            // is given the current palette as UsedColors.
            var newClrs = new Color[definitionIndex + 1];
            PropertySource.ColorModel.CustomPalette.CopyTo(newClrs, 0);
            var gen = new ColorGenerator { UsedColors = PropertySource.ColorModel.CustomPalette };
            gen.Next(definitionIndex + 1 - PropertySource.ColorModel.CustomPalette.Length).CopyTo(newClrs, PropertySource.ColorModel.CustomPalette.Length);
            PropertySource.ColorModel.CustomPalette = newClrs;
        }

        void IDefinitionDependentSetting.RemoveDefinition(int index)
        {
            // Filtering by position drops only the removed slot and shifts later colours down by
            // one. If that leaves the palette empty, it is replaced by one generated colour, so
            // the palette is never left empty.
            var newClrs = PropertySource.ColorModel.CustomPalette.Where((clr, idx) => idx != index).ToArray();
            if (newClrs.Length == 0)
                PropertySource.ColorModel.CustomPalette = new ColorGenerator().Next(1);
            else
                PropertySource.ColorModel.CustomPalette = newClrs;
        }
        void IDefinitionDependentSetting.AddDefinition()
        {
            // Grows the palette only up to ChartDefinitionIndex - 1, and does nothing if it is
            // already that long.
            FixPaletteColorCount(ChartDefinitionIndex - 1);
        }
        void IDefinitionDependentSetting.ForceDefinition(int index)
        {
            FixPaletteColorCount(index);
        }

        #endregion

        #region Static Members
        /// <summary>
        /// One converter instance is shared by every instance, for the XML conversions.
        /// </summary>
        private static System.Drawing.ColorConverter _colorConverter = new System.Drawing.ColorConverter();
        #endregion
    }
}
