/*
 * Tests chart presets and ChartsViewModel with UltraChart instances. Presets are built from a
 * chart mapper and a list of variables, applied to a chart over wrapped objects, saved to the
 * presets folder and loaded back, merged by type name, tied to power packs, and chosen per node
 * through engine messages. The constructor loads presets once before any test saves one, and
 * Dispose deletes every preset LoadPresets returns so the next test starts empty. The Preset
 * helper applies a new preset to a chart built from two Procs before saving it. ChartsViewModel
 * tests send Message-built engine messages that carry a table of objects and a one-node link list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Security;
using Infragistics.UltraChart.Resources;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.ViewModel;
using Quest.PowerGUI.ViewModel.Charts;
using Xunit;
using static TestHost;

public class ChartPresetTests : IDisposable
{
    /// <summary>
    /// Data key for the list of linked nodes on an engine message.
    /// </summary>
    private const string LinkKey = "link_e0537d16-d120-40aa-874b-6c4b7d290315";
    /// <summary>
    /// Data key for the node ID carried by a navigation message.
    /// </summary>
    private const string CurrentNodeKey = "CurrentNodeId_219811F9-60DC-4160-80B3-E4BBF54640FF";

    /// <summary>
    /// Object type the presets chart; Procs fills it with numbers derived from the Id.
    /// </summary>
    public class Proc
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double CPU { get; set; }
        public int Handles { get; set; }
    }

    /// <summary>An object without the properties the charts show.</summary>
    public class Bare
    {
    }

    /// <summary>
    /// Host part whose ID alone identifies the sender passed to ProcessMessage.
    /// </summary>
    private class Part : IHostPart
    {
        public Guid ID { get; set; }
    }

    /// <summary>
    /// Matches the first entry of TypeNames for a wrapped Proc, since PSObject lists the most
    /// derived type first.
    /// </summary>
    private static readonly string ProcType = typeof(Proc).FullName;
    private readonly string _file = TestHost.CopySettings();
    private readonly SettingsManager _settings;
    private readonly Part _engine = new Part();

    public ChartPresetTests()
    {
        _settings = new SettingsManager(_file);
        // the presets folder is read once per process: let it be an empty one, before any preset is saved
        ChartPreset.LoadPresets();
    }

    /// <summary>
    /// Deleting each loaded preset stops a preset saved by one test from showing up in another
    /// test's LoadPresets results.
    /// </summary>
    public void Dispose()
    {
        foreach (ChartPreset preset in ChartPreset.LoadPresets().ToList())
            preset.Delete();
    }

    /// <summary>
    /// Procs(3) gives Ids 1 to 3, names p1 to p3, CPU 2, 4 and 6, and Handles 10, 20 and 30.
    /// </summary>
    private static Proc[] Procs(int count)
    {
        return Enumerable.Range(1, count).Select(i => new Proc { Id = i, Name = "p" + i, CPU = i * 2, Handles = i * 10 }).ToArray();
    }

    /// <summary>
    /// Unwraps the PSObject from each wrapped test object, which is the form the preset methods
    /// take.
    /// </summary>
    private static List<PSObject> PSObjects(params object[] values)
    {
        return TestHost.Objs(values).Select(o => o.InternalObject).ToList();
    }

    /// <summary>
    /// The first variable becomes the independent one and the rest the dependent ones; with none
    /// given the preset charts CPU by Name.
    /// </summary>
    private static ChartPreset New(string name, ChartMapper mapper, string type, params string[] variables)
    {
        ChartPreset preset = ChartPreset.CreateNewPreset(name, new[] { type });
        preset.ChartType = mapper;
        variables = variables.Length == 0 ? new[] { "Name", "CPU" } : variables;
        preset.ChartDefinitions = ChartDefinitionContainer.CreateDefinitions(variables[0], variables.Skip(1).ToList());
        return preset;
    }

    /// <summary>Resets the chart for the preset and builds it; the chart's table, or null when the objects do not fit.</summary>
    private static DataTable Apply(ChartPreset preset, UltraChart chart, IList<PSObject> objects)
    {
        DataTable table;
        preset.ResetChart(chart);
        // CreateChart reports through its return value whether the objects fit the preset; the
        // table is only used when they do.
        return preset.CreateChart(objects, chart, out table) ? table : null;
    }

    /// <summary>A new preset, saved with the chart it was applied to.</summary>
    private static ChartPreset Preset(string name, ChartMapper mapper, string type, params Guid[] packs)
    {
        ChartPreset preset = New(name, mapper, type);
        foreach (Guid pack in packs)
            preset.PowerPackIDs.Add(pack);
        UltraChart chart = new UltraChart();
        // The chart Save receives is one already built from two Procs.
        Apply(preset, chart, PSObjects(Procs(2)));
        preset.Save(chart);
        return preset;
    }

    private static EnginePartEventArgs Message(EngineStatusEnum status, IList<MonadObject> objects, NodeScriptItem node = null)
    {
        // A null object list sends no table, and a node is wrapped as a one-item link list.
        EnginePartEventArgs message = new EnginePartEventArgs(status, objects == null ? null : TestHost.Table(objects));
        if (node != null)
            message.Data[LinkKey] = new List<NodeScriptItem> { node };
        return message;
    }

    [Fact]
    public void PresetSavedWithItsChartLoadsBackEqualAndGivesAChartItsLook()
    {
        ChartPreset preset = New("Load", new LineChartMapper(), ProcType, "Name", "CPU", "Handles");
        UltraChart chart = new UltraChart();
        Apply(preset, chart, PSObjects(Procs(3)));
        // Settings are changed through their property descriptors: the second definition's
        // thickness and colour, and the legend.
        Set(preset.ChartDefinitions.Definitions[1].Settings, "Thickness", 4);
        Set(preset.ChartDefinitions.Definitions[1].Settings, "DefinitionColor", Color.Olive);
        Set(preset.ChartDefinitions.Settings, "LegendVisible", true);
        // The axis-label settings are found by property type; GetPropertyOwner gives the object
        // the descriptor reads from, so GetValue works, and SkipValue is set to 3.
        PropertyDescriptor skip = Grid(preset.ChartDefinitions.Settings).Cast<PropertyDescriptor>().Single(p => p.PropertyType == typeof(ChartAxisLabelAppearanceEx));
        object labels = skip.GetValue(((ICustomTypeDescriptor)preset.ChartDefinitions.Settings).GetPropertyOwner(skip));
        Grid(labels)["SkipValue"].SetValue(labels, 3u);
        preset.Save(chart);
        // a preset stored while the chart types had their former namespace
        string file = ChartPresetUtils.GetPresetFile(preset.ID).FullName;
        File.WriteAllText(file, File.ReadAllText(file).Replace("Quest.PowerGUI.ViewModel.Charts.", "Quest.PowerGUI.Charts."));

        // Loading from the folder reads the saved file, namespaces rewritten, into a preset that
        // IsEquals matches with the one in memory.
        ChartPreset loaded = ChartPreset.LoadPresets(Path.GetDirectoryName(_file)).Single();
        Assert.True(ChartPreset.IsEquals(preset, loaded));
        UltraChart other = new UltraChart();
        DataTable table = Apply(loaded, other, PSObjects(Procs(3)));
        // Row index 1 of Procs(3): name p2, CPU 4 and Handles 20, the numbers as doubles.
        Assert.Equal(new object[] { "p2", 4.0, 20.0 }, table.Rows[1].ItemArray);
        Assert.Equal(ChartType.LineChart, other.ChartType);
        Assert.Equal(4, other.LineChart.LineAppearances[1].Thickness);
        Assert.Equal(Color.Olive, other.ColorModel.CustomPalette[1]);
        other.DataSource = table;
        // With a skip value of 3, the X label for p2 renders as an empty string.
        Assert.Equal("", ((IRenderLabel)other.LabelHash["SKIP_LABELS_X"]).ToString(new Hashtable { { "ITEM_LABEL", "p2" } }));
        Assert.True(other.Legend.Visible);

        // Changing the independent property sets Id on every definition, so the preset differs
        // from the loaded one until it is saved again.
        preset.ChangeIndependentProperty("Id", chart);
        Assert.All(preset.ChartDefinitions.AllChartDefinitions, def => Assert.Equal("Id", def.IndependentVariable));
        Assert.False(ChartPreset.IsEquals(preset, loaded));
        preset.Save(chart);
        Assert.Equal("Id", ChartPreset.LoadPresets(Path.GetDirectoryName(_file)).Single().ChartDefinitions.IndependentVariable);

        // After Delete, neither the lookup by type nor the presets folder finds anything.
        preset.Delete();
        Assert.Empty(ChartPreset.LoadPresets(new[] { ProcType }));
        Assert.Empty(ChartPresetUtils.GetPresetsDirectory().GetFiles());
    }

    [Fact]
    public void PresetsForTypesComeMostDerivedTypeFirstAndHideBaseTypePresetsOfTheSameName()
    {
        // Base has two presets and Derived one, and Derived shares the name Load with a Base
        // preset.
        Preset("Load", new ColumnChartMapper(), "Base");
        Preset("Memory", new DoughnutChartMapper(), "Base");
        Preset("Load", new StackChartMapper(), "Derived");

        // Asking with Derived first yields Derived's Load, a stack chart, and from Base only
        // Memory, whose name is not taken.
        List<ChartPreset> presets = ChartPreset.LoadPresets(new[] { "Derived", "Base" }).ToList();
        Assert.Equal(new[] { "Load", "Memory" }, presets.Select(p => p.Name));
        Assert.IsType<StackChartMapper>(presets[0].ChartType);
    }

    [Fact]
    public void DeletingAPowerPackRemovesThePresetsLeftWithoutAPack()
    {
        Guid pack = Guid.NewGuid(), other = Guid.NewGuid();
        // Shared belongs to two packs, Own and Brought only to pack.
        ChartPreset shared = Preset("Shared", new ColumnChartMapper(), ProcType, pack, other);
        Preset("Own", new ColumnChartMapper(), ProcType, pack);
        ChartPreset brought = Preset("Brought", new ScatterChartMapper(), ProcType, pack);
        // Brought's saved XML is kept before the preset is deleted, so the pack import below can
        // bring it back.
        string broughtXml = File.ReadAllText(ChartPresetUtils.GetPresetFile(brought.ID).FullName);
        brought.Delete();

        List<string> imported = new List<string>(), removed = new List<string>();
        ChartPreset.PresetImported += (s, e) => imported.Add(e.Preset.Name);
        ChartPreset.PresetRemovedFromStorage += (s, e) => removed.Add(e.Preset.Name);
        string packFile = Path.Combine(Path.GetDirectoryName(_file), "Presets.powerpack");
        // A power pack with pack's ID holding Brought's XML, escaped, as an item under
        // ChartPresets.
        File.WriteAllText(packFile, "<Container ID='" + pack + "' Name='Presets' Type='1.0'><Container Name='ChartPresets'><Item Value='" + SecurityElement.Escape(broughtXml) + "' /></Container></Container>");
        Assert.True(PowerpackController.SilentImport(_settings, new TestHost.Shell(), packFile));
        Assert.Equal(new[] { "Brought" }, imported);
        // After the import, Shared, Own and the re-imported Brought are all found for the Proc
        // type.
        Assert.Equal(3, ChartPreset.LoadPresets(new[] { ProcType }).Count());

        // Removing the pack removes the presets it leaves with no pack, Brought and Own; Shared
        // stays.
        ChartPreset.PowerPackDeleted(pack);
        Assert.Equal(new[] { "Brought", "Own" }, removed.OrderBy(n => n));
        Assert.Equal(new[] { "Shared" }, ChartPreset.LoadPresets(new[] { ProcType }).Select(p => p.Name));
        // After saving the pack settings, the stored Shared preset lists only the other pack.
        ChartPreset.SavePresetsPowerPacksSettings();
        ChartPreset stored = ChartPreset.LoadPresets(Path.GetDirectoryName(_file)).Single();
        Assert.Equal(new[] { other }, stored.PowerPackIDs);
        Assert.Equal(shared.ID, stored.ID);
    }

    [Fact]
    public void SwappingRowsAndColumnsAnswersWithTheColourModelOfTheLayout()
    {
        ChartPreset preset = New("Lines", new LineChartMapper(), ProcType);
        UltraChart chart = new UltraChart();
        Apply(preset, chart, PSObjects(Procs(2)));
        // A line chart built with the defaults has rows and columns swapped and the CustomLinear
        // colour model.
        Assert.True(chart.Data.SwapRowsAndColumns);
        Assert.Equal(ColorModels.CustomLinear, chart.ColorModel.ModelStyle);

        // Setting the swap setting rebuilds the colour model at once: off gives PureRandom and
        // hides inner definitions, on restores CustomLinear and shows them.
        Set(preset.ChartDefinitions.Settings, "SwapRowsAndColumns", false);
        Assert.Equal(ColorModels.PureRandom, chart.ColorModel.ModelStyle);
        Assert.True(preset.ChartDefinitions.NotShowInnerDefinitions);

        Set(preset.ChartDefinitions.Settings, "SwapRowsAndColumns", true);
        Assert.Equal(ColorModels.CustomLinear, chart.ColorModel.ModelStyle);
        Assert.False(preset.ChartDefinitions.NotShowInnerDefinitions);
    }

    [Fact]
    public void ObjectRowsFollowTheirObjectsInTheLayoutOfTheChartKind()
    {
        ChartPreset scatter = New("Points", new ScatterChartMapper(), ProcType, "Id", "CPU", "Handles");
        List<PSObject> procs = PSObjects(Procs(3));
        // Trace in object indexes: start [p1]; add p2 at 1 gives [p1, p2]; add p3 at 0 gives [p3,
        // p1, p2]; remove 1 gives [p3, p2]; change 1 to p1 gives [p3, p1].
        DataTable table = Apply(scatter, new UltraChart(), procs.Take(1).ToList());
        scatter.AddPSObject(procs[1], table, 1);
        scatter.AddPSObject(procs[2], table, 0);
        scatter.RemovePSObject(table, 1);
        scatter.ChangePSObject(procs[0], table, 1);
        // Each object takes two rows, one per dependent variable, holding Id, the value and the
        // variable's name: p3 gives 3,6,CPU and 3,30,Handles.
        Assert.Equal(2, scatter.GetRowCountPerObject());
        Assert.Equal("3,6,CPU 3,30,Handles 1,2,CPU 1,10,Handles",
            string.Join(" ", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray))));

        // objects without the chart's properties, or with text where numbers are charted, give no chart
        Assert.Null(Apply(scatter, new UltraChart(), PSObjects(new Bare())));
        // Name is text, and text as a scatter's first variable gives no chart.
        Assert.Null(Apply(New("Names", new ScatterChartMapper(), ProcType, "Name", "CPU"), new UltraChart(), procs));
        // An anonymous object with Value and CPU fits the same layout: 7, 2 and the series name
        // CPU.
        table = Apply(New("Values", new ScatterChartMapper(), ProcType, "Value", "CPU"), new UltraChart(), PSObjects(new { Value = 7.0, CPU = 2.0 }));
        Assert.Equal(new object[] { 7.0, 2.0, "CPU" }, table.Rows[0].ItemArray);
        // A column chart of Name is refused until CanUseAnyProperty is set, and then the Name
        // column holds DBNull.
        ChartPreset names = New("Names", new ColumnChartMapper(), ProcType, "Id", "Name");
        Assert.Null(Apply(names, new UltraChart(), procs));
        names.ChartDefinitions.CanUseAnyProperty = true;
        Assert.Equal(DBNull.Value, Apply(names, new UltraChart(), procs).Rows[0]["Name"]);
    }

    [Fact]
    public void ChartsViewChartsTheObjectsOfACommandWithTheNodesPreset()
    {
        ChartPreset lines = Preset("Lines", new LineChartMapper(), ProcType);
        ChartPreset columns = Preset("Columns", new ColumnChartMapper(), ProcType);
        ChartsViewModel charts = new ChartsViewModel();
        List<string> loaded = new List<string>();
        int changes = 0;
        charts.LoadPresetsEvent += presets => loaded.AddRange(presets.Select(p => p.Name));
        UltraChart chart = new UltraChart();
        // Adds 1 per change on this chart and 100 per change on any other, so a total of 3 means
        // three changes, all on this chart.
        charts.ChartChangedEvent += (component, e) => changes += component.Chart == chart ? 1 : 100;
        charts.Initialize(_settings, chart);
        NodeScriptItem node = new NodeScriptItem { ChartPresetID = lines.ID };
        List<MonadObject> objects = TestHost.Objs(Procs(3));

        // NodeActivated records the node. BeforeCommandExecution loads the presets, picks the
        // node's preset and charts the first object. The two NewObject messages grow the table to
        // three rows.
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NodeActivated, null, node));
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.BeforeCommandExecution, objects.Take(1).ToList()));
        Assert.Equal(new[] { "Columns", "Lines" }, loaded.OrderBy(n => n));
        Assert.Same(lines, charts.CurrentPreset);
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NewObject, objects.Take(2).ToList()));
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NewObject, objects));
        DataTable table = (DataTable)chart.DataSource;
        Assert.Equal(new object[] { "p1", "p2", "p3" }, table.Rows.Cast<DataRow>().Select(r => r["Name"]));
        Assert.Equal(ChartType.LineChart, chart.ChartType);
        Assert.Equal(3, changes);

        // Applying another preset rebuilds the chart on a new table over the same three objects.
        Assert.True(charts.ApplyPreset(columns));
        Assert.Equal(ChartType.ColumnChart, chart.ChartType);
        Assert.NotSame(table, chart.DataSource);
        Assert.Equal(3, ((DataTable)chart.DataSource).Rows.Count);

        // a node activated, or the navigation's node change, clears the chart
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NodeActivated, null, node));
        Assert.Null(chart.DataSource);
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.BeforeCommandExecution, objects.Take(1).ToList()));
        Assert.NotNull(chart.DataSource);
        HostPartEventArgs navigation = new HostPartEventArgs();
        navigation.Data[CurrentNodeKey] = node.ID;
        // A navigation part naming the current node's ID clears the chart as well and empties the
        // data source list.
        charts.ProcessMessage(new Part { ID = SettingsManager.ID_NAVIGATIONPART }, navigation);
        Assert.Null(chart.DataSource);
        Assert.Empty(charts.ChartDataSource);
    }

    [Fact]
    public void DefaultPresetIsKeptOnAStaticNodeAndPerTypeForADynamicNode()
    {
        ChartPreset lines = New("Lines", new LineChartMapper(), ProcType);
        ChartsViewModel charts = new ChartsViewModel();
        charts.Initialize(_settings);
        NodeScriptItem node = new NodeScriptItem();
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NodeActivated, null, node));
        // On a static node the default preset is written to its ChartPresetID.
        charts.SaveDefaultPreset(lines);
        Assert.Equal(lines.ID, node.ChartPresetID);

        // A dynamic node's return type is a Proc's type chain, and its default preset is kept by
        // that type.
        NodeScriptItem dynamic = new NodeScriptItem { IsDynamic = true, ReturnType = new ItemReturnType(new PSObject(new Proc()).TypeNames) };
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NodeActivated, null, dynamic));
        charts.SaveDefaultPreset(lines);

        // another session finds it in the settings file by the node's type
        ChartsViewModel next = new ChartsViewModel();
        // A new view model on a new SettingsManager over the same file finds that default once
        // objects arrive, and offers its ID through TrySelectPresetByIDEvent.
        next.Initialize(new SettingsManager(_file));
        Guid selected = Guid.Empty;
        next.TrySelectPresetByIDEvent += id => { selected = id; return true; };
        next.ProcessMessage(_engine, Message(EngineStatusEnum.NodeActivated, null, dynamic));
        next.ProcessMessage(_engine, Message(EngineStatusEnum.BeforeCommandExecution, TestHost.Objs(new Proc())));
        Assert.Equal(lines.ID, selected);

        // a node list without nodes leaves no current node, and the command's objects are still taken
        EnginePartEventArgs none = Message(EngineStatusEnum.NodeActivated, null);
        none.Data[LinkKey] = new List<NodeScriptItem>();
        next.ProcessMessage(_engine, none);
        next.ProcessMessage(_engine, Message(EngineStatusEnum.BeforeCommandExecution, TestHost.Objs(new Proc())));
        Assert.Null(next.CurrentNode);
        Assert.Single(next.ChartDataSource);
    }

    [Fact]
    public void ObjectsWithoutTheChartsPropertiesLeaveTheChartEmpty()
    {
        ChartPreset lines = Preset("Lines", new LineChartMapper(), typeof(Bare).FullName);
        ChartsViewModel charts = new ChartsViewModel();
        UltraChart chart = new UltraChart();
        charts.Initialize(_settings, chart);
        List<MonadObject> objects = TestHost.Objs(new Bare(), new Bare());
        // The preset matches Bare by type name, but Bare has neither Name nor CPU.
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NodeActivated, null, new NodeScriptItem { ChartPresetID = lines.ID }));
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.BeforeCommandExecution, objects.Take(1).ToList()));
        charts.ProcessMessage(_engine, Message(EngineStatusEnum.NewObject, objects));

        // The preset is still current and both objects are held, but no table is set on the chart.
        Assert.Same(lines, charts.CurrentPreset);
        Assert.Equal(2, charts.ChartDataSource.Count);
        Assert.Null(chart.DataSource);

        // changing or deleting one of them in the results leaves the empty chart as it is
        charts.ChartDataSource[0] = objects[1].InternalObject;
        charts.ChartDataSource.RemoveAt(0);
        Assert.Null(chart.DataSource);
    }
}
