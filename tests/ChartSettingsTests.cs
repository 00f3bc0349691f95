using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Infragistics.UltraChart.Resources;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;
using Quest.PowerGUI.ViewModel.Charts;
using Quest.PowerGUI.ViewModel.Charts.Configuration;
using Xunit;
using static TestHost;

public class ChartSettingsTests
{
    /// <summary>
    /// Reads a property as the grid would, from the settings object in the chain that owns it.
    /// </summary>
    static object Get(ChartSettings settings, string name)
    {
        PropertyDescriptor property = Grid(settings)[name];
        return property.GetValue(((ICustomTypeDescriptor)settings).GetPropertyOwner(property));
    }

    // Names of the SettingChanged events the settings chain raises while the action runs.
    static List<string> Changes(ChartSettings settings, Action action)
    {
        List<string> names = new List<string>();
        // SettingChanged is static, so only events whose sender belongs to this chain are kept.
        EventHandler<SettingChangedArgs> handler = (sender, e) =>
        {
            if (settings.ContainsSettings((ChartSettings)sender))
                names.Add(e.PropertyName);
        };
        // The handler comes off in finally, so a failing action leaves nothing on the static event
        // for later tests.
        ChartSettings.SettingChanged += handler;
        try { action(); }
        finally { ChartSettings.SettingChanged -= handler; }
        return names;
    }

    [Fact]
    public void EveryResourceKeyTheChartSettingsNameExists()
    {
        var properties = typeof(ChartSettings).Assembly.GetTypes()
            .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            .Where(p => p.IsDefined(typeof(LocalizableDisplayNameAttribute), false)).ToList();
        // Counts every localizable property in the assembly. Adding or removing one changes this
        // number.
        Assert.Equal(88, properties.Count);
        foreach (PropertyInfo property in properties)
        {
            var name = property.GetCustomAttribute<LocalizableDisplayNameAttribute>();
            var description = property.GetCustomAttribute<LocalizableDescriptionAttribute>();
            var category = property.GetCustomAttribute<PropertyLocalizationAttribute>();
            // An empty name or description after Localize means its resource key was not found.
            // The property name is passed so a failure names it.
            name.Localize();
            description.Localize();
            Assert.False(string.IsNullOrEmpty(name.DisplayName), property.Name);
            Assert.False(string.IsNullOrEmpty(description.Description), property.Name);
            // The category is optional and is checked only where it is set.
            if (category != null)
                Assert.False(string.IsNullOrEmpty(((CategoryAttribute)category.LocalizedAttribute).Category), property.Name);
        }
    }

    [Fact]
    public void AxisSettingsChainTheFourAxisSettingsUnderTheAxisName()
    {
        UltraChart chart = new UltraChart();
        ChartSettings axis = AxisSettingsHelper.GetFullAxisSettings(chart.Axis.Y, AxisType.Y);

        PropertyDescriptorCollection grid = Grid(axis);
        // The axis name, {Y} here, goes into the display name and category but not the
        // description.
        Assert.Equal("{Y} Extent", grid["Extent"].DisplayName);
        Assert.Equal("{Y} Axis", grid["Extent"].Category);
        Assert.Equal("Size of the axis area in pixels.", grid["Extent"].Description);
        Assert.IsType<ChartAxisLabelAppearenceSettings>(((ICustomTypeDescriptor)axis).GetPropertyOwner(grid["Labels"]));
        Assert.IsType<ChartAxisAppearenceSettings>(((ICustomTypeDescriptor)axis).GetPropertyOwner(grid["LineColor"]));
        Assert.IsType<ChartAxisRangeSettings>(((ICustomTypeDescriptor)axis).GetPropertyOwner(grid["RangeMax"]));
        Assert.IsType<ChartAxisTickMarkSettings>(((ICustomTypeDescriptor)axis).GetPropertyOwner(grid["TickStyle"]));

        // Only the Y axis changes, and X keeps its thickness of 2. Setting the same value again
        // raises no event.
        Assert.Equal(new[] { "LineThickness" }, Changes(axis, () => Set(axis, "LineThickness", 4)));
        Assert.Equal(4, chart.Axis.Y.LineThickness);
        Assert.Equal(2, chart.Axis.X.LineThickness);
        Assert.Empty(Changes(axis, () => Set(axis, "LineThickness", 4)));
    }

