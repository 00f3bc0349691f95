/*
 * Exposes one line-chart definition's line style, thickness, spline tension and marker icon,
 * stored in the LineAppearanceCollection entry at its index. The constructor takes the owning
 * chart from the collection and grows the collection until that index exists. This lets every
 * property index Appearences[ChartDefinitionIndex] directly, and each setter raises
 * OnSettingChanged only on an actual change. IconSize becomes read-only in the grid while Icon is
 * None. Adding or forcing a definition appends new LineAppearance entries, and removing one
 * deletes its entry, which shifts later entries down.
 */
using System.ComponentModel;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public sealed class ChartDefinitionLineSettings : ChartSettings, IDefinitionDependentSetting
    {
        #region Construction
        public ChartDefinitionLineSettings(LineAppearanceCollection appearences, int index)
            : base((Infragistics.Win.UltraWinChart.UltraChart)appearences.ChartComponent)
        {
            Appearences = appearences;
            ChartDefinitionIndex = index;
            // Must run before any property is used, or indexing past the end of the collection
            // would throw.
            FixCollectionCapacity(ChartDefinitionIndex);
        }
        #endregion

        protected override void PrepareAttributes(PropertyDescriptor property, System.Collections.Generic.Dictionary<System.Type, System.Attribute> attributes)
        {
            base.PrepareAttributes(property, attributes);
            // Icon carries RefreshProperties.All, so changing it makes the grid re-run this check
            // for IconSize.
            if (property.Name == "IconSize" && Icon == SymbolIcon.None)
                attributes[typeof(ReadOnlyAttribute)] = ReadOnlyAttribute.Yes;
        }
        #region Line Chart Properties
        [LocalizableDisplayName("Charts_N_LineChart_DrawStyle"), 
        LocalizableDescription("Charts_D_LineChart_DrawStyle"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_LineCategory"),
        DefaultValue(LineDrawStyle.Solid), Browsable(true)]
        public LineDrawStyle DrawStyle
        {
            get => Appearences[ChartDefinitionIndex].LineStyle.DrawStyle;
            set
            {
                var changed = Appearences[ChartDefinitionIndex].LineStyle.DrawStyle != value;
                Appearences[ChartDefinitionIndex].LineStyle.DrawStyle = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("DrawStyle", value));
            }
        }

        [LocalizableDisplayName("Charts_N_LineChart_Thickness"), 
        LocalizableDescription("Charts_D_LineChart_Thickness"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_LineCategory"), 
        DefaultValue(1), Browsable(true)]
        public int Thickness
        {
            get => Appearences[ChartDefinitionIndex].Thickness;
            set
            {
                var changed = Appearences[ChartDefinitionIndex].Thickness != value;
                Appearences[ChartDefinitionIndex].Thickness = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("Thickness", value));
            }
        }

        [LocalizableDisplayName("Charts_N_LineChart_SplineTension"),
        LocalizableDescription("Charts_D_LineChart_SplineTension"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_LineCategory"), 
        DefaultValue(0.0f), Browsable(true)]
        public float SplineTension
        {
            get => Appearences[ChartDefinitionIndex].SplineTension;
            set
            {
                var changed = Appearences[ChartDefinitionIndex].SplineTension != value;
                Appearences[ChartDefinitionIndex].SplineTension = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("SplineTension", value));
            }
        }

        [LocalizableDisplayName("Charts_N_LineChart_Icon"),
        LocalizableDescription("Charts_D_LineChart_Icon"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_LineCategory"),
        TypeConverter(typeof(IconTypeFilterForLine)), RefreshProperties(RefreshProperties.All),
        DefaultValue(SymbolIcon.None), Browsable(true)]
        public SymbolIcon Icon
        {
            get => Appearences[ChartDefinitionIndex].IconAppearance.Icon;
            set
            {
                var changed = Appearences[ChartDefinitionIndex].IconAppearance.Icon != value;
                Appearences[ChartDefinitionIndex].IconAppearance.Icon = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("Icon", value));
            }
        }

        [LocalizableDisplayName("Charts_N_LineChart_IconSize"),
        LocalizableDescription("Charts_D_LineChart_IconSize"),
        PropertyLocalization(LocalizableAttributes.Category, "Charts_LineCategory"),
        DefaultValue(SymbolIconSize.NotSet), Browsable(true)]
        public SymbolIconSize IconSize
        {
            get => Appearences[ChartDefinitionIndex].IconAppearance.IconSize;
            set
            {
                var changed = Appearences[ChartDefinitionIndex].IconAppearance.IconSize != value;
                Appearences[ChartDefinitionIndex].IconAppearance.IconSize = value;
                if (changed)
                    OnSettingChanged(new SettingChangedArgs("IconSize", value));
            }
        }
        #endregion

        #region Definition Depended Operations
        [Browsable(false)]
        public LineAppearanceCollection Appearences { get; private set; }

        private void FixCollectionCapacity(int index)
        {
            // For example, with Count 2 and index 4, the loop adds three appearances at positions
            // 2, 3 and 4; an index already within range adds nothing.
            if (Appearences.Count > index)
                return;
            var count = Appearences.Count;
            for (var i = count; i <= index; i++)
            {
                var line = new LineAppearance(PropertySource);
                Appearences.Add(line);
            }
        }
        [Browsable(false)]
        public int ChartDefinitionIndex { get; private set; }

        void IDefinitionDependentSetting.RemoveDefinition(int index)
        {
            // Only the collection entry is removed; this instance's ChartDefinitionIndex stays the
            // same.
            Appearences.RemoveAt(index);
        }
        void IDefinitionDependentSetting.AddDefinition()
        {
            // Passing the current Count makes the loop run exactly once, appending one new
            // appearance.
            FixCollectionCapacity(Appearences.Count);
        }
        void IDefinitionDependentSetting.ForceDefinition(int index)
        {
            FixCollectionCapacity(index);
        }
        #endregion
    }
}
