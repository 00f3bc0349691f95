/*
 * Sets up an actions view model over a temporary copy of the settings, feeds it two result objects
 * and then a one-object selection, and prints the visible actions after each step. It then makes
 * the second action of the first category the default and runs that category's first action. The
 * nested dispatcher receives the view model's messages and prints the ones aimed at the results
 * part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ViewModel;

namespace Example
{
    /// <summary>
    /// Loads the actions of a settings file, shows which of them fit the result objects and
    /// the selection, makes one the default action and executes one.
    /// </summary>
    internal class Program
    {
        private const string ActionKey = "action_442204e4-86b3-4caf-ab70-337829788360";
        private const string DisplayKey = "itemDisplayResult_47DB508A-C0E0-4db1-9283-7E2108078A23";

        /// <summary>
        /// Ignores every message except one for the results part whose data carry the action key;
        /// the display key is then read without a check.
        /// </summary>
        private class Dispatcher : IMessageDispatcher
        {
            public void SendMessage(HostPartEventArgs e)
            {
                if (e.Target == SettingsManager.ID_RESULTPART && e.Data.ContainsKey(ActionKey))
                    Console.WriteLine("Sent to the results part: {0} (shown as {1})", e.Data[ActionKey], e.Data[DisplayKey]);
            }
        }

        private static void Main()
        {
            string settingsFile = Path.Combine(Path.GetTempPath(), "PowerGUI.Example.Settings.xml");
            // The Settings.xml next to the program is copied over any earlier copy, and the view
            // model is given the copy rather than the original.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml"), settingsFile, true);

            ActionsViewModel actions = new ActionsViewModel(SupportedUI.AdminConsole);
            actions.Initialize(new SettingsManager(settingsFile), new Dispatcher());
            actions.LoadActions();

            MonadObject text = new MonadObject(new PSObject("PowerGUI"));
            MonadObject number = new MonadObject(new PSObject(42));
            actions.ResultCollectionChanged(new List<MonadObject> { text, number }, true);
            PrintVisibleActions("Results: a string and a number", actions);

            actions.CurrentType = new ItemReturnType(text.CachedObjectType);
            actions.ResultSelectionChanged(new List<MonadObject> { text });
            PrintVisibleActions("Selection: the string", actions);

            // Assumes the first top-level item is a category holding at least two actions;
            // otherwise the cast or the index throws.
            IContainer category = (IContainer)actions.Commands.Items[0];
            IItem measure = category.Items[1];
            actions.MakeActionDefault(actions, new ItemArgs(category, measure, EventArgs.Empty, ActionsViewModel.ItemsLevel, true));
            Console.WriteLine("Default action for System.String: {0}", measure.IsDefault ? measure.Name : "none");

            // Runs the first action of the same category; anything it sends to the results part
            // with the action key is printed by the dispatcher.
            actions.ExecuteItem(actions, new ItemArgs(category, category.Items[0], EventArgs.Empty, ActionsViewModel.ItemsLevel, true));
        }

        private static void PrintVisibleActions(string title, ActionsViewModel actions)
        {
            Console.WriteLine(title);
            // The loop variable's declared type casts each top-level item to IContainer, so an
            // item that is not a container throws InvalidCastException.
            foreach (IContainer category in actions.Commands.Items)
            {
                foreach (IItem action in category.Items)
                {
                    if (actions.IsActionVisible(action.ID))
                        Console.WriteLine("  {0} / {1}", category.Name, action.Name);
                }
            }
        }
    }
}