    [Fact]
    public void HidingAxisLabelsFreesTheAxisExtentAndLocksTheirAppearance()
    {
        UltraChart chart = new UltraChart();
        ChartSettings axis = AxisSettingsHelper.GetFullAxisSettings(chart.Axis.X, AxisType.X);
        // This extent is kept while the labels are hidden.
        Set(axis, "Extent", 60);
        ChartAxisLabelAppearance labels = (ChartAxisLabelAppearance)Get(axis, "Labels");
        Assert.Equal("Font", Grid(labels)["Font"].DisplayName);
        Assert.False(Grid(labels)["FontColor"].IsReadOnly);

        // Hiding the labels also sets Extent to 0, as a second event. It locks FontColor and takes
        // Custom out of the orientation choices.
        Assert.Equal(new[] { "Axis.Labels.Visible", "Extent" }, Changes(axis, () => Grid(labels)["Visible"].SetValue(labels, false)));
        Assert.False(chart.Axis.X.Labels.Visible);
        Assert.Equal(0, chart.Axis.X.Extent);
        Assert.True(Grid(labels)["FontColor"].IsReadOnly);
        Assert.DoesNotContain(TextOrientation.Custom, Grid(labels)["Orientation"].Converter.GetStandardValues().Cast<TextOrientation>());

        // Showing the labels again puts back the extent of 60.
        labels.Visible = true;
        Assert.Equal(60, chart.Axis.X.Extent);
    }

    [Fact]
    public void SeriesLabelsDrawEveryNthSeriesThroughTheChartLabelHash()
    {
        UltraChart chart = new UltraChart();
        ChartAxisAppearenceSettings appearance = new ChartAxisAppearenceSettings(chart.Axis.X, AxisType.X);
        ChartAxisSeriesAsLabelsSettings series = new ChartAxisSeriesAsLabelsSettings(chart.Axis.X, AxisType.X, appearance);
        ChartAxisSeriesLabelAppearance labels = series.Labels;
        DataTable data = new DataTable();
        data.Columns.Add("Name");
        foreach (string row in new[] { "CPU", "Handles", "Memory" })
            data.Rows.Add(row);
        chart.DataSource = data;

        // SkipValue is drawn through the chart's LabelHash. The format string names the
        // SKIP_SERIES_LABELS_X entry, which with SkipValue 2 draws CPU and Memory and blanks
        // Handles.
        Assert.Equal(new[] { "SeriesLabels.SkipValue" }, Changes(series, () => Grid(labels)["SkipValue"].SetValue(labels, 2u)));
        IRenderLabel render = (IRenderLabel)chart.LabelHash["SKIP_SERIES_LABELS_X"];
        Assert.Equal("<SKIP_SERIES_LABELS_X>", chart.Axis.X.Labels.SeriesLabels.FormatString);
        Assert.Equal(new[] { "CPU", "", "Memory" }, new[] { "CPU", "Handles", "Memory" }.Select(l => render.ToString(new Hashtable { { "SERIES_LABEL", l } })));
        Assert.Equal(TextOrientation.VerticalRightFacing, labels.Orientation);

        // a skip value of 0 is taken as 1: every label is drawn
        labels.SkipValue = 0;
        Assert.Equal(1u, labels.SkipValue);
        Assert.Equal("Handles", ((IRenderLabel)chart.LabelHash["SKIP_SERIES_LABELS_X"]).ToString(new Hashtable { { "SERIES_LABEL", "Handles" } }));

        // Both the axis labels and the series labels are hidden before the extent is read as 0.
        chart.Axis.X.Labels.Visible = false;
        Grid(labels)["Visible"].SetValue(labels, false);
        Assert.Equal(0, chart.Axis.X.Extent);
        Assert.True(Grid(labels)["Font"].IsReadOnly);
    }

