/*
 * Implements label skipping for one axis, once for item labels and once for series labels. Each
 * class keeps a skip value of at least 1. On construction, on every real change and on a
 * successful load, it rebuilds a SkipLabelRender and stores it in PropertySource.LabelHash under a
 * key such as "SKIP_LABELS_X". It then sets the axis's item or series label format to Custom with
 * the format string "<key>", so labels are produced by that renderer. The skip value is saved to
 * and read from a child XML element of the custom properties node.
 */
#region Using directives

using 	System;
using	System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
using System.Collections;
using System.Xml;

#endregion

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Skip settings for item labels. The key prefix "SKIP_LABELS_" differs from the series prefix,
    /// so both renderers for one axis can share LabelHash.
    /// </summary>
    [CLSCompliant(false)]
    public class ChartSkipLabelsSettings :  ChartAxisSettingsBase
    {
        #region .Ctor

        public ChartSkipLabelsSettings ( AxisAppearance axis, AxisType type ) : base ( axis, type )
        {
            // The skip type is assigned only here and is only read afterwards.
            _skipType = SkipType.DrawEveryIndex;
            _skipValue = 1;
            // The renderer and custom format are installed at once, so the axis uses skipping with
            // the default value 1 before any edit.
            SetLabelRender();
        }

        #endregion


        #region Properties
        [Browsable( false )]
        public SkipType LabelsSkipType
        {
            get { return _skipType; }
        }

        [Browsable( false )]
        public uint LabelsSkipValue
        {
            get { return _skipValue; }
            set 
            {
                // 0 is treated as 1, so the value stays at 1 or above. Example: setting 0 while
                // the value is already 1 changes nothing and raises no event.
                if (value == 0)
                    value = 1;

                bool raiseSettingsChanged = ( _skipValue != value );
                _skipValue = value;
                if ( raiseSettingsChanged )
                {
                    // The renderer is rebuilt before the event, so handlers already see the new
                    // renderer in LabelHash.
                    SetLabelRender();
                    OnSettingChanged(new SettingChangedArgs("Labels.SkipValue", value));
                }
            }
        }


        [Browsable(false)]
        public string LabelsFormat
        {
            get
            {
                // Example: for AxisType.X this gives "SKIP_LABELS_X", and the axis format string
                // becomes "<SKIP_LABELS_X>".
                return string.Format(SkipLabelFormat, AxisType.ToString());
            }
        }
        #endregion
        #region Overriden Members

        protected override void SaveCustomProperties ( XmlElement properties )
        {
            // Writes a SkipLabels child carrying a SkipValue attribute, the same element and
            // attribute that ParseCustomProperties reads back.
            XmlElement skipLabelsEl = properties.OwnerDocument.CreateElement(XML_SkipLabelsElement);
            skipLabelsEl.SetAttribute(XML_SkipValueAttribute, LabelsSkipValue.ToString());
            properties.AppendChild(skipLabelsEl);
        }

        protected override void ParseCustomProperties ( XmlNode properties )
        {
            // The current value is the fallback, so input that is missing or bad leaves the
            // setting unchanged.
            uint val = _skipValue;
            bool ok = false;

            try
            {
                // A missing element throws on the null indexer result. Non-numeric, negative or
                // too-large text throws from uint.Parse. Each of these is swallowed by the catch
                // below.
                val = uint.Parse(properties[XML_SkipLabelsElement].Attributes[XML_SkipValueAttribute].Value);
                ok = true;
                // A stored 0 is rejected rather than turned into 1, so it keeps the previous
                // value.
                if (val == 0)
                    ok = false;
            }
            catch (Exception) {}

            // A successful load sets the field directly and rebuilds the renderer, but raises no
            // setting-changed event.
            if (ok)
            {
                _skipValue = val;
                SetLabelRender();
            }
        }

        /// <summary>
        /// Returns true unconditionally, whatever the current skip value.
        /// </summary>
        protected override bool ShouldSerializeCustomProperties
        {
            get { return true; }
        }

        #endregion


        #region Implementation

        /// <summary>
        /// Creates the LabelHash table if it does not exist yet. It then replaces the renderer
        /// under this axis's key and points the axis's item-label format at that key.
        /// </summary>
        void SetLabelRender()
        {
            if (PropertySource.LabelHash == null)
                PropertySource.LabelHash = new Hashtable();

            // The skip description comes from PropertySource, so it reflects whatever that source
            // holds at rebuild time.
            SkipDescriptionBase descr = SkipDescriptionBase.GetLabelSkipDescription(PropertySource);
            PropertySource.LabelHash[LabelsFormat] = new SkipLabelRender(PropertySource,
                LabelsSkipValue, LabelsSkipType, descr, "ITEM_LABEL");

            // Any axis type other than X writes to the Y axis labels.
            if (AxisType == AxisType.X)
            {
                PropertySource.Axis.X.Labels.ItemFormat = AxisItemLabelFormat.Custom;
                PropertySource.Axis.X.Labels.ItemFormatString = "<" + LabelsFormat + ">";
            }
            else
            {
                PropertySource.Axis.Y.Labels.ItemFormat = AxisItemLabelFormat.Custom;
                PropertySource.Axis.Y.Labels.ItemFormatString = "<" + LabelsFormat + ">";
            }
        }
        #endregion Implementation
        #region Data members

        /// <summary>
        /// The {0} is filled with AxisType.ToString().
        /// </summary>
        const string SkipLabelFormat = "SKIP_LABELS_{0}";

        const string XML_SkipLabelsElement = "SkipLabels";
        const string XML_SkipValueAttribute = "SkipValue";

        SkipType _skipType;
        uint _skipValue;

        #endregion

    }

    /// <summary>
    /// Skip settings for series labels. This class mirrors ChartSkipLabelsSettings but uses the
    /// SkipSeriesLabels XML element, the "SKIP_SERIES_LABELS_" key and Axis.Labels.SeriesLabels
    /// formatting.
    /// </summary>
    [CLSCompliant(false)]
    public class ChartSkipSeriesLabelsSettings : ChartAxisSettingsBase
    {
        #region .Ctor

        public ChartSkipSeriesLabelsSettings ( AxisAppearance axis, AxisType type) : base ( axis, type )
        {
            _skipType = SkipType.DrawEveryIndex;
            _skipValue = 1;
            SetLabelRender();
        }

        #endregion


        #region Properties
        [Browsable( false )]
        public SkipType SeriesLabelsSkipType
        {
            get { return _skipType; }
        }

        [Browsable( false )]
        public uint SeriesLabelsSkipValue
        {
            get { return _skipValue; }
            set 
            {
                // As with item labels, 0 becomes 1, and an event with "SeriesLabels.SkipValue" is
                // raised only when the stored value differs.
                if (value == 0)
                    value = 1;

                bool raiseSettingsChanged = ( _skipValue != value );
                _skipValue = value;
                if ( raiseSettingsChanged )
                {
                    SetLabelRender();
                    OnSettingChanged(new SettingChangedArgs("SeriesLabels.SkipValue", value));
                }
            }
        }

        [Browsable(false)]
        public string SeriesLabelsFormat
        {
            get
            {
                // Example: for AxisType.X this gives "SKIP_SERIES_LABELS_X", which is distinct
                // from the item-label key of the same axis.
                return string.Format(SkipLabelFormat, AxisType.ToString() );
            }
        }
        #endregion
        #region Overriden Members

        protected override void SaveCustomProperties ( XmlElement properties )
        {
            XmlElement skipLabelsEl = properties.OwnerDocument.CreateElement(XML_SkipSeriesLabelsElement);
            skipLabelsEl.SetAttribute(XML_SkipValueAttribute, SeriesLabelsSkipValue.ToString());
            properties.AppendChild(skipLabelsEl);
        }

        protected override void ParseCustomProperties ( XmlNode properties )
        {
            uint val = _skipValue;
            bool ok = false;

            try
            {
                // A missing element, unparseable text or a value out of uint range is caught
                // below. Zero is rejected after parsing. In every such case the previous value is
                // kept.
                val = uint.Parse(properties[XML_SkipSeriesLabelsElement].Attributes[XML_SkipValueAttribute].Value);
                ok = true;
                if (val == 0)
                    ok = false;
            }
            catch (Exception) { }

            if (ok)
            {
                _skipValue = val;
                SetLabelRender();
            }
        }

        protected override bool ShouldSerializeCustomProperties
        {
            get { return true; }
        }

        #endregion


        #region Implementation

        /// <summary>
        /// Does the same work as the item-label version, but takes its description from
        /// GetSeriesSkipDescription and tags the renderer "SERIES_LABEL".
        /// </summary>
        void SetLabelRender()
        {
            if (PropertySource.LabelHash == null)
                PropertySource.LabelHash = new Hashtable();

            SkipDescriptionBase descr = SkipDescriptionBase.GetSeriesSkipDescription(PropertySource);
            PropertySource.LabelHash[SeriesLabelsFormat] = new SkipLabelRender(PropertySource,
                SeriesLabelsSkipValue, SeriesLabelsSkipType, descr, "SERIES_LABEL");

            // Any axis type other than X writes to the Y axis series labels.
            if (AxisType == AxisType.X)
            {
                PropertySource.Axis.X.Labels.SeriesLabels.Format = AxisSeriesLabelFormat.Custom;
                PropertySource.Axis.X.Labels.SeriesLabels.FormatString = "<" + SeriesLabelsFormat + ">";
            }
            else
            {
                PropertySource.Axis.Y.Labels.SeriesLabels.Format = AxisSeriesLabelFormat.Custom;
                PropertySource.Axis.Y.Labels.SeriesLabels.FormatString = "<" + SeriesLabelsFormat + ">";
            }

        }
        #endregion Implementation
        #region Data members

        const string SkipLabelFormat = "SKIP_SERIES_LABELS_{0}";

        const string XML_SkipSeriesLabelsElement = "SkipSeriesLabels";
        const string XML_SkipValueAttribute = "SkipValue";

        SkipType _skipType;
        uint _skipValue;

        #endregion

    }
}
