// Stand-in for the Infragistics WinForms chart control (UltraChart). It draws nothing: it holds the chart's
// appearance values, its bound data and label renderers, and saves/loads those values as preset XML.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Infragistics.UltraChart.Resources;
using Infragistics.UltraChart.Resources.Appearance;

namespace Infragistics.Win.UltraWinChart
{
    public class UltraChart : IChartComponent, IDisposable
    {
        #region Preset XML names

        private const string XML_RootElement = "UltraChart";
        private const string XML_ItemSeparator = ";";

        #endregion

        public UltraChart()
        {
            Axis = new ChartGridAppearance(this);
            LineChart = new LineChartAppearance(this);
        }

        /// <summary>
        /// Releases the control; the stand-in holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #region Appearance

        /// <summary>
        /// The kind of chart drawn from the data.
        /// </summary>
        public Infragistics.UltraChart.Shared.Styles.ChartType ChartType { get; set; }

        public ChartGridAppearance Axis { get; }
        public ColorAppearance ColorModel { get; } = new ColorAppearance();
        public ColumnChartAppearance ColumnChart { get; } = new ColumnChartAppearance();
        public DataAppearance Data { get; } = new DataAppearance();
        public DoughnutChartAppearance DoughnutChart { get; } = new DoughnutChartAppearance();
        public LegendAppearance Legend { get; } = new LegendAppearance();
        public LineChartAppearance LineChart { get; }
        public ScatterChartAppearance ScatterChart { get; } = new ScatterChartAppearance();
        public StackAppearance StackChart { get; } = new StackAppearance();
        public WinTooltipAppearance Tooltips { get; } = new WinTooltipAppearance();

        #endregion

        #region Data

        /// <summary>
        /// Custom label renderers (IRenderLabel) by the token that label format strings name as "&lt;TOKEN&gt;".
        /// </summary>
        public Hashtable LabelHash { get; set; }

        public object DataSource { get; set; }

        /// <summary>
        /// Binds the chart to DataSource; as nothing is drawn, the bound data is DataSource itself.
        /// </summary>
        public void DataBind()
        {
        }

        #endregion

        #region Presets

        /// <summary>
        /// Writes every appearance value as XML: one element per appearance object, one attribute per value.
        /// The stream is left open.
        /// </summary>
        public void SavePreset(Stream stream, string presetName, string presetDescription, WinChartHelper.PresetType presetType)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true,
                CloseOutput = false,
                Encoding = new UTF8Encoding(false)
            };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement(XML_RootElement);
                writer.WriteAttributeString("PresetName", presetName);
                writer.WriteAttributeString("PresetDescription", presetDescription);
                writer.WriteAttributeString("PresetType", presetType.ToString());
                WriteValues(writer, this);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Applies the values of preset XML written by SavePreset (found anywhere in the document).
        /// Unless reset is set, values the preset does not mention are kept.
        /// </summary>
        public void LoadPreset(TextReader reader, bool reset)
        {
            if (reset)
            {
                MemoryStream defaults = new MemoryStream();
                new UltraChart().SavePreset(defaults, string.Empty, string.Empty, WinChartHelper.PresetType.All);
                defaults.Position = 0;
                LoadPreset(new StreamReader(defaults), false);
            }
            XmlDocument preset = new XmlDocument();
            preset.XmlResolver = null;
            preset.Load(reader);
            ReadValues(this, (XmlElement)preset.GetElementsByTagName(XML_RootElement)[0]);
        }

        private static void WriteValues(XmlWriter writer, object appearance)
        {
            foreach (PropertyInfo property in GetProperties(appearance))
            {
                object value = property.GetValue(appearance, null);
                if (value != null && IsValue(property))
                    writer.WriteAttributeString(property.Name, ToText(value));
            }
            foreach (PropertyInfo property in GetProperties(appearance))
            {
                if (IsAppearance(property))
                {
                    writer.WriteStartElement(property.Name);
                    WriteValues(writer, property.GetValue(appearance, null));
                    writer.WriteEndElement();
                }
            }
            IList items = appearance as IList;
            if (items != null)
            {
                foreach (object item in items)
                {
                    writer.WriteStartElement(item.GetType().Name);
                    WriteValues(writer, item);
                    writer.WriteEndElement();
                }
            }
        }

        private void ReadValues(object appearance, XmlElement element)
        {
            Type type = appearance.GetType();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                PropertyInfo property = type.GetProperty(attribute.Name, PropertyFlags);
                if (property != null && IsValue(property))
                    property.SetValue(appearance, FromText(property.PropertyType, attribute.Value), null);
            }
            int index = 0;
            LineAppearanceCollection lines = appearance as LineAppearanceCollection;
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                    continue;
                if (lines != null)
                {
                    if (lines.Count <= index)
                        lines.Add(new LineAppearance(this));
                    ReadValues(lines[index++], child);
                    continue;
                }
                PropertyInfo property = type.GetProperty(child.Name, PropertyFlags);
                if (property != null && IsAppearance(property))
                    ReadValues(property.GetValue(appearance, null), child);
            }
        }

        private const BindingFlags PropertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static PropertyInfo[] GetProperties(object appearance)
        {
            return Array.FindAll(appearance.GetType().GetProperties(PropertyFlags), p => p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// A value saved as an attribute: settable, and convertible from text.
        /// </summary>
        private static bool IsValue(PropertyInfo property)
        {
            Type type = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : property.PropertyType;
            return property.CanWrite && System.ComponentModel.TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));
        }

        /// <summary>
        /// A nested appearance object of this library, saved as an element.
        /// </summary>
        private static bool IsAppearance(PropertyInfo property)
        {
            return property.PropertyType.IsClass && property.PropertyType.Assembly == typeof(UltraChart).Assembly;
        }

        private static string ToText(object value)
        {
            Array items = value as Array;
            if (items == null)
                return System.ComponentModel.TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
            string[] texts = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
                texts[i] = ToText(items.GetValue(i));
            return string.Join(XML_ItemSeparator, texts);
        }

        private static object FromText(Type type, string text)
        {
            if (!type.IsArray)
                return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            string[] texts = text.Split(new string[] { XML_ItemSeparator }, StringSplitOptions.RemoveEmptyEntries);
            Array items = Array.CreateInstance(type.GetElementType(), texts.Length);
            for (int i = 0; i < texts.Length; i++)
                items.SetValue(FromText(type.GetElementType(), texts[i]), i);
            return items;
        }

        #endregion
    }

    public static class WinChartHelper
    {
        /// <summary>
        /// Which values SavePreset writes.
        /// </summary>
        public enum PresetType { All }
    }
}

namespace Infragistics.UltraChart.Resources
{
    /// <summary>
    /// The chart an appearance object belongs to.
    /// </summary>
    public interface IChartComponent
    {
    }

    /// <summary>
    /// A custom label renderer put in UltraChart.LabelHash: gives the text of one label from its context.
    /// </summary>
    public interface IRenderLabel
    {
        string ToString(Hashtable context);
    }

    public static class DefaultConstants
    {
        public static System.Drawing.Printing.Margins D_LegendMargins
        {
            get { return new System.Drawing.Printing.Margins(5, 5, 5, 5); }
        }
    }
}

namespace Infragistics.UltraChart.Core.Primitives
{
    /// <summary>
    /// A drawn element of a chart.
    /// </summary>
    public abstract class Primitive
    {
    }
}
