/*
 * Tests how executed navigation nodes, links and actions become the text of a history script. The
 * helpers build nodes, with selected input objects when given, and commands with one parameter.
 * Each test passes data either through the Data dictionary of EnginePartEventArgs, under fixed
 * keys, or as a list of links. It then compares the whole script text, including spaces and
 * newlines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ViewModel;
using Xunit;

public class HistoryScriptTests
{
    /// <summary>
    /// The builder separates lines with Environment.NewLine, so the expected text must too.
    /// </summary>
    private static readonly string NL = Environment.NewLine;

    private static NodeScriptItem Node(string name, MonadScriptBlock script, params object[] selection)
    {
        NodeScriptItem node = new NodeScriptItem(script, NodeTypeEnum.Node) { Name = name };
        // Only nodes that have selection objects are marked IsSelectedObjects, which makes the
        // builder add a filter for them.
        if (selection.Length > 0)
        {
            node.Input = TestHost.Objs(selection);
            node.IsSelectedObjects = true;
        }
        return node;
    }

    private static MonadCommand Command(string name, string parameter, object value)
    {
        MonadCommand command = new MonadCommand(name);
        // The parameter type is the value's runtime type, so the int 10 stays bare and strings are
        // quoted.
        command.Parameters.Add(new MonadCommandParameter(parameter, value, value.GetType()));
        return command;
    }

    [Fact]
    public void ExecutedScriptBecomesAFunction()
    {
        EnginePartEventArgs ea = new EnginePartEventArgs(EngineStatusEnum.Complete, null);
        NodeScriptItem node = Node("My processes", new MonadScriptBlock("Get-Process |" + NL + " where { $_.Company }"));
        node.SortCommand = "Sort-Object Name";
        ea.Data["executescript_DE1A6A2C-5BA4-4db9-A0FD-152A67B5D4C8"] = new List<NodeScriptItem> { node };
        // The property names become a Select-Object -Property list of quoted names at the end of
        // the pipeline.
        ea.Data["properties_e2026c5f-265d-4e7f-a102-7a765fa2bb21"] = new List<IItem> { new ValueItem<string>("Name"), new ValueItem<string>("Id") };
        ScriptAccumulator acc = new ScriptAccumulator(0, 0);
        // A script block is wrapped in a function named func_ plus the node name, with its space
        // turned into an underscore. The call follows after blank lines, then come the sort
        // command and the property selection.
        Assert.Equal("function func_My_processes()" + NL + "{" + NL + "Get-Process |" + NL + " where { $_.Company }" + NL + "}" + NL + NL + NL +
            " func_My_processes | Sort-Object Name | Select-Object -Property 'Name','Id' ", HistoryScriptBuilder.BuildScript(ea, ref acc));
        Assert.Equal("{ 1 } - { 6 }", acc.ToString());
        // Building uses up the node's SortCommand and sets it to null.
        Assert.Null(node.SortCommand);

        ea.Data.Clear();
        ea.Data["node_08921780-731c-4194-aeb6-2e458881b389"] = new TreeNode { Tag = Node("Services", new MonadCommand("Get-Service")) };
        // A plain command read from a tree node's Tag needs no function, so only the newline and
        // the padded command remain. Empty data gives just the newline.
        Assert.Equal(NL + " Get-Service ", HistoryScriptBuilder.BuildScript(ea));
        Assert.Equal(NL, HistoryScriptBuilder.BuildScript(new EnginePartEventArgs(EngineStatusEnum.Complete, null)));

        // an action on its own objects leaves the links and their input out
        ea.Data["link_e0537d16-d120-40aa-874b-6c4b7d290315"] = new List<NodeScriptItem> { node };
        ea.Data["action_442204e4-86b3-4caf-ab70-337829788360"] = Command("Stop-Process", "Name", "notepad");
        ea.Data["isAction_0AE86296-0F05-42b2-BD88-6CECBCDE82CB"] = true;
        // The action is set to require a selection of objects.
        ea.Data["ActionDisplay_93934408-F39F-4789-9C8D-82DACDCD3943"] = new ActionHostPartEventArg(new NodeScriptItem { RequireSelection = RequireSelection.Object });
        // The string parameter is written as -Name:'notepad'.
        Assert.Equal(NL + " Stop-Process -Name:'notepad' ", HistoryScriptBuilder.BuildScript(ea));
    }

    [Fact]
    public void SelectedInputBecomesAFilter()
    {
        // A real temp file gives a FileInfo whose FullName the filter must match.
        string file = Path.GetTempFileName();
        string[] many = Enumerable.Range(0, 8).Select(i => "n" + i).ToArray();
        List<NodeScriptItem> links = new List<NodeScriptItem>
        {
            Node("Files", Command("Get-Item", "Path", "c:\\it's")),
            Node("Lines", Command("Get-Content", "TotalCount", 10), new FileInfo(file)),
            Node("Words", new MonadScriptBlock("$input"), "a", "b'c"),
            Node("Letters", new MonadCommand("Get-Letter"), many)
        };
        // The empty filter adds nothing, while the non-empty one follows the command.
        links[3].Filters.Add(new MonadFilter("where { $_ }"));
        links[3].Filters.Add(new MonadFilter(""));
        // The eight-item selection goes into an ArrayList variable named after the link's index 3
        // and is tested with Contains, while the two-item one is inlined with -contains. Quotes
        // are doubled, and with false as the second argument the text ends in a pipe.
        Assert.Equal("function func_Words()" + NL + "{" + NL + "$input" + NL + "}" + NL + NL +
            "[Collections.ArrayList]$input3 = @(\"n0\",\"n1\",\"n2\",\"n3\",\"n4\",\"n5\",\"n6\",\"n7\");" + NL + NL + NL +
            " Get-Item -Path:'c:\\it''s' | where { $_.FullName -eq '" + file + "'} | Get-Content -TotalCount:10 |" +
            " where { 'a', 'b''c' -contains $_.Name} | func_Words | where {$input3.Contains($_.Name)} | Get-Letter | where { $_ } |",
            HistoryScriptBuilder.BuildScript(links, false));
    }
}
