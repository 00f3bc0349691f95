/*
 * Tests importing, updating and removing power packs against a fresh copy of the settings file.
 * Pack writes a pack file next to that copy with a snap-in reference, navigation nodes, an action
 * in the General category, a type icon, two scripts and an optional chart preset. The test shell
 * records which snap-ins are configured. Fields are set up anew for each test, so no settings or
 * shell state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ViewModel;
using Quest.PowerGUI.ViewModel.Charts;
using Xunit;

public class PowerPackTests
{
    /// <summary>
    /// Fixed IDs let a later version of a pack refer to the same pack and the same nodes.
    /// </summary>
    private static readonly Guid PackA = new Guid("b1000000-0000-0000-0000-00000000000a");
    private static readonly Guid PackB = new Guid("b1000000-0000-0000-0000-00000000000b");
    private static readonly Guid Processes = new Guid("b1000000-0000-0000-0000-000000000001");
    private static readonly Guid Threads = new Guid("b1000000-0000-0000-0000-000000000002");
    /// <summary>
    /// A category the copied settings already hold; the assertions show its three existing actions.
    /// </summary>
    private static readonly Guid General = new Guid("a1000000-0000-0000-0000-000000000002");

    private readonly string _file = TestHost.CopySettings();
    private readonly SettingsManager _settings;
    private readonly TestHost.Shell _shell = new TestHost.Shell();

    public PowerPackTests()
    {
        _settings = new SettingsManager(_file);
        // Registers this test's shell so the import code configures snap-ins through it.
        HostFactory.RegisterPart(_shell);
    }

    /// <summary>Writes a power pack file: the snap-in it needs (none when null), navigation nodes, an action in the General category, an icon, a script.</summary>
    private string Pack(Guid id, string version, string nodes, string snapin = "ProcessTools", string type = "Module", string preset = "")
    {
        // The name joins the ID and the version, so two versions of one pack are separate files.
        string file = Path.Combine(Path.GetDirectoryName(_file), id + version + ".powerpack");
        // Doubled braces put a literal function body into the script, and "../Top.ps1" tests that
        // a script name cannot leave the pack's folder.
        File.WriteAllText(file, string.Format(@"<Container ID='{0}' Name='Pack {0}' Type='{1}'>{2}
  <Container ID='{3}'>{4}</Container>
  <Container ID='{5}'><Node ID='{6}' Name='General'><Node ID='{0}' Name='Action of {0}'><Script>$input</Script></Node></Node></Container>
  <Container ID='{7}'><Item Name='System.Int32' Value='Int32.png' /></Container>
  <Container Name='Scripts'><Item Name='Tools.ps1' Value='function Get-Top {{ }}' /><Item Name='../Top.ps1' Value='Get-Top' /></Container>
  {8}
</Container>", id, version,
            snapin == null ? "" : string.Format("<Value><Container ID='{0}'><Item Name='{1}' Type='{2}' /></Container></Value>", SettingsManager.ID_SNAPINREFERENCES, snapin, type),
            SettingsManager.ID_NAVIGATIONPART, nodes, SettingsManager.ID_ACTIONPART, General, SettingsManager.ID_TYPE2ICONSPART,
            preset.Length == 0 ? "" : "<Container Name='ChartPresets'><Item Value='" + SecurityElement.Escape(preset) + "' /></Container>"));
        return file;
    }

    private static string Node(Guid id, string name, string script, string children = "")
    {
        // The script text goes in as it is, without XML escaping.
        return string.Format("<Node ID='{0}' Name='{1}'><Script>{2}</Script>{3}</Node>", id, name, script, children);
    }

    private IContainer Part(Guid id)
    {
        return (IContainer)_settings[id];
    }

    [Fact]
    public void PowerPackInformationOfFilesAndInstalledPacks()
    {
        string a1 = Pack(PackA, "1.0", "");
        string a2 = Pack(PackA, "1.2", "");
        string b = Pack(PackB, "1.0", "");
        string text = Path.Combine(Path.GetDirectoryName(_file), "readme.txt");
        File.WriteAllText(text, "not a pack");
        // The text file is skipped, leaving packs A and B in the given order.
        List<PowerPackInformation> files = PowerpackController.LoadPowerpacksInfo(_settings, new[] { a1, b, text });
        Assert.Equal(new[] { PackA, PackB }, files.Select(p => p.ID));

        PowerpackController.SilentImport(_settings, _shell, new[] { a1 });
        List<PowerPackInformation> installed = PowerpackController.LoadPowerpacksInfo(_settings);
        Assert.Equal(new[] { "1.0" }, installed.Select(p => p.Version));
        // Pack B is not installed and stays. Pack A version 1.2 differs from the installed 1.0, so
        // it is kept too.
        Assert.Equal(new[] { PackB }, PowerpackController.ExceptPowerpacks(files, installed).Select(p => p.ID));
        Assert.Equal(new[] { "1.2" }, PowerpackController.ExceptPowerpacks(PowerpackController.LoadPowerpacksInfo(_settings, new[] { a2 }), installed).Select(p => p.Version));
    }

    [Fact]
    public void ImportAddsTaggedItemsAndSnapins()
    {
        Guid presetId = Guid.NewGuid();
        string preset = "<Preset ID='" + presetId + "' Name='Handles' ChartType='Quest.PowerGUI.ViewModel.Charts.ColumnChartMapper'>" +
            "<ApplicableToTypes /><ChartDefinition><IndependentVariable Name='Name' /><DependentVariable Name='Handles' /></ChartDefinition>" +
            "<ChartSettings><UltraChart /></ChartSettings></Preset>";
        ChartPreset.LoadPresets();
        Assert.True(PowerpackController.SilentImport(_settings, _shell, Pack(PackA, "1.0", Node(Processes, "Processes", "Get-Process"), preset: preset)));
        // Finds the preset the import added among the loaded presets and deletes it, so none is
        // left behind.
        ChartPreset.LoadPresets().Single(p => p.ID == presetId).Delete();
        // Writes the settings to the file, which a new SettingsManager then reads back.
        PowerpackController.SavePowerpacks(_settings);

        SettingsManager saved = new SettingsManager(_file);
        IItem node = SettingsManager.GetItem(Processes, (IContainer)saved[SettingsManager.ID_NAVIGATIONPART]);
        // The imported node is tagged with the ID of the pack that brought it.
        Assert.Equal(new[] { PackA }, node.PowerPackIDs);
        IContainer general = (IContainer)SettingsManager.GetItem(General, (IContainer)saved[SettingsManager.ID_ACTIONPART]);
        // The pack's action is appended after the category's own three actions. The category
        // existed before, so it gets no pack tag.
        Assert.Equal(new[] { "Double", "Export to CSV", "Ping", "Action of " + PackA }, general.Items.Select(a => a.Name));
        Assert.Empty(general.PowerPackIDs);
        // The snap-in is configured in the shell and also stored as loaded in the saved settings.
        Assert.Equal(new[] { "ProcessTools" }, _shell.Configured);
        Assert.Equal(new[] { "ProcessTools" }, ConfigUtils.GetLoadedSnapins(saved).Select(s => s.Name));
        // Scripts go into a folder named after the pack ID, and "../Top.ps1" lands there rather
        // than one level up.
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(_file), "Scripts", PackA.ToString(), "Tools.ps1")));
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(_file), "Scripts", PackA.ToString(), "Top.ps1")));
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(_file), "Scripts", "Top.ps1")));

        // a registered snap-in is required, or the import stops
        Exception error = Assert.Throws<InvalidOperationException>(() => PowerpackController.SilentImport(_settings, _shell, Pack(PackB, "1.0", "", "Missing", "Snapin")));
        Assert.Equal("The snap-in Missing that the PowerPack needs is not registered.", error.Message);
        // With the default type Module, a missing reference gives the module message instead of
        // the snap-in one.
        error = Assert.Throws<InvalidOperationException>(() => PowerpackController.SilentImport(_settings, _shell, Pack(PackB, "1.0", "", "Missing")));
        Assert.Equal("The module Missing that the PowerPack needs is not found.", error.Message);
    }

    [Fact]
    public void UpdateKeepsDeletedItemsOutAndMovedItemsWhereTheUserWants()
    {
        PowerpackController.SilentImport(_settings, _shell, Pack(PackA, "1.0", Node(Processes, "Processes", "Get-Process", Node(Threads, "Threads", "$input.Threads"))));
        NodeScriptItem processes = (NodeScriptItem)SettingsManager.GetItem(Processes, Part(SettingsManager.ID_NAVIGATIONPART));
        NodeScriptItem threads = (NodeScriptItem)processes.Items[0];
        // Removing a pack node moves it into the Deleted part; a null parent with a blank node
        // adds nothing.
        PowerpackController.RemovePowerpackNode(_settings, processes, threads);
        PowerpackController.RemovePowerpackNode(_settings, null, new NodeScriptItem());
        Assert.Equal(new[] { "Threads" }, Part(SettingsManager.ID_DELETED).Items.Select(i => i.Name));

        // Version 2.0 changes the script but keeps the deleted Threads out.
        PowerpackController.SilentImport(_settings, _shell, Pack(PackA, "2.0", Node(Processes, "Processes", "Get-Process -Name a*", Node(Threads, "Threads", "$input.Threads"))));
        processes = (NodeScriptItem)SettingsManager.GetItem(Processes, Part(SettingsManager.ID_NAVIGATIONPART));
        Assert.Equal("Get-Process -Name a*", processes.Value.ToString());
        Assert.Empty(processes.Items);

        // imported again with the same version, the deleted node comes back; a moved node is asked about
        NodeScriptItem folder = new NodeScriptItem { Name = "Mine" };
        Part(SettingsManager.ID_NAVIGATIONPART).Items.Remove(processes);
        Part(SettingsManager.ID_NAVIGATIONPART).Items.Add(folder);
        folder.Items.Add(processes);
        List<IItem> asked = new List<IItem>();
        // The pack's version, 2.0, is compared with the installed one and found equal.
        ImportPowerPack<NodeScriptItem> import = new ImportPowerPack<NodeScriptItem>(Pack(PackA, "2.0", Node(Processes, "Processes", "Get-Process", Node(Threads, "Threads", "$input.Threads"))), _settings, null);
        Assert.True(import.IsEqualVersion);
        // The callback receives the moved nodes. RestoreParent moves Processes back to the end of
        // the top level and empties the folder, and the same version brings Threads back and
        // clears Deleted.
        PowerpackController.Import(_settings, _shell, true, import, null, moved => { asked.AddRange(moved); return WhatDoOnMovedResult.RestoreParent; });
        Assert.Equal(new[] { processes }, asked);
        Assert.Empty(folder.Items);
        processes = (NodeScriptItem)Part(SettingsManager.ID_NAVIGATIONPART).Items.Last();
        Assert.Equal(new[] { "Threads" }, processes.Items.Select(i => i.Name));
        Assert.Empty(Part(SettingsManager.ID_DELETED).Items);

        // an update whose node brings no children keeps those the user added
        processes.Items.Add(new NodeScriptItem { Name = "Mine" });
        // Version 3.0 gives Processes no children, so both Threads and the user's own node stay.
        PowerpackController.SilentImport(_settings, _shell, Pack(PackA, "3.0", Node(Processes, "Processes", "Get-Process")));
        processes = (NodeScriptItem)SettingsManager.GetItem(Processes, Part(SettingsManager.ID_NAVIGATIONPART));
        Assert.Equal(new[] { "Threads", "Mine" }, processes.Items.Select(i => i.Name));
    }

    [Fact]
    public void RemoveClearsThePowerPackOut()
    {
        PowerpackController.SilentImport(_settings, _shell, Pack(PackA, "1.0", Node(Processes, "Processes", "Get-Process")));
        // A pack with no snap-in reference imports without needing one.
        Assert.True(PowerpackController.SilentImport(_settings, _shell, Pack(PackB, "1.0", "", null)));
        IContainer entry = (IContainer)SettingsManager.GetItem(PackA, _settings.GetPowerPackContainer());
        // Removal also saves, as the new SettingsManager below shows.
        PowerpackController.Remove(_settings, entry);

        SettingsManager saved = new SettingsManager(_file);
        Assert.Equal(new[] { PackB }, PowerpackController.LoadPowerpacksInfo(saved).Select(p => p.ID));
        // The Deleted part records the removed pack by its name.
        Assert.Equal(new[] { "Pack " + PackA }, ((IContainer)saved[SettingsManager.ID_DELETED]).Items.Select(i => i.Name));
        // The node stays in navigation but loses pack A's tag, and the icon both packs brought
        // keeps only pack B's tag.
        Assert.Empty(SettingsManager.GetItem(Processes, (IContainer)saved[SettingsManager.ID_NAVIGATIONPART]).PowerPackIDs);
        Assert.Equal(new[] { PackB }, ((IContainer)saved[SettingsManager.ID_TYPE2ICONSPART]).Items.Single(i => i.Name == "System.Int32").PowerPackIDs);
        // The pack's script folder is deleted.
        Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(_file), "Scripts", PackA.ToString())));

        // the user's category outlives the packs that added actions to it
        PowerpackController.Remove(_settings, (IContainer)SettingsManager.GetItem(PackB, _settings.GetPowerPackContainer()));
        IContainer general = (IContainer)SettingsManager.GetItem(General, Part(SettingsManager.ID_ACTIONPART));
        // Only the category's original three actions remain once both packs are removed.
        Assert.Equal(new[] { "Double", "Export to CSV", "Ping" }, general.Items.Select(a => a.Name));
    }
}
