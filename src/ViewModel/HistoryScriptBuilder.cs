/*
 * Turns engine event data or a list of node script items into a PowerShell script with two parts:
 * a header of function definitions and array variables, and one pipeline built from commands,
 * where filters, item filters, sort commands and property selection. BuildScript reads the item
 * lists from the event data by key and passes each one to BuildSubScript. The running counter,
 * both builders and the line accumulator are shared by ref across those calls, so variable
 * numbering and output continue from one list to the next. FormatScript joins the header and the
 * pipeline with a newline. ScriptAccumulator records the line span of the last function added to
 * the header.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.ViewModel
{
    ///<summary>
    /// Helper class for build script from EnginePartEventArgs
    /// with remembering string counter and lines counters
    ///</summary>
    public static class HistoryScriptBuilder
    {
        /// <summary>
        /// Build Script from EnginePartEventArgs
        /// </summary>
        /// <param name="ea">EnginePartEventArgs</param>
        /// <returns></returns>
        public static string BuildScript(EnginePartEventArgs ea)
        {
            ScriptAccumulator accumulator = new ScriptAccumulator(0, 0);
            return BuildScript(ea, ref accumulator);
        }
        /// <summary>
        /// Build Script from EnginePartEventArgs
        /// </summary>
        /// <param name="ea">EnginePartEventArgs</param>
        /// <param name="acc">ref: ScriptAccumulator</param>
        /// <returns></returns>
        public static string BuildScript(EnginePartEventArgs ea, ref ScriptAccumulator acc)
        {
            // Both builders, the counter and acc go by ref through every BuildSubScript call
            // below, so later lists continue the variable numbering and append after earlier
            // output.
            StringBuilder header = new StringBuilder();
            StringBuilder pipe = new StringBuilder();
            int counter = 0;

            IList<NodeScriptItem> items = ea.GetData<IList<NodeScriptItem>>("executescript_DE1A6A2C-5BA4-4db9-A0FD-152A67B5D4C8");
            BuildSubScript(items, ref counter, ref header, ref pipe, false, ref acc);
            // Links are added only when the selection requirement is not Object; the action item's
            // Input below follows the same rule.
            if (ActionHostPartEventArg.GetSelection(ea) != RequireSelection.Object)
            {
                IList<NodeScriptItem> links = ea.GetData<IList<NodeScriptItem>>("link_e0537d16-d120-40aa-874b-6c4b7d290315");
                BuildSubScript(links, ref counter, ref header, ref pipe, false, ref acc);
            }
            MonadScriptBlock block = ea.GetData<MonadScriptBlock>("action_442204e4-86b3-4caf-ab70-337829788360");
            // The action block becomes one extra item built with isAction true, so it is defined
            // as function action and its input variable is $actionInput.
            if (block != null && ea.GetData<bool>("isAction_0AE86296-0F05-42b2-BD88-6CECBCDE82CB"))
            {
                NodeScriptItem item = new NodeScriptItem()
                {
                    Input = ActionHostPartEventArg.GetSelection(ea) != RequireSelection.Object
                         ? ea.GetData<IList<MonadObject>>("input_72dcfbbe-152c-4913-b337-996f7f227f24") : null,
                    Value = block,
                    IsSelectedObjects = ea.GetData<bool>("isSelectedObjects_ECD167BC-9714-437b-8030-55C1AA3FDD3B")
                };
                BuildSubScript(new List<NodeScriptItem>() { item }, ref counter, ref header, ref pipe, true, ref acc);
            }
            // When no earlier list produced pipeline text, the script falls back to the item
            // stored in the tree node's Tag, if there is one.
            if (pipe.Length == 0)
            {
                TreeNode node = ea.GetData<TreeNode>("node_08921780-731c-4194-aeb6-2e458881b389");
                if (node != null)
                {
                    NodeScriptItem item = node.Tag as NodeScriptItem;
                    if (item != null)
                    {
                        BuildSubScript(new List<NodeScriptItem>() { item }, ref counter, ref header, ref pipe, false, ref acc);
                    }
                }
            }

            IList<IItem> properties = ea.GetData<IList<IItem>>("properties_e2026c5f-265d-4e7f-a102-7a765fa2bb21");
            if (properties != null && properties.Count > 0)
            {
                // Example: properties Name and Id give " Select-Object -Property 'Name','Id' |".
                string strProperties = string.Format(" Select-Object -Property '{0}' |", string.Join("','", MonadShell.GetPropertiesAsStringArray(properties)));
                pipe.Append(strProperties);
            }
            if (pipe.Length > 0)
            {
                // Every pipeline segment ends with " |"; removing the last character drops the
                // final pipe and leaves its leading space.
                pipe.Remove(pipe.Length - 1, 1);
            }
            return FormatScript(header, pipe);
        }

        /// <summary>
        /// Build Script from items
        /// </summary>
        /// <param name="items">list of NodeScriptItem</param>
        /// <param name="isAction"></param>
        /// <returns></returns>
        public static string BuildScript(IList<NodeScriptItem> items, bool isAction)
        {
            StringBuilder header = new StringBuilder();
            StringBuilder pipe = new StringBuilder();
            int counter = 0;
            // Same steps as the event overload but for a single list; the accumulator is local and
            // discarded.
            ScriptAccumulator acc = new ScriptAccumulator(0, 0);
            BuildSubScript(items, ref counter, ref header, ref pipe, isAction, ref acc);
            return FormatScript(header, pipe);
        }

        private static string FormatScript(StringBuilder header, StringBuilder pipe)
        {
            // Header first, then a newline, then the pipeline; an empty header still yields the
            // leading newline.
            return string.Format("{0}{1}{2}", header.ToString(), System.Environment.NewLine, pipe.ToString());
        }

        private static string QuoteSingle(string value)
        {
            // Doubles single quotes for use inside a single-quoted PowerShell string: it's becomes
            // it''s.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string QuoteDouble(string value)
        {
            // Escapes backtick, double quote and dollar with a backtick for a double-quoted
            // PowerShell string; backticks are doubled first so the escapes added afterwards are
            // not doubled again.
            return value == null ? null : value.Replace("`", "``").Replace("\"", "`\"").Replace("$", "`$");
        }

        /// <summary>
        /// Build script for list of NodeScriptItem
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="counter"></param>
        /// <param name="header"></param>
        /// <param name="pipe"></param>
        /// <param name="isAction"></param>
        /// <param name="acc"></param>
        public static void BuildSubScript<T>(IList<T> items, ref int counter, ref StringBuilder header, ref StringBuilder pipe, bool isAction, ref ScriptAccumulator acc) 
            where T : NodeScriptItem
        {
            if (items != null && items.Count > 0)
            {
                // When earlier lists already advanced counter and this is not the action, index 0
                // is skipped, so the first item of such a list adds nothing.
                for (int i = (counter > 0 && !isAction) ? 1 : 0; i < items.Count; i++)
                {
                    if (items[i].Value != null)
                    {
                        // A where filter is emitted only for items whose input is marked as
                        // selected objects, and it goes before the item's command in the pipeline.
                        if (items[i].Input != null && items[i].Input.Count > 0)
                        {
                            if (items[i].IsSelectedObjects)
                            {
                                // The property comes from the first input's first cached type and
                                // is used for every input; a null or empty result means each
                                // input's Name is compared against $_.Name.
                                string strProperty = TypePropertyResolver.GetPropertyName(items[i].Input[0].CachedObjectType[0]);
                                // With i = 1 and counter = 2 the variable is $input3; the action
                                // item always uses $actionInput.
                                string strInput = isAction ? "$actionInput" : "$input" + (i + counter);
                                if (items[i].Input.Count == 1)
                                {
                                    // A single input gives an equality test, for example " where {
                                    // $_.Name -eq 'x'} |".
                                    string strInputProperty = !string.IsNullOrEmpty(strProperty) ? items[i].Input[0].GetProperty<object>(strProperty).ToString() : items[i].Input[0].Name;
                                    if (string.IsNullOrEmpty(strProperty)) strProperty = "Name";
                                    pipe.Append(" where { $_." + strProperty + " -eq '" + QuoteSingle(strInputProperty) + "'} |");
                                }
                                else
                                {
                                    // Fewer than 8 inputs are listed inline; 8 or more go into an
                                    // array variable in the header.
                                    if (items[i].Input.Count < 8)
                                    {
                                        pipe.Append(" where { ");
                                        foreach (MonadObject input in items[i].Input)
                                        {
                                            string strItemProperty = !string.IsNullOrEmpty(strProperty) ? input.GetProperty<object>(strProperty).ToString() : input.Name;
                                            pipe.Append("'" + QuoteSingle(strItemProperty) + "', ");
                                        }
                                        if (string.IsNullOrEmpty(strProperty)) strProperty = "Name";
                                        // Removes the comma of the last "', " pair but keeps its
                                        // space: inputs a and b give " where { 'a', 'b' -contains
                                        // $_.Name} |".
                                        pipe.Remove(pipe.Length - 2, 1);
                                        pipe.Append("-contains $_." + strProperty + "} |");
                                    }
                                    else
                                    {
                                        StringBuilder sb = new StringBuilder(" = @(");
                                        foreach (MonadObject input in items[i].Input)
                                        {
                                            string strItemProperty = !string.IsNullOrEmpty(strProperty) ? input.GetProperty<object>(strProperty).ToString() : input.Name;
                                            sb.Append("\"" + QuoteDouble(strItemProperty) + "\",");
                                        }
                                        if (sb[sb.Length - 1] == ',')
                                        {
                                            sb.Remove(sb.Length - 1, 1);
                                            sb.Append(");" + System.Environment.NewLine + System.Environment.NewLine);
                                        }
                                        // Puts the type and variable in front, giving for example
                                        // [Collections.ArrayList]$input3 = @("a","b",...); then a
                                        // blank line in the header, which the where clause below
                                        // tests with .Contains.
                                        sb.Insert(0, "[Collections.ArrayList]" + strInput);
                                        header.Append(sb.ToString());
                                        if (string.IsNullOrEmpty(strProperty)) strProperty = "Name";
                                        pipe.Append(" where {" + strInput + ".Contains($_." + strProperty + ")} |");
                                    }
                                }
                            }
                        }
                        string strCommand = "";
                        // A command is emitted by its name; any other value is wrapped in a header
                        // function named action for the action item, or func_ plus the item name
                        // with spaces as underscores, so My Node becomes func_My_Node.
                        if (items[i].Value is MonadCommand)
                        {
                            strCommand = (items[i].Value as MonadCommand).Name;
                        }
                        else
                        {
                            strCommand = isAction ? "action" : "func_" + items[i].Name.Replace(" ", "_");
                            header.Append("function " + strCommand + "()" + System.Environment.NewLine + "{" + System.Environment.NewLine + items[i].Value.ToString() + System.Environment.NewLine + "}" + System.Environment.NewLine + System.Environment.NewLine);
                            // AddScript returns a new value, so it must be assigned back. From acc
                            // (0, 0), a block with LinesCount 5 gives (1, 9): the start is one
                            // line past the previous end, and the end is three more lines past the
                            // block.
                            acc = acc.AddScript(items[i].Value, 1, 3);
                        }
                        // ToHistory supplies the text after the command name; each segment ends
                        // with " |" so BuildScript can trim the last pipe.
                        pipe.Append(" " + strCommand + items[i].Value.ToHistory() + " |");
                        if (items[i].Filters != null && items[i].Filters.Count > 0)
                        {
                            MonadFilter filter = ScriptBuilder.BuildFilter(items[i].Filters);
                            if (!string.IsNullOrEmpty(filter.Script))
                            {
                                pipe.Append(" " + filter.Script + " |");
                            }
                        }
                        if (items[i].SortCommand != null)
                        {
                            pipe.Append(" " + items[i].SortCommand + " |");
                            // Cleared on the item itself, so a later build from the same item does
                            // not emit the sort again.
                            items[i].SortCommand = null;
                        }
                    }
                }
                // Adds the whole list length, including skipped items and items with a null Value,
                // so $input numbering in later lists continues past this list.
                counter += items.Count;
            }
        }
    }

    /// <summary>
    /// Struct to remember line's position
    /// </summary>
    public struct ScriptAccumulator
    {
        /// <summary>
        /// No member changes the fields after construction; a new span is obtained only through
        /// AddScript.
        /// </summary>
        public ScriptAccumulator(int startLine, int endLine)
        {
            _startLine = startLine;
            _endLine = endLine;
        }
        public int StartLine
        {
            get { return _startLine; }
        }
        public int EndLine
        {
            get { return _endLine; }
        }
        int _startLine;
        int _endLine;
        public ScriptAccumulator AddScript(MonadScriptBlock script, int preffixLines, int postffixLines)
        {
            return new ScriptAccumulator(EndLine + preffixLines, EndLine + preffixLines + postffixLines + script.LinesCount);
        }
        public override string ToString()
        {
            // Doubled braces are literal, so the span (1, 9) prints as "{ 1 } - { 9 }".
            return string.Format("{{ {0} }} - {{ {1} }}", StartLine, EndLine);
        }
    }
}