    [Fact]
    public void SkipLabelsDrawEveryNthItem()
    {
        UltraChart chart = new UltraChart();
        ChartAxisAppearenceSettings appearance = new ChartAxisAppearenceSettings(chart.Axis.Y, AxisType.Y);
        ChartAxisLabelAppearenceSettingsEx skip = new ChartAxisLabelAppearenceSettingsEx(chart.Axis.Y, AxisType.Y, appearance);
        DataTable data = new DataTable();
        data.Columns.Add("Name");
        foreach (string name in new[] { "a", "b", "c", "d" })
            data.Columns.Add(name, typeof(double));
        data.Rows.Add("CPU", 1.0, 2.0, 3.0, 4.0);
        chart.DataSource = data;
        // With SkipValue 3 over items a to d, only indexes 0 and 3 are labelled, giving a,,,d.
        Grid(skip.Labels)["SkipValue"].SetValue(skip.Labels, 3u);

        IRenderLabel render = (IRenderLabel)chart.LabelHash["SKIP_LABELS_Y"];
        Assert.Equal("<SKIP_LABELS_Y>", chart.Axis.Y.Labels.ItemFormatString);
        Assert.Equal("a,,,d", string.Join(",", "abcd".Select(l => render.ToString(new Hashtable { { "ITEM_LABEL", l.ToString() } }))));
    }

    [Fact]
    public void RangeAndTickMarkValuesAreReadOnlyWhileTheAxisSetsThem()
    {
        UltraChart chart = new UltraChart();
        ChartSettings axis = AxisSettingsHelper.GetFullAxisSettings(chart.Axis.X, AxisType.X);
        // With the default range type and tick style these values are read-only.
        Assert.True(Grid(axis)["RangeMin"].IsReadOnly);
        Assert.True(Grid(axis)["TickMarkInterval"].IsReadOnly);

        // A Custom range and DataInterval ticks make them editable.
        Set(axis, "RangeType", AxisRangeType.Custom);
        Set(axis, "TickStyle", AxisTickStyle.DataInterval);
        Assert.False(Grid(axis)["RangeMax"].IsReadOnly);
        Assert.False(Grid(axis)["TickMarkInterval"].IsReadOnly);
        Assert.Equal(new[] { "RangeMax", "TickMarkInterval" }, Changes(axis, () => { Set(axis, "RangeMax", 10d); Set(axis, "TickMarkInterval", 2.5); }));
        Assert.Equal(10d, chart.Axis.X.RangeMax);
        Assert.Equal(2.5, chart.Axis.X.TickmarkInterval);
    }

    [Fact]
    public void GridLinesAndScrollScaleLockTheirValuesWhileHidden()
    {
        UltraChart chart = new UltraChart();
        ChartAxisAppearenceSettings axis = new ChartAxisAppearenceSettings(chart.Axis.X, AxisType.X);
        ChartGridlinesAppearance minor = (ChartGridlinesAppearance)Get(axis, "MinorGridLines");
        Assert.Equal("Visible", Grid(minor).Cast<PropertyDescriptor>().First().Name);
        Assert.True(Grid(minor)["Color"].IsReadOnly);
        // Minor grid line changes are named as Axis.GridLines paths. The major grid lines keep
        // their thickness of 1.
        Assert.Equal(new[] { "Axis.GridLines.Visible", "Axis.GridLines.Thickness" },
            Changes(axis, () => { Grid(minor)["Visible"].SetValue(minor, true); Grid(minor)["Thickness"].SetValue(minor, 3); }));
        Assert.False(Grid(minor)["Color"].IsReadOnly);
        Assert.Equal(3, chart.Axis.X.MinorGridLines.Thickness);
        Assert.Equal(1, chart.Axis.X.MajorGridLines.Thickness);

        ChartScrollScaleAppearance scroll = (ChartScrollScaleAppearance)Get(axis, "ScrollScale");
        Assert.Equal("Whether the scroll bar is shown.", Grid(scroll)["Visible"].Description);
        // Width stays locked until the scroll scale is shown.
        Assert.True(Grid(scroll)["Width"].IsReadOnly);
        scroll.Visible = true;
        Grid(scroll)["Width"].SetValue(scroll, 20);
        Assert.Equal(20, chart.Axis.X.ScrollScale.Width);
        Assert.False(Grid(scroll)["Scale"].IsReadOnly);
        Assert.Equal(new[] { "Axis.ScrollScale.Height", "Axis.ScrollScale.Scale" },
            Changes(axis, () => { Grid(scroll)["Height"].SetValue(scroll, 12); Grid(scroll)["Scale"].SetValue(scroll, 0.5); }));
        // without a value (several objects edited at once) the grid gets the properties of the type
        Assert.Equal("Visible", TypeDescriptor.GetConverter(scroll).GetProperties(null).Cast<PropertyDescriptor>().First().Name);
    }

