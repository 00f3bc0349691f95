/*
 * Covers the links bar view model, which raises events as links are set, executed or changed, and
 * the log view model's static helpers, which turn engine errors and messages into log entries sent
 * through a dispatcher. Tests record what the events report into lists and check their order.
 * ScriptError supplies an exception that carries an ErrorRecord, so error parsing can be tested
 * with a record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Host;
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.ViewModel;
using Xunit;

public class LinksAndLogTests
{
    /// <summary>
    /// The Data key from which error parsing reads the exception.
    /// </summary>
    private const string ErrorKey = "error_9cfd4bef-a1e3-4b6d-90b9-0deabc6bd9aa";

    /// <summary>
    /// Implements IContainsErrorRecord, so ParseError uses the record's exception and position
    /// rather than the outer exception's own message.
    /// </summary>
    private class ScriptError : Exception, IContainsErrorRecord
    {
        public ScriptError()
            : base("The pipeline failed.")
        {
            // The record's message and its target "Get-Process" make "Cannot find a process.
            // (Get-Process)". The position text ends in spaces, which are trimmed from the entry's
            // details.
            ErrorRecord = new ErrorRecord(new InvalidOperationException("Cannot find a process."), "Get-Process",
                new InvocationInfo("At line:1 char:12\n+ Get-Process <<<< x  "));
        }

        public ErrorRecord ErrorRecord { get; private set; }
    }

    private static NodeScriptItem Link(string name)
    {
        // A link node whose script text and name are the same string.
        return new NodeScriptItem(new MonadScriptBlock(name), NodeTypeEnum.Link) { Name = name };
    }

    [Fact]
    public void LinksBarFollowsTheExecutedLinks()
    {
        LinksViewModel links = new LinksViewModel();
        List<string> events = new List<string>();
        links.ClearLinksEvent += () => events.Add("clear");
        links.RefreshLinksEvent += () => events.Add("refresh");
        links.RemoveLinkEvent += pos => events.Add("remove " + pos);
        links.ImageForPromptEvent += image => events.Add("image " + (image != null));
        // Lets the view model read a link at a position through the event, here straight from
        // Links.
        links.GetNodeScriptLinkEvent += pos => links.Links[pos];
        links.ExecuteSubLinkEvent += (item, isLast) => events.Add(item.Name + " last " + isLast);
        links.ExecuteLinkEvent += (item, pos) => events.Add(item.Name + " at " + pos);
        links.ChangeLinksEvent += (item, property) => events.Add(item.Name + " " + property);

        NodeScriptItem[] old = { Link("Processes"), Link("Threads"), Link("Modules") };
        old[1].Input = TestHost.Objs("a", "b");
        // Setting Links raises clear, refresh and an image event with no image.
        links.Links = old;
        NodeScriptItem sub = Link("Handles");
        // Executing a sub link at position 0 removes the entry at index 1 twice, dropping both
        // later links, before running the sub link as not last. The sub link takes over the input
        // of the link that held it.
        links.ExecuteSubLink(sub, 0);
        Assert.Same(old[1].Input, sub.Input);
        Assert.Equal(new[] { "Processes", "Handles" }, links.Links.Select(l => l.Name));

        // Changing these two properties raises ChangeLinksEvent once for each property.
        old[0].ResultView = "<Columns />";
        old[0].ChartPresetID = Guid.NewGuid();
        // Executing the first link removes Handles at index 1 and then runs Processes at position
        // 0; setting Links to null only raises clear.
        links.ExecuteLink(old[0], 0);
        links.Links = null;
        Assert.Equal(new[] { "clear", "refresh", "image False", "remove 1", "remove 1", "Handles last False",
            "Processes ResultView", "Processes ChartPresetID", "remove 1", "image False", "Processes at 0", "clear" }, events);
    }

    [Fact]
    public void ChangeLinkPropertyCopiesBetweenCopiesOfOneLink()
    {
        LinksViewModel links = new LinksViewModel();
        NodeScriptItem link = Link("Processes");
        // The copy is built from the link, which is what makes the two count as one link.
        NodeScriptItem copy = new NodeScriptItem(link);
        links.Links = new[] { link, copy, Link("Other") };
        // Forwards every change to every link; ChangeLinkProperty copies it only onto copies of
        // the changed link, so "Other" is left untouched.
        links.ChangeLinksEvent += (item, property) => { foreach (NodeScriptItem l in links.Links) links.ChangeLinkProperty(l, item, property); };
        copy.ChartPresetID = Guid.NewGuid();
        Assert.Equal(copy.ChartPresetID, link.ChartPresetID);
        Assert.Null(link.ResultView);
        link.ResultView = "<Columns />";
        Assert.Equal("<Columns />", copy.ResultView);
        Assert.Null(links.Links[2].ResultView);
        // A null target is accepted without throwing.
        links.ChangeLinkProperty(null, copy, "ResultView");
    }

    [Fact]
    public void ParseErrorReadsTheErrorRecord()
    {
        Guid sender = Guid.NewGuid();
        EnginePartEventArgs ea = new EnginePartEventArgs(EngineStatusEnum.Error, null);
        ea.Data[ErrorKey] = new ScriptError();
        LogPartEventReceiveArgs entry;
        // Returns the exception and the message, and also fills in the log entry through the out
        // parameter.
        Pair<Exception, string> error = LogViewModel.ParseError(sender, ea, out entry);
        Assert.Same(ea.Data[ErrorKey], error.First);
        Assert.Equal("Cannot find a process. (Get-Process)", error.Second);
        Assert.Equal("Cannot find a process. (Get-Process)", entry.Message);
        Assert.Equal("At line:1 char:12\n+ Get-Process <<<< x", entry.Details);
        Assert.Equal(sender, entry.From);
        Assert.Equal(LogEventType.Error, entry.LogEventType);

        // An AbortedError with a plain exception gets the profile prefix and empty details.
        ea = new EnginePartEventArgs(EngineStatusEnum.AbortedError, null);
        ea.Data[ErrorKey] = new ArgumentException("Bad profile.");
        Assert.Equal("An error occurred while the profile was run: Bad profile.", LogViewModel.ParseError(sender, ea, out entry).Second);
        Assert.Equal(string.Empty, entry.Details);

        TestHost.Dispatcher dispatcher = new TestHost.Dispatcher();
        // With no error in Data, WriteError makes an ArgumentException and sends one entry with a
        // generic message.
        error = LogViewModel.WriteError(dispatcher, sender, new EnginePartEventArgs(EngineStatusEnum.Error, null));
        Assert.IsType<ArgumentException>(error.First);
        Assert.Equal("An error occurred.", ((LogPartEventReceiveArgs)dispatcher.Sent.Single()).Message);
    }

    [Fact]
    public void WriteLogSendsToTheLogPart()
    {
        TestHost.Dispatcher dispatcher = new TestHost.Dispatcher();
        Guid sender = Guid.NewGuid();
        // An empty message with empty details is not sent.
        LogViewModel.WriteLog(dispatcher, sender, "", "", LogEventType.Error);
        LogViewModel.WriteLog(dispatcher, sender, "Done.", "line 1", LogEventType.Error);
        // The callback's colors go into the entry's Data, and an entry without a callback has no
        // color keys.
        LogViewModel.WriteLog(dispatcher, sender, "Output", "", LogEventType.Error, new HostWriteCallbackParameter(ConsoleColor.Yellow, ConsoleColor.Blue));
        Assert.Equal(new[] { "Done.", "Output" }, dispatcher.Sent.Cast<LogPartEventReceiveArgs>().Select(e => e.Message));
        // Every entry is sent to the log part.
        Assert.True(dispatcher.Sent.All(e => e.Target == SettingsManager.ID_LOGPART));
        Assert.False(dispatcher.Sent[0].Data.ContainsKey(LogPartEventReceiveArgs.s_strKeyBackgroundColor));
        Assert.Equal(ConsoleColor.Blue, dispatcher.Sent[1].Data[LogPartEventReceiveArgs.s_strKeyBackgroundColor]);
        Assert.Equal(ConsoleColor.Yellow, dispatcher.Sent[1].Data[LogPartEventReceiveArgs.s_strKeyForegroundColor]);

        LogViewModel log = new LogViewModel();
        List<string> received = new List<string>();
        log.ProcessMessageEvent += (s, e) => received.Add(e.Message);
        // Only a receive entry raises ProcessMessageEvent; the other kinds of arguments are
        // ignored.
        log.ProcessMessage(null, new HostPartEventArgs());
        log.ProcessMessage(null, new LogPartEventSendArgs(LogPartEventReceiveArgs.UnknownLocation, sender));
        log.ProcessMessage(null, new LogPartEventReceiveArgs((LogPartEventReceiveArgs)dispatcher.Sent[0]));
        Assert.Equal(new[] { "Done." }, received);
    }
}
