/*
 * Tests ActionsViewModel against a settings file and a dispatcher that records every message the
 * view model sends. Each test builds a view model through Load, which calls the constructor,
 * Initialize and LoadActions in that order. It then drives the view model with result-collection
 * and selection changes, engine messages or item operations. Checks look at action visibility, the
 * current return type, the messages in _dispatcher.Sent, or what a later Load reads back. The
 * settings file is the shared state, which is how a fresh load can see moves, defaults and
 * property changes made by an earlier instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ViewModel;
using Xunit;

public class ActionsViewModelTests
{
    /// <summary>
    /// Data key under which a sent message is expected to carry the executed script text.
    /// </summary>
    private const string ActionKey = "action_442204e4-86b3-4caf-ab70-337829788360";
    /// <summary>
    /// Data key for the list of linked nodes attached to an engine message; ChartPresetTests uses
    /// the same string.
    /// </summary>
    private const string LinkKey = "link_e0537d16-d120-40aa-874b-6c4b7d290315";

    /// <summary>
    /// xUnit creates a new class instance for each fact, so these initializers run again for every
    /// test.
    /// </summary>
    private readonly string _file = TestHost.CopySettings();
    private readonly TestHost.Dispatcher _dispatcher = new TestHost.Dispatcher();

    /// <summary>
    /// Passing a SettingsManager lets a test reload over the same in-memory settings; without one,
    /// a new manager is opened on _file.
    /// </summary>
    private ActionsViewModel Load(SettingsManager settings = null, SupportedUI ui = SupportedUI.AdminConsole)
    {
        ActionsViewModel actions = new ActionsViewModel(ui);
        actions.Initialize(settings ?? new SettingsManager(_file), _dispatcher);
        actions.LoadActions();
        return actions;
    }

    /// <summary>
    /// Flattens categories into their actions, category order first and then item order, and keeps
    /// the names the view model reports as visible, so an assertion checks both the set and the
    /// order.
    /// </summary>
    private static string[] Visible(ActionsViewModel actions)
    {
        return actions.Commands.Items.Cast<IContainer>().SelectMany(c => c.Items)
            .Where(a => actions.IsActionVisible(a.ID)).Select(a => a.Name).ToArray();
    }

    /// <summary>
    /// Single throws when no category, or more than one, has the name, so a missing or duplicated
    /// category fails the test here.
    /// </summary>
    private static IContainer Category(ActionsViewModel actions, string name)
    {
        return actions.Commands.Items.Cast<IContainer>().Single(c => c.Name == name);
    }

    private static ItemArgs Args(ActionsViewModel actions, string category, string action)
    {
        IContainer parent = Category(actions, category);
        // SingleOrDefault gives a null executed item for an unknown action name, which ExecuteItem
        // is expected to ignore.
        return new ItemArgs(parent, parent.Items.SingleOrDefault(a => a.Name == action), EventArgs.Empty, ActionsViewModel.ItemsLevel, true);
    }

    [Fact]
    public void VisibleActionsFollowTypesSelectionAndUserInterface()
    {
        ActionsViewModel actions = Load();
        // The collection alone, one string and one int, shows two actions.
        actions.ResultCollectionChanged(TestHost.Objs("a", 1), true);
        Assert.Equal(new[] { "To upper case", "Export to CSV" }, Visible(actions));

        actions.ResultSelectionChanged(TestHost.Objs("a", "b"));
        // Two strings in the selection add Measure length, Trim and Ping; the mixed selection that
        // follows keeps Ping but drops the other two.
        Assert.Equal(new[] { "To upper case", "Measure length", "Trim", "Export to CSV", "Ping" }, Visible(actions));

        actions.ResultSelectionChanged(TestHost.Objs("a", 1));
        Assert.Equal(new[] { "To upper case", "Export to CSV", "Ping" }, Visible(actions));

        // an object whose type names share no base with the others
        PSObject deserialized = new PSObject(1);
        // Replacing the whole type-name chain leaves the int with nothing in common with
        // System.String, so each object contributes its most derived name.
        deserialized.TypeNames.Clear();
        deserialized.TypeNames.Add("Deserialized.System.Int32");
        deserialized.TypeNames.Add("Deserialized.System.Object");
        actions.ResultSelectionChanged(new List<MonadObject> { TestHost.Obj("a"), new MonadObject(deserialized) });
        Assert.Equal(new[] { "System.String", "Deserialized.System.Int32" }, actions.GetTypeNamesForNewAction());

        // the Int32 type removed "Export to CSV"; the script editor offers "Double"
        actions = Load(ui: SupportedUI.ScriptEditor);
        actions.ResultCollectionChanged(TestHost.Objs(1, 2), true);
        Assert.Equal(new[] { "Double" }, Visible(actions));

        // In the script editor an empty collection drops Double, shows Export to CSV again and
        // leaves no type names for a new action.
        actions.ResultCollectionChanged(TestHost.Objs(), true);
        Assert.Equal(new[] { "Export to CSV" }, Visible(actions));
        Assert.Empty(actions.GetTypeNamesForNewAction());
    }

    [Fact]
    public void EngineMessagesSetTheCurrentType()
    {
        SettingsManager settings = new SettingsManager(_file);
        ActionsViewModel actions = Load(settings);
        // A copy of the stored Export to CSV node; looking it up by link.ID below finds the stored
        // item, so the copy keeps that ID.
        NodeScriptItem link = new NodeScriptItem((NodeScriptItem)Args(actions, "General", "Export to CSV").ExecutedItem);
        link.ReturnType = new ItemReturnType(new[] { "System.Object" });

        // A Complete message with a one-string table and the link: the expected current type is
        // System.String;System.Object, and the same object becomes the stored item's ReturnType.
        EnginePartEventArgs complete = new EnginePartEventArgs(EngineStatusEnum.Complete, TestHost.Table(TestHost.Objs("a")));
        complete.Data[LinkKey] = new List<NodeScriptItem> { link };
        actions.ProcessEngineMessage(complete);
        Assert.Equal("System.String;System.Object", actions.CurrentType.ReturnString);
        Assert.Same(actions.CurrentType, SettingsManager.GetItem(link.ID, (IContainer)settings[SettingsManager.ID_ACTIONPART]).ReturnType);
        Assert.Equal(new[] { "System.String" }, actions.GetTypeNamesForNewAction());

        // StartProcessing with no table clears the current type.
        actions.ProcessEngineMessage(new EnginePartEventArgs(EngineStatusEnum.StartProcessing, null));
        Assert.Null(actions.CurrentType);

        link.ReturnType = new ItemReturnType(new[] { "System.Int32" });
        // With no table and completed_TotalObjects at 0, the current type comes from the link
        // alone: its return type, System.Int32.
        EnginePartEventArgs empty = new EnginePartEventArgs(EngineStatusEnum.EndProcessing, null);
        empty.Data["completed_TotalObjects"] = 0;
        empty.Data[LinkKey] = new List<NodeScriptItem> { link };
        actions.ProcessEngineMessage(empty);
        Assert.Equal("System.Int32", actions.CurrentType.ReturnString);
    }

    [Fact]
    public void EveryEngineStatusIsHandled()
    {
        ActionsViewModel actions = Load();
        List<bool> enabled = new List<bool>();
        actions.VisualizerEnableComponentEvent += enabled.Add;
        // Sends every status once; seven of them raise the enable event. A further NewObject
        // raises none, while AbortedError raises one more.
        foreach (EngineStatusEnum status in Enum.GetValues(typeof(EngineStatusEnum)))
            actions.ProcessEngineMessage(new EnginePartEventArgs(status, null));
        Assert.Equal(7, enabled.Count);
        actions.ProcessEngineMessage(new EnginePartEventArgs(EngineStatusEnum.NewObject, null));
        Assert.Equal(7, enabled.Count);
        actions.ProcessEngineMessage(new EnginePartEventArgs(EngineStatusEnum.AbortedError, null));
        Assert.Equal(8, enabled.Count);
    }

    [Fact]
    public void ExecuteItemSendsTheScriptOrResetsWhenThePromptIsCancelled()
    {
        ActionsViewModel actions = Load();
        // Running an action sends its script to the result part, with the refresh and isAction
        // flags both true.
        actions.ExecuteItem(this, Args(actions, "Text", "To upper case"));
        HostPartEventArgs sent = _dispatcher.Sent.Last();
        Assert.Equal(SettingsManager.ID_RESULTPART, sent.Target);
        Assert.Equal("$input | ForEach-Object { $_.ToUpper() }", sent.Data[ActionKey].ToString());
        Assert.True(sent.GetData<bool>("refresh_2629e009-b362-46ba-a6f8-d33c860edf7b"));
        Assert.True(sent.GetData<bool>("isAction_0AE86296-0F05-42b2-BD88-6CECBCDE82CB"));

        MonadScriptBlock prompted = null;
        // The handler records the script block it was shown and cancels by returning false, after
        // which the last message sent is a SessionReset engine message.
        actions.PromptEvent += (object sender, NodeScriptItem action, MonadScriptBlock scriptParam, out MonadScriptBlock result) =>
        {
            prompted = scriptParam;
            result = null;
            return false;
        };
        actions.ExecuteItem(this, Args(actions, "General", "Export to CSV"));
        Assert.Equal(new[] { "Path" }, prompted.Parameters.Select(p => p.Name));
        Assert.Equal(EngineStatusEnum.SessionReset, ((EnginePartEventArgs)_dispatcher.Sent.Last()).Status);

        int count = _dispatcher.Sent.Count;
        // An action name that resolves to no item sends nothing.
        actions.ExecuteItem(this, Args(actions, "Text", "no such action"));
        Assert.Equal(count, _dispatcher.Sent.Count);
    }

    [Fact]
    public void SentMessagesCarryTheirItems()
    {
        ActionsViewModel actions = Load();
        UpdateLinkInfo update = new UpdateLinkInfo();
        // The build and link-update messages go to the result part and the remove message has
        // target Guid.Empty; each carries the very object it was given under its key.
        actions.SendBuildActions(actions.Commands);
        actions.SendLinkUpdate(update);
        actions.SendRemoveAction(actions.Commands.Items[0]);
        Assert.Same(actions.Commands, _dispatcher.Sent[0].Data["buildActionsKey_e94f9481-8377-4213-8a91-d1080894c0b5"]);
        Assert.Same(update, _dispatcher.Sent[1].Data["UpdateLink_DE1A2533-F08A-4fef-8389-CDAF7410D7A8"]);
        Assert.Same(actions.Commands.Items[0], _dispatcher.Sent[2].Data["RemovingObject_32E20DD9-F7B1-4239-A440-2B6D5CBF8591"]);
        Assert.Equal(new[] { SettingsManager.ID_RESULTPART, SettingsManager.ID_RESULTPART, Guid.Empty }, _dispatcher.Sent.Select(e => e.Target));
    }

    [Fact]
    public void DefaultActionIsStoredForTheTypeAndCleared()
    {
        // Three loads over one file. Pass 0 finds the action not default and makes it default;
        // pass 1 finds it default and the same call turns it off; pass 2 finds it not default and
        // leaves it.
        for (int i = 0; i < 3; i++)
        {
            ActionsViewModel actions = Load();
            actions.CurrentType = new ItemReturnType(new[] { "System.String", "System.Object" });
            actions.ResultSelectionChanged(TestHost.Objs("a"));
            IItem measure = Args(actions, "Text", "Measure length").ExecutedItem;
            Assert.Equal(i == 1, measure.IsDefault);
            if (i < 2)
                actions.MakeActionDefault(this, Args(actions, "Text", "Measure length"));
            Assert.Equal(i == 0, measure.IsDefault);
        }
        // An ItemArgs with no parent and no item cannot be resolved; MakeActionDefault is expected
        // to throw NotImplementedException.
        ItemArgs unresolved = new ItemArgs(null, null, EventArgs.Empty, ActionsViewModel.ItemsLevel, false);
        Assert.Throws<NotImplementedException>(() => Load().MakeActionDefault(this, unresolved));
    }

    [Fact]
    public void MovedItemsAndCategoriesKeepTheirOrderForTheType()
    {
        SettingsManager settings = new SettingsManager(_file);
        ActionsViewModel actions = Load(settings);
        actions.CurrentType = new ItemReturnType(new[] { "System.String" });
        actions.ResultSelectionChanged(TestHost.Objs("a"));
        IContainer text = Category(actions, "Text");
        // Moving index 2 to index 0 with no visible-items handler puts To upper case first.
        actions.MoveItem(new ItemMovedArgs(text.Items[2], text, 2, text, 0, ActionsViewModel.ItemsLevel));
        Assert.Equal("To upper case", text.Items[0].Name);
        // The handler reports the visible items in reverse; with it in place, the same 2-to-0 move
        // gives Trim, Measure length, To upper case.
        actions.VisualizerGetVisibleItemsEvent += (parent, level) => parent.Items.Reverse().ToList();
        actions.MoveItem(new ItemMovedArgs(text.Items[2], text, 2, text, 0, ActionsViewModel.ItemsLevel));
        Assert.Equal(new[] { "Trim", "Measure length", "To upper case" }, text.Items.Select(a => a.Name));

        IItem general = actions.Commands.Items[1];
        // The category list is reordered by hand first, then MoveCategory is told of the move from
        // index 1 to 0.
        actions.Commands.Items.RemoveAt(1);
        actions.Commands.Items.Insert(0, general);
        actions.MoveCategory(new ItemMovedArgs(general, actions.Commands, 1, actions.Commands, 0, ActionsViewModel.CategoriesLevel));

        // A new view model over the same settings, the same current type and a different string
        // reads back both the category order and the item order.
        actions = Load(settings);
        actions.CurrentType = new ItemReturnType(new[] { "System.String" });
        actions.ResultSelectionChanged(TestHost.Objs("b"));
        Assert.Equal(new[] { "General", "Text" }, actions.Commands.Items.Select(c => c.Name));
        Assert.Equal(new[] { "Trim", "Measure length", "To upper case" }, Category(actions, "Text").Items.Select(a => a.Name));
    }

    [Fact]
    public void ChangesOnCopiesOfAnActionAreStored()
    {
        ActionsViewModel actions = Load();
        ActionsViewModel other = Load();
        // Change notifications are off while the copy gets its view and chart preset, then turned
        // back on before ResultView changes again.
        actions.TurnItemPropertyChanged(false);
        other.TurnItemPropertyChanged(false);
        IItem stored = Args(actions, "Text", "Trim").ExecutedItem;
        NodeScriptItem copy = new NodeScriptItem((NodeScriptItem)stored);
        Guid preset = Guid.NewGuid();
        copy.ResultView = "<Columns />";
        copy.ChartPresetID = preset;
        actions.TurnItemPropertyChanged(true);
        other.TurnItemPropertyChanged(true);
        copy.ResultView = "<Other />";

        // A fresh load is expected to read the values set while notifications were off, not the
        // <Other /> view set afterwards.
        stored = Args(Load(), "Text", "Trim").ExecutedItem;
        Assert.Equal("<Columns />", stored.ResultView);
        Assert.Equal(preset, stored.ChartPresetID);
    }
}