    [Fact]
    public void LegendSettingsEditTheLegendAndItsMarginsOnlyWhileShown()
    {
        UltraChart chart = new UltraChart();
        // The legend settings are chained onto the doughnut container settings.
        ChartSettings settings = ChartSettings.DecorateSettings(new ChartContainerDoughnutSettings(chart), new ChartLegendSettings(chart));
        Assert.Equal("Legend", Grid(settings)["Location"].Category);
        // Locked while the legend is hidden.
        Assert.True(Grid(settings)["Location"].IsReadOnly);
        Assert.True(Grid(settings)["ShowConcentricLegend"].IsReadOnly);

        Set(settings, "LegendVisible", true);
        Set(settings, "Location", LegendLocation.Bottom);
        Assert.False(Grid(settings)["ShowConcentricLegend"].IsReadOnly);
        Assert.Equal(LegendLocation.Bottom, chart.Legend.Location);

        PropertyDescriptor margins = Grid(settings)["Margins"];
        ChartMarginsAppearance old = (ChartMarginsAppearance)Get(settings, "Margins");
        Assert.Equal(DefaultConstants.D_LegendMargins.Top, ((ChartMarginsAppearance)margins.Attributes.OfType<DefaultValueAttribute>().Single().Value).Top);
        // Only Left and Top differ from the current margins, so two events follow and setting the
        // same margins again raises none.
        Hashtable values = new Hashtable { { "Bottom", old.Bottom }, { "Left", 12 }, { "Right", old.Right }, { "Top", 9 } };
        // Builds margins from per-side values, as the grid does when one side is edited.
        object edited = margins.Converter.CreateInstance(null, values);
        Assert.Equal(new[] { "PropertySource.Legend.Margins.Left", "PropertySource.Legend.Margins.Top" }, Changes(settings, () => Set(settings, "Margins", edited)));
        Assert.Equal(12, chart.Legend.Margins.Left);
        Assert.Equal(9, chart.Legend.Margins.Top);
        Assert.Empty(Changes(settings, () => Set(settings, "Margins", edited)));

        // the grid's Reset puts back every side
        margins.ResetValue(((ICustomTypeDescriptor)settings).GetPropertyOwner(margins));
        Assert.Equal(DefaultConstants.D_LegendMargins.Left, chart.Legend.Margins.Left);
        Assert.Equal(DefaultConstants.D_LegendMargins.Top, chart.Legend.Margins.Top);
    }

    [Fact]
    public void ColorModelAndLineContainerSettingsWriteTheChart()
    {
        UltraChart chart = new UltraChart();
        ChartContainerLineSettings line = new ChartContainerLineSettings(chart);
        Assert.Equal("Color Model", Grid(line)["AlphaLevel"].Category);
        Assert.False(Grid(line)["HighlightLines"].IsReadOnly);

        // Turning HighlightDataPoint off locks HighlightLines.
        Assert.Equal(new[] { "AlphaLevel", "HighlightDataPoint" }, Changes(line, () => { Set(line, "AlphaLevel", (byte)90); Set(line, "HighlightDataPoint", false); }));
        Assert.Equal(90, chart.ColorModel.AlphaLevel);
        Assert.True(Grid(line)["HighlightLines"].IsReadOnly);
        Set(line, "HighlightFillColor", Color.Red);
        Assert.Equal(Color.Red, chart.Tooltips.HighlightFillColor);
    }

    [Fact]
    public void DefinitionColorsGetDistinctPaletteColorsThatFollowTheDefinitions()
    {
        UltraChart chart = new UltraChart();
        ChartDefinition definition = new ChartDefinition("Name", "CPU");
        // Colour settings for the definition at index 2 grow the palette to three distinct
        // colours.
        ChartDefinitionColorSettings third = new ChartDefinitionColorSettings(2, chart);
        definition.AddSettings(third);

        Assert.Equal("Color", Grid(definition.Settings)["DefinitionColor"].Category);
        Color color = (Color)Get(definition.Settings, "DefinitionColor");
        Color[] palette = chart.ColorModel.CustomPalette;
        Assert.Equal(3, palette.Length);
        Assert.Equal(color, palette[2]);
        Assert.Equal(3, palette.Distinct().Count());

        // Restoring the values stored before the change puts the palette back. The Olive values
        // are then restored again for the steps below.
        List<CustomPropertiesStorage> stored = definition.Settings.StoreCustomProperties();
        Assert.Equal(new[] { "DefinitionColor" }, Changes(third, () => Set(definition.Settings, "DefinitionColor", Color.Olive)));
        Assert.Empty(Changes(third, () => Set(definition.Settings, "DefinitionColor", Color.Olive)));
        List<CustomPropertiesStorage> olive = definition.Settings.StoreCustomProperties();
        definition.Settings.RestoreCustomProperties(stored);
        Assert.Equal(palette, chart.ColorModel.CustomPalette);
        definition.Settings.RestoreCustomProperties(olive);

        ((IDefinitionDependentSetting)third).ForceDefinition(4);
        Assert.Equal(5, chart.ColorModel.CustomPalette.Distinct().Count());
        ((IDefinitionDependentSetting)third).RemoveDefinition(0);
        Assert.Equal(4, chart.ColorModel.CustomPalette.Length);
        Assert.Equal(Color.Olive, chart.ColorModel.CustomPalette[1]);
    }

    [Fact]
    public void LineDefinitionsKeepOneLinePerDefinition()
    {
        UltraChart chart = new UltraChart();
        ChartDefinitionLineSettings second = new ChartDefinitionLineSettings(chart.LineChart.LineAppearances, 1);
        Assert.Equal(2, chart.LineChart.LineAppearances.Count);
        Assert.Equal("Line Chart", Grid(second)["Thickness"].Category);
        Assert.True(Grid(second)["IconSize"].IsReadOnly);
        // The Character icon is not offered.
        Assert.DoesNotContain(SymbolIcon.Character, Grid(second)["Icon"].Converter.GetStandardValues().Cast<SymbolIcon>());

        Assert.Equal(new[] { "Icon", "Thickness" }, Changes(second, () => { Set(second, "Icon", SymbolIcon.Circle); Set(second, "Thickness", 3); }));
        Assert.False(Grid(second)["IconSize"].IsReadOnly);
        Assert.Equal(3, chart.LineChart.LineAppearances[1].Thickness);
        Assert.Equal(1, chart.LineChart.LineAppearances[0].Thickness);

        second.AddDefinition();
        Assert.Equal(3, chart.LineChart.LineAppearances.Count);
        ((IDefinitionDependentSetting)second).RemoveDefinition(0);
        Assert.Equal(SymbolIcon.Circle, chart.LineChart.LineAppearances[0].IconAppearance.Icon);
    }

    [Fact]
    public void DoughnutSettingsTurnTheStartAngleAndBreakSlicesPerDefinition()
    {
        UltraChart chart = new UltraChart();
        ChartContainerDoughnutSettings doughnut = new ChartContainerDoughnutSettings(chart);
        // The setting's angle is 270 degrees behind the chart's: the chart's default 270 reads as
        // 0, and setting 120 gives the chart (120 + 270) mod 360 = 30.
        Assert.Equal(270, chart.DoughnutChart.StartAngle);
        Assert.Equal("Doughnut Chart", Grid(doughnut)["InnerRadius"].Category);
        Set(doughnut, "StartAngle", 120);
        Assert.Equal(30, chart.DoughnutChart.StartAngle);
        Assert.Equal(120, Get(doughnut, "StartAngle"));
        Assert.Equal(new[] { "InnerRadius", "DoughnutChart.OthersCategoryPercent" }, Changes(doughnut, () => { Set(doughnut, "InnerRadius", 30); Set(doughnut, "OthersCategoryPercent", 5.0); }));

        // A property name shared in the chain resolves to one owner. Here BreakSlice breaks slice
        // 1 only.
        ChartSettings slices = ChartSettings.DecorateSettings(new ChartDefinitionDoughnutSettings(chart, 2), new ChartDefinitionDoughnutSettings(chart, 1));
        Set(slices, "BreakSlice", true);
        Assert.Equal(new[] { 1 }, chart.DoughnutChart.GetOnlyExplicitlyBrokenSlices().Cast<int>());
        Assert.True((bool)Get(slices, "BreakSlice"));
        // Slices 0, 1 and 3 are now broken. Removing definition 1 unbreaks 1 and shifts 3 down to
        // 2, leaving 0 and 2.
        new ChartDefinitionDoughnutSettings(chart, 3).BreakSlice = true;
        new ChartDefinitionDoughnutSettings(chart, 0).BreakSlice = true;
        ((IDefinitionDependentSetting)slices).RemoveDefinition(1);
        Assert.Equal(new[] { 0, 2 }, chart.DoughnutChart.GetOnlyExplicitlyBrokenSlices().Cast<int>().OrderBy(i => i));

        // settings without a text compare by their other values
        ChartContainerDoughnutSettings other = new ChartContainerDoughnutSettings(new UltraChart());
        // Both texts are null, and the settings still differ by angle, radius and percent until
        // those match.
        Set(doughnut, "OthersCategoryText", null);
        Set(other, "OthersCategoryText", null);
        Assert.False(ChartSettings.IsEquals(doughnut, other));
        Set(other, "StartAngle", 120);
        Set(other, "InnerRadius", 30);
        Set(other, "OthersCategoryPercent", 5.0);
        Assert.True(ChartSettings.IsEquals(doughnut, other));
    }

    [Fact]
    public void HiddenPieLabelsLockTheirLookAndGetItBackWhenShown()
    {
        UltraChart chart = new UltraChart();
        ChartContainerDoughnutSettings doughnut = new ChartContainerDoughnutSettings(chart);
        ChartPieLabelAppearance labels = (ChartPieLabelAppearance)Get(doughnut, "Labels");
        PropertyDescriptor fill = Grid(labels)["FillColor"];
        Assert.Equal(Color.Transparent, fill.Attributes.OfType<DefaultValueAttribute>().Single().Value);
        Assert.Equal("Visible", Grid(labels).Cast<PropertyDescriptor>().First().Name);

        fill.SetValue(labels, Color.Ivory);
        labels.BorderThickness = 2;
        Grid(labels)["LeaderLinesVisible"].SetValue(labels, false);
        Assert.True(Grid(labels)["LeaderLineColor"].IsReadOnly);
        Assert.False(Grid(labels)["BorderColor"].IsReadOnly);
        labels.LeaderLinesVisible = true;

        // Hiding the labels clears leader lines, fill and border on the chart. Showing them again
        // brings back Ivory, thickness 2 and the leader lines.
        Grid(labels)["Visible"].SetValue(labels, false);
        Assert.False(chart.DoughnutChart.Labels.LeaderLinesVisible);
        Assert.Equal(Color.Transparent, chart.DoughnutChart.Labels.FillColor);
        Assert.Equal(0, chart.DoughnutChart.Labels.BorderThickness);
        Assert.True(Grid(labels)["BorderColor"].IsReadOnly);

        // The Visible event comes last, after the restored values.
        Assert.Equal("DoughnutChart.Labels.Visible", Changes(doughnut, () => labels.Visible = true).Last());
        Assert.True(chart.DoughnutChart.Labels.LeaderLinesVisible);
        Assert.Equal(Color.Ivory, chart.DoughnutChart.Labels.FillColor);
        Assert.Equal(2, chart.DoughnutChart.Labels.BorderThickness);
    }

    [Fact]
    public void ScatterLineValuesAreReadOnlyUntilPointsAreConnected()
    {
        UltraChart chart = new UltraChart();
        ChartDefinitionContainer definitions = ChartDefinitionContainer.CreateDefinitions("Id", new List<string> { "CPU" });
        new ScatterChartMapper().BuildChartSettings(definitions, chart);
        ChartSettings scatter = definitions.Settings;
        Assert.Equal("Scatter Chart", Grid(scatter)["Icon"].Category);
        Assert.True(Grid(scatter)["SplineTension"].IsReadOnly);
        Assert.False(Grid(scatter)["IconSize"].IsReadOnly);

        // Connecting the points unlocks SplineTension, and Icon None locks IconSize.
        Assert.Equal(new[] { "ConnectWithLines", "Thickness", "Icon" },
            Changes(scatter, () => { Set(scatter, "ConnectWithLines", true); Set(scatter, "Thickness", 5); Set(scatter, "Icon", SymbolIcon.None); }));
        Assert.False(Grid(scatter)["SplineTension"].IsReadOnly);
        Assert.True(Grid(scatter)["IconSize"].IsReadOnly);
        Assert.Equal(5, chart.ScatterChart.LineAppearance.Thickness);
    }

    [Fact]
    public void ColumnStackAndSwapSettingsWriteTheChartAndApplyAListenersResponse()
    {
        UltraChart chart = new UltraChart();
        ChartSwapRowsAndColumnsSettings swap = new ChartSwapRowsAndColumnsSettings(chart);
        // Three settings in one chain, each property keeping its own category.
        ChartSettings settings = ChartSettings.DecorateSettings(ChartSettings.DecorateSettings(new ChartStackSettings(chart), new ChartColumnSettings(chart)), swap);
        Assert.Equal("Column Chart", Grid(settings)["ColumnSpacing"].Category);
        Assert.Equal("Stack Chart", Grid(settings)["StackStyle"].Category);
        Assert.Equal("Swap Rows and Columns", Grid(settings)["SwapRowsAndColumns"].DisplayName);

        // A listener can set e.Response to an action on the chart. The action is run, as the
        // CustomRandom model at the end shows.
        EventHandler<SettingChangedArgs> respond = (sender, e) =>
        {
            if (sender == swap)
                e.Response = c => c.ColorModel.ModelStyle = ColorModels.CustomRandom;
        };
        ChartSettings.SettingChanged += respond;
        try
        {
            Assert.Equal(new[] { "ColumnSpacing", "StackStyle", "SwapRowsAndColumns" }, Changes(settings, () =>
            {
                Set(settings, "ColumnSpacing", 2);
                Set(settings, "StackStyle", StackStyle.Complete);
                Set(settings, "SwapRowsAndColumns", true);
            }));
        }
        finally { ChartSettings.SettingChanged -= respond; }
        Assert.Equal(2, chart.ColumnChart.ColumnSpacing);
        Assert.Equal(StackStyle.Complete, chart.StackChart.StackStyle);
        Assert.True(chart.Data.SwapRowsAndColumns);
        Assert.Equal(ColorModels.CustomRandom, chart.ColorModel.ModelStyle);
    }

    [Fact]
    public void DecoratingWithNullIsRefused()
    {
        UltraChart chart = new UltraChart();
        ChartStackSettings stack = new ChartStackSettings(chart);
        // Either argument being null is refused.
        Assert.Throws<ArgumentNullException>(() => ChartSettings.DecorateSettings(stack, null));
        Assert.Throws<ArgumentNullException>(() => ChartSettings.DecorateSettings(null, stack));
    }
}
