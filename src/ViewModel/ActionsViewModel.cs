/*
 * Works out which actions from the stored action tree are shown for the current result type and
 * the current selection, and keeps that view in step with engine messages and result visualizer
 * changes. ProcessEngineMessage updates CurrentType, CurrentLink and the selection as runs start
 * and finish, then calls SelectCommands when the status table asks for it. ResultCollectionChanged
 * and ResultSelectionChanged feed in the type hierarchies of result objects. Three dictionaries
 * hold the state: actions that need a selection, actions for all result objects, and a combined
 * cache that is sent to the result part. Per-type settings (hidden actions, order, default action)
 * live in containers under the settings types part, matched by type name. Initialize has to run
 * before LoadActions or any method that reads Settings, Commands or Dispatcher.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Management.Automation.Runspaces;

using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Host;

#endregion

namespace Quest.PowerGUI.ViewModel
{

    /// <summary>
    /// Provides all the necessary logic to show visible actions that are suitable for different types
    /// and selections. It builds the actions tree and contains all actions available in the system.
    /// </summary>
    public class ActionsViewModel
    {
        #region Private Constants ///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Base types that GetTypeNames, in reduceToCommonBases mode, does not accept as a shared
        /// base. Two objects whose hierarchies share only these types stay as separate hierarchies
        /// instead of being cut down to a common ancestor.
        /// </summary>
        private static readonly string[] _serviceBaseClasses = new[]
        {
            "System.Management.Automation.PSObject",
            "System.Management.Automation.PSCustomObject",
            "System.Object",
            "System.MarshalByRefObject",
            "System.ComponentModel.Component",
            "System.Management.ManagementBaseObject"
        };
        #endregion Private Constants

        #region Data Structures /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Lookup tables for engine statuses, built once by the static constructor. Rows follow the
        /// order of Enum.GetValues, so a status's row is its position in _statuses.
        /// </summary>
        private static class EngineStatusHelper
        {
            /// <summary>
            /// Column 0 is used when refreshFlag is false and column 1 when it is true. For
            /// example, Processing gives false without refresh and true with it, while
            /// EndProcessing, Error and AbortedError give true in both columns.
            /// </summary>
            public static bool SelectionNeeded(EngineStatusEnum engineStatus, bool refreshFlag)
            {
                // A value that is not a defined enum member gives -1 here, and the array read that
                // follows throws IndexOutOfRangeException.
                int engineStatusIndex = Array.IndexOf(_statuses, engineStatus);
                int refreshFlagIndex = refreshFlag ? 1 : 0;
                return _selectionTable[engineStatusIndex, refreshFlagIndex];
            }
            /// <summary>
            /// Returns true for SessionReset, PartProcessing_NoOutput, EndWithoutMessages,
            /// EndProcessing, Complete, Error and AbortedError, and false for the other listed
            /// statuses.
            /// </summary>
            public static bool ShouldEnableActionExecution(EngineStatusEnum engineStatus)
            {
                int engineStatusIndex = Array.IndexOf(_statuses, engineStatus);
                return _enablingTable[engineStatusIndex];
            }
            #region Private Variables

            private static bool[,] _selectionTable;
            private static bool[] _enablingTable;
            private static EngineStatusEnum[] _statuses;
            #endregion Private Variables

            #region Private Methods

            /// <summary>
            /// Fills one flag per status. An enum member missing from this switch throws while the
            /// static constructor runs, so a new EngineStatusEnum value needs a case here before
            /// the helper can be used at all.
            /// </summary>
            private static void BuildEnablingTable()
            {
                for (int i = 0; i < _statuses.Length; i++)
                {
                    EngineStatusEnum status = _statuses[i];
                    switch (status)
                    {
                        case EngineStatusEnum.None:
                        case EngineStatusEnum.NodeActivated:
                        case EngineStatusEnum.BeforeCommandExecution:
                        case EngineStatusEnum.NewObject:
                        case EngineStatusEnum.Idle:
                            _enablingTable[i] = false;
                            break;
                        case EngineStatusEnum.StartProcessing:
                            _enablingTable[i] = false;
                            break;
                        case EngineStatusEnum.SessionReset:
                        case EngineStatusEnum.PartProcessing_NoOutput:
                            _enablingTable[i] = true;
                            break;
                        case EngineStatusEnum.EndWithoutMessages:
                            _enablingTable[i] = true;
                            break;
                        case EngineStatusEnum.EndProcessing:
                            _enablingTable[i] = true;
                            break;
                        case EngineStatusEnum.Processing:
                            _enablingTable[i] = false;
                            break;
                        case EngineStatusEnum.Progress:
                            _enablingTable[i] = false;
                            break;
                        case EngineStatusEnum.Complete:
                            _enablingTable[i] = true;
                            break;
                        case EngineStatusEnum.Error:
                        case EngineStatusEnum.AbortedError:
                            _enablingTable[i] = true;
                            break;
                        default:
                            throw new ApplicationException("Unknown type of EngineStatus: {0}. Please enlarge selection table!");
                    }
                }
            }

            /// <summary>
            /// Fills both columns for every status. Like the enabling table, any enum member
            /// without a case here makes the static constructor throw.
            /// </summary>
            private static void BuildSelectionTable()
            {
                for (int i = 0; i < _statuses.Length; i++)
                {
                    EngineStatusEnum status = _statuses[i];
                    switch (status)
                    {
                        case EngineStatusEnum.None:
                        case EngineStatusEnum.NodeActivated:
                        case EngineStatusEnum.BeforeCommandExecution:
                        case EngineStatusEnum.NewObject:
                        case EngineStatusEnum.Idle:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = false;
                            break;
                        case EngineStatusEnum.StartProcessing:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = false;
                            break;
                        case EngineStatusEnum.SessionReset:
                        case EngineStatusEnum.PartProcessing_NoOutput:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = true;
                            break;
                        case EngineStatusEnum.EndWithoutMessages:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = true;
                            break;
                        case EngineStatusEnum.EndProcessing:
                            _selectionTable[i, 0] = true;
                            _selectionTable[i, 1] = true;
                            break;
                        case EngineStatusEnum.Processing:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = true;
                            break;
                        case EngineStatusEnum.Progress:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = false;
                            break;
                        case EngineStatusEnum.Complete:
                            _selectionTable[i, 0] = false;
                            _selectionTable[i, 1] = true;
                            break;
                        case EngineStatusEnum.Error:
                        case EngineStatusEnum.AbortedError:
                            _selectionTable[i, 0] = true;
                            _selectionTable[i, 1] = true;
                            break;
                        default:
                            throw new ApplicationException("Unknown type of EngineStatus: {0}. Please enlarge selection table!");
                    }
                }
            }
            #endregion Private Methods

            #region Class Constructor

            /// <summary>
            /// _statuses and both arrays must exist before the two Build methods run, because both
            /// methods index into them by position.
            /// </summary>
            static EngineStatusHelper()
            {
                _statuses = (EngineStatusEnum[])
                    Enum.GetValues(typeof(EngineStatusEnum));

                // Two columns per status: index 0 for no refresh and index 1 for refresh or
                // total-object messages.
                _selectionTable = new bool[_statuses.Length, 2];
                _enablingTable = new bool[_statuses.Length];

                BuildSelectionTable();
                BuildEnablingTable();
            }
            #endregion Class Constructor
        }

        /// <summary>
        /// Class that wraps the default link and their container and provides the accessors of them.
        /// </summary>
        public struct DefaultLinkWrapper
        {
            /// <summary>Initializes a new instance of the <see cref="ActionsViewModel.DefaultLinkWrapper"/> struct.</summary>
            /// <param name="link">The link.</param>
            /// <param name="container">The container.</param>
            public DefaultLinkWrapper(IItem link, IContainer container)
            {
                // Pairs an action with the category that holds it, so the default action can be
                // un-marked later without searching for its container.
                _defaultLink = link;
                _defaultLinkContainer = container;
            }

            /// <summary>Gets the default link.</summary>
            /// <value>The default link.</value>
            public IItem DefaultLink
            {
                get { return _defaultLink; }
            }
            /// <summary>Gets the default link container.</summary>
            /// <value>The default link container.</value>
            public IContainer DefaultLinkContainer
            {
                get { return _defaultLinkContainer; }
            }

            /// <summary>
            /// Gets the empty DefaultLinkWrapper.
            /// </summary>
            /// <value>The empty.</value>
            public static DefaultLinkWrapper Empty
            {
                get { return _empty; }
            }
            #region Operators

            /// <summary>Implements the operator ==.</summary>
            /// <param name="dlw1">The DLW1.</param>
            /// <param name="dlw2">The DLW2.</param>
            /// <returns>The result of the operator.</returns>
            public static bool operator ==(DefaultLinkWrapper dlw1, DefaultLinkWrapper dlw2)
            {
                // On interface-typed fields, == compares references. Two wrappers are equal only
                // when they hold the same link object and the same container object, so a wrapper
                // equals Empty only when both fields are null.
                if (dlw1._defaultLink == dlw2._defaultLink &&
                    dlw1._defaultLinkContainer == dlw2._defaultLinkContainer)
                    return true;
                return false;
            }

            /// <summary>Implements the operator !=.</summary>
            /// <param name="dlw1">The DLW1.</param>
            /// <param name="dlw2">The DLW2.</param>
            /// <returns>The result of the operator.</returns>
            public static bool operator !=(DefaultLinkWrapper dlw1, DefaultLinkWrapper dlw2)
            {
                return !(dlw1 == dlw2);
            }
            #endregion Operators

            #region Private field members

            private IItem _defaultLink;
            private IContainer _defaultLinkContainer;
            /// <summary>
            /// Shared empty value. It is equal to a default-constructed struct because both fields
            /// are null.
            /// </summary>
            private static DefaultLinkWrapper _empty = new DefaultLinkWrapper(null, null);
            #endregion Private field members
        }

        /// <summary>
        /// The member names, through ToString(), serve as the Name of child entries inside
        /// type-specific category containers. The Type of such an entry holds an action ID string:
        /// atRemoved marks an action hidden for that type, and atOrderChanged gives one position in
        /// the custom order.
        /// </summary>
        private enum ItemInformation
        {
            atRemoved,
            atOrderChanged
        }
        #endregion Data Structures

        #region Delegates

        /// <summary>
        /// Enables/changes visible state of the whole visalizer.
        /// </summary>
        public delegate void VisualizerEnableComponentHandler(bool enabled);

        /// <summary>
        /// Applies the visible actions filters.
        /// </summary>
        public delegate void VisualizerApplyFiltersHandler();

        /// <summary>
        /// Cancels edit mode for renaming.
        /// </summary>
        public delegate void VisualizerCancelEditModeHandler();

        /// <summary>
        /// Sets the visibility for visualizer item.
        /// </summary>
        /// <param name="item">The item to change visibility.</param>
        /// <param name="level">The level with which item will be shown.</param>
        /// <param name="visible">if set to <c>true</c> item will be shown.</param>
        public delegate void VisualizerSetItemVisibilityHandler(IItem item, int level, bool visible);

        /// <summary>
        /// Gets the list of visible items in parent container.
        /// </summary>
        /// <param name="parentContainer">The parent container.</param>
        /// <param name="contLevel">The container level.</param>
        /// <returns></returns>
        public delegate IList<IItem> VisualizerGetVisibleItemsHandler(IContainer parentContainer, int contLevel);

        /// <summary>
        /// Gets the image for prompt.
        /// </summary>
        /// <param name="icon">The icon.</param>
        public delegate void ImageForPromptHandler(CustomIcon icon);

        /// <summary>Gets the images for prompt to default.</summary>
        /// <value>The images for prompt to default.</value>
        public delegate void ImageForPromptToDefaultHandler();
        #endregion Delegates

        #region Constants

        /// <summary>
        /// Constant for encoding visible bar.
        /// </summary>
        public const int BarLevel = 0;
        /// <summary>
        /// Constant for encoding visible categories.
        /// </summary>
        public const int CategoriesLevel = 1;
        /// <summary>
        /// Constant for encoding visible items
        /// </summary>
        public const int ItemsLevel = 2;
        #endregion Constants

        #region Events

        /// <summary>
        /// Occurs when [visualizer apply filters event].
        /// </summary>
        public event VisualizerApplyFiltersHandler VisualizerApplyFiltersEvent
            ;

        /// <summary>
        /// Occurs when [visualizer enable component event].
        /// </summary>
        public event VisualizerEnableComponentHandler VisualizerEnableComponentEvent
            ;

        /// <summary>
        /// Occurs when [visualizer cancel edit mode event].
        /// </summary>
        public event VisualizerCancelEditModeHandler VisualizerCancelEditModeEvent
            ;

        /// <summary>
        /// Occurs when [visualizer get visible items event].
        /// </summary>
        public event VisualizerGetVisibleItemsHandler VisualizerGetVisibleItemsEvent
            ;

        /// <summary>Occurs when [image for prompt to default event].</summary>
        public event ImageForPromptToDefaultHandler ImageForPromptToDefaultEvent
            ;

        /// <summary>
        /// Occurs when [image for prompt handler event].
        /// </summary>
        public event ImageForPromptHandler ImageForPromptHandlerEvent
            ;

        /// <summary>Occurs when [prompt event].</summary>
        public event PromptEventHandler PromptEvent
            ;
        #endregion Events

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsViewModel"/> class.
        /// </summary>
        /// <param name="supportedUiMask">The supported ui.</param>
        public ActionsViewModel(SupportedUI supportedUiMask)
        {
            // Starts with no default action, so the first SelectItemsByType can choose one from
            // the type-specific settings.
            DefaultLink = DefaultLinkWrapper.Empty;
            // Read by IsActionSupportedForUI to leave out actions not meant for this UI.
            _supportedUiMask = supportedUiMask;
        }

        /// <summary>Initializes the view model with its settings and dispatcher.</summary>
        /// <param name="settings">The Settings.</param>
        /// <param name="dispatcher">The dispatcher of the view model's messages.</param>
        public void Initialize(SettingsManager settings, IMessageDispatcher dispatcher)
        {
            // Both values must be set before LoadActions, SaveActions or any Send method runs,
            // since all of them read Settings or Dispatcher.
            Settings = settings;
            Dispatcher = dispatcher;
        }
        /// <summary>
        /// Loads the actions in the AMV.
        /// </summary>
        public void LoadActions()
        {
            // Reads the raw action part. If it is missing or has no item list, Commands keeps this
            // value, which may be null, and is not deserialized.
            Commands = (IContainer)Settings[SettingsManager.ID_ACTIONPART];

            if (Commands == null || Commands.Items == null) return;

            // Commands is replaced by the deserialized result. SaveActions later serializes
            // Commands and merges it back into the stored action part.
            Commands = Settings.Deserialize<NodeScriptItem>(Commands);
        }
        #endregion Initialization

        #region IMessageProcessor

        /// <summary>
        /// Processes engine's messages to AMV. This method reacts on all state-changing events that engine sends to AMV.
        /// </summary>
        /// <param name="ea">The <see cref="Quest.PowerGUI.Engine.Shell.EnginePartEventArgs"/> instance containing the event data.</param>
        public void ProcessEngineMessage(EnginePartEventArgs ea)
        {
            // A new run cancels any rename in progress in the visualizer before the action list
            // can change under it.
            if (ea.Status == EngineStatusEnum.StartProcessing && VisualizerCancelEditModeEvent != null)
            {
                VisualizerCancelEditModeEvent();
            }

            // Messages marked to be left as is skip the type and selection update, but they still
            // reach the enabling check below.
            if (Quest.PowerGUI.Engine.Shared.ActionHostPartEventArg.IsLeaveAsIs(ea) == false)
                DoProcessEngineMessage(ea);

            // Re-enables the visualizer once a status in the enabling table is true; ExecuteItem
            // disables it when it sends an action. Statuses whose entry is false leave it as it
            // is.
            if (EngineStatusHelper.ShouldEnableActionExecution(ea.Status) && VisualizerEnableComponentEvent != null)
            {
                VisualizerEnableComponentEvent(true);
            }
        }

        /// <summary>
        /// Tracks the result type and the link being run across the status sequence of one run,
        /// then decides from the selection table whether to rebuild the visible actions.
        /// </summary>
        private void DoProcessEngineMessage(EnginePartEventArgs ea)
        {
            IDictionary<string, object> dictionary = ea.Data;
            // ExecuteItem sets this flag for Grid and GridOrText actions. When it is true,
            // StartProcessing and Complete keep the current type and selection instead of
            // resetting them.
            bool refresh = ea.GetData<bool>("refresh_2629e009-b362-46ba-a6f8-d33c860edf7b");

            // EndProcessing drops the link recorded by ExecuteItem before anything else; the
            // Complete branch below may already have used it.
            if (ea.Status == EngineStatusEnum.EndProcessing)
                CurrentLink = null;

            // A fresh run forgets the previous type and selection, so actions are recomputed for
            // whatever the run returns.
            if (ea.Status == EngineStatusEnum.StartProcessing && refresh != true)
            {
                CurrentType = null;
                _selectedResultObjects = null;
            }
           

            //getting result type from complete event if there are some supported actions.
            //result type is also changed if link type was null.
            if (ea.Status == EngineStatusEnum.Complete && refresh != true)
            {
                // Complete without refresh resets the type again, then rebuilds it from the last
                // link in the message, if there is one.
                CurrentType = null;
                _selectedResultObjects = null;
                if (dictionary.ContainsKey("link_e0537d16-d120-40aa-874b-6c4b7d290315"))
                {
                    IList<NodeScriptItem> res = (IList<NodeScriptItem>)dictionary["link_e0537d16-d120-40aa-874b-6c4b7d290315"];
                    if (res != null && res.Count > 0)
                    {
                        NodeScriptItem link = res[res.Count - 1]; // #105114 - always use last link
                        // Only links that declare a return type are used. A link without one
                        // leaves CurrentType null, which later maps to the default type
                        // placeholder.
                        if (link != null && ItemReturnType.IsNullOrEmpty(link.ReturnType) == false)
                        {
                            // When the result has rows and columns, the real type of the objects
                            // is read from the first object through ResultCache. It replaces the
                            // link's declared type when they differ, unless the message has the
                            // doNotRefresh_Grid key.
                            if (ea.Result.Columns.Count > 0 && ea.Result.Rows.Count > 0)
                            {
                                IList<MonadObject> objs = ResultDataEntiesViewModel.GetMonadObjects(ea);
                                if (objs != null)
                                {
                                    ItemReturnType realType = new ItemReturnType(ResultCache.GetObjectTypes(objs, 0));
                                    if (ItemReturnType.Compare(link.ReturnType, realType) != 0 && dictionary.ContainsKey("doNotRefresh_Grid_4f1f39c9-433e-4E77-a1ed-3ca10847b069") == false) //if actual type doesn't match 
                                        link.ReturnType = realType; //then we update link type, not displayResults type
                                }
                            }

                            // Copies the resolved type into the stored action with the same ID, so
                            // the settings tree records the type this action really returns.
                            IContainer actions = (IContainer)Settings[ActionPartID];
                            IItem actionItem = SettingsManager.GetItem(link.ID, actions);
                            if (actionItem != null)
                                actionItem.ReturnType = link.ReturnType;

                            // Setting CurrentType can rebuild the no-selection actions through the
                            // property setter when the result collection is still empty.
                            CurrentType = link.ReturnType;
                            if (CurrentLink != null)
                            {
                                // The action that ExecuteItem recorded as CurrentLink takes the
                                // same type and is then released.
                                CurrentLink.ReturnType = CurrentType;
                                CurrentLink = null;
                            }
                        }
                    }
                }
            }
            else if (ea.Status == EngineStatusEnum.EndProcessing || ea.Status == EngineStatusEnum.EndWithoutMessages)
            {
                // A run that ends with zero total objects never gets a Complete with rows. The
                // link's declared ReturnType is therefore taken as the current type, so actions
                // still match that type.
                if (dictionary.ContainsKey("completed_TotalObjects") &&
                    (int)dictionary["completed_TotalObjects"] == 0 &&
                    dictionary.ContainsKey("link_e0537d16-d120-40aa-874b-6c4b7d290315"))
                {
                    IList<NodeScriptItem> res = (IList<NodeScriptItem>)dictionary["link_e0537d16-d120-40aa-874b-6c4b7d290315"];
                    if (res != null && res.Count > 0)
                    {
                        NodeScriptItem link = res[res.Count - 1];

                        //problem: result type is N/A, because ResultViewModel send only refresh commands for unsuccessfull link execution.
                        //but AMV should be notified.

                        //problem: no type is available, because there are no actions for optimization filters.
                        if (CurrentLink != null)
                            CurrentLink = null;
                        //NOTE: missing typenames & actionID in link parameter.
                        CurrentType = link.ReturnType;
                        // No objects came back, so no selection can remain from this run.
                        _selectedResultObjects = null;
                    }
                }
            }

            // When IsDataAlmostNull reports true, no reselection happens and the current action
            // list stays as it is.
            if (ea.IsDataAlmostNull()) return;
            // Picks the selection table column. It is true when the message is a refresh or
            // carries the node key, and false otherwise.
            bool hasTotalObjects = refresh ||
                dictionary.ContainsKey("node_08921780-731c-4194-aeb6-2e458881b389");
            // True only when the key is present and its value is true. ExecuteItem sets it for
            // Text display actions, so their runs never rebuild the action list.
            bool doNotRefreshGrid = dictionary.ContainsKey("doNotRefresh_Grid_4f1f39c9-433e-4E77-a1ed-3ca10847b069") && ea.GetData<bool>("doNotRefresh_Grid_4f1f39c9-433e-4E77-a1ed-3ca10847b069") == true;

            // Example: a Processing message with refresh true reads column 1, which is true, and
            // calls SelectCommands. The same message without refresh or the node key reads column
            // 0, which is false, and nothing changes.
            if(EngineStatusHelper.SelectionNeeded(ea.Status, hasTotalObjects) && doNotRefreshGrid == false)
                SelectCommands();
        }

        /// <summary>
        /// Passing true unsubscribes and false subscribes. The event is static, so a subscribed
        /// instance stays reachable until it unsubscribes, and subscribing twice makes the handler
        /// run twice.
        /// </summary>
        public void TurnItemPropertyChanged(bool bOff)
        {
            if (bOff)
            {
                ItemBase.ItemPropertyChanged -= new ItemBasePropertyChangedEventHandler(ItemBase_ItemPropertyChanged);
            }
            else
            {
                ItemBase.ItemPropertyChanged += new ItemBasePropertyChangedEventHandler(ItemBase_ItemPropertyChanged);
            }
        }

        /// <summary>
        /// Mirrors ResultView and ChartPresetID changes made on another item object with the same
        /// ID into the matching action in Commands, then saves. Other property names are ignored.
        /// </summary>
        private void ItemBase_ItemPropertyChanged(object sender, ItemBasePropertyChangedArgs e)
        {
            if (Commands == null) return;

            if (e.PropertyName != "ResultView" && e.PropertyName != "ChartPresetID") return;

            IItem item = SettingsManager.GetItem(e.Item.ID, Commands);
            if (item == null) return;

            // The changed object is the one in Commands, so it already holds the new value.
            // Nothing is copied and no save happens.
            if (ReferenceEquals(item, e.Item)) return;

            if (e.PropertyName == "ResultView")
            {
                item.ResultView = e.Item.ResultView;
                SaveActions();
                return;
            }

            if(e.PropertyName == "ChartPresetID")
            {
                item.ChartPresetID = e.Item.ChartPresetID;
                SaveActions();
            }

        }

        #endregion

        #region Interaction with forms and other components

        /// <summary>
        /// Gives the result part the combined visible set and the current link actions, so it can
        /// filter its own action display.
        /// </summary>
        private void SendFilterActions()
        {
            HostPartEventArgs ea = new HostPartEventArgs();
            ea.Target = SettingsManager.ID_RESULTPART;
            ea.Data.Add("filterActionsKey_CB06B2BA-4852-4068-AAF0-5A1310811D45", _actionsCombinedCache);
            ea.Data.Add("currentLinks_A7A8887D-402C-47e3-9FE8-9667B4BFF2ED", Links);
            Dispatcher.SendMessage(ea);
        }

        /// <summary>
        /// Sends the build actions.
        /// </summary>
        /// <param name="actions">The actions.</param>
        public void SendBuildActions(IContainer actions)
        {
            // Hands a whole action container to the result part under the build key.
            HostPartEventArgs ea = new HostPartEventArgs();
            ea.Target = SettingsManager.ID_RESULTPART;
            ea.Data.Add("buildActionsKey_e94f9481-8377-4213-8a91-d1080894c0b5", actions);
            Dispatcher.SendMessage(ea);
        }

        /// <summary>
        /// Sends the link update.
        /// </summary>
        /// <param name="up">The up.</param>
        public void SendLinkUpdate(UpdateLinkInfo up)
        {
            HostPartEventArgs ea = new HostPartEventArgs();
            ea.Target = SettingsManager.ID_RESULTPART;
            ea.Data.Add("UpdateLink_DE1A2533-F08A-4fef-8389-CDAF7410D7A8", up);
            Dispatcher.SendMessage(ea);
        }

        /// <summary>
        /// Sends the remove action.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SendRemoveAction(IItem item)
        {
            // Unlike the other Send methods, this message sets no Target and carries only the
            // removed item.
            HostPartEventArgs ea = new HostPartEventArgs();
            ea.Data.Add("RemovingObject_32E20DD9-F7B1-4239-A440-2B6D5CBF8591", item);
            Dispatcher.SendMessage(ea);
        }

        /// <summary>
        /// Determines whether the action is visible.
        /// </summary>
        /// <param name="actionID">The action ID.</param>
        public bool IsActionVisible(Guid actionID)
        {
            // Reads the combined cache filled by NotifyVisibleActionsChanged, which also holds the
            // Commands root and the visible categories. The answer can be stale until that method
            // runs again after a change.
            return _actionsCombinedCache.ContainsKey(actionID);
        }
        /// <summary>
        /// Checks the two source dictionaries, not the combined cache, so it works while
        /// NotifyVisibleActionsChanged is still rebuilding that cache. Categories are in the
        /// dictionaries as well as actions.
        /// </summary>
        private bool NeedShow(IItem action)
        {
            return
                this._actionsForSelectedObjects.ContainsKey(action.ID)
                || this._actionsForAllResultObjects.ContainsKey(action.ID)
                ;
        }

        /// <summary>
        /// Appends the type hierarchies of new result objects to _allResultObjectsTypes and builds
        /// no-selection actions for only the newly appended ones. Returns true when at least one
        /// new hierarchy appeared, which tells the caller to notify.
        /// </summary>
        private bool AddNoSelectionActions(IList<Quest.PowerGUI.Engine.Shell.MonadObject> addedObjects)
        {
            //is it the first call after Clear?
            if (_isResultCollectionEmpty == true && addedObjects != null && addedObjects.Count > 0) 
            {
                _isResultCollectionEmpty = false;
                _allResultObjectsTypes.Clear();
                _actionsForAllResultObjects.Clear();
                _actionsCombinedCache.Clear();
            }

            int previousTypeCount = _allResultObjectsTypes.Count;
            // With no objects and no known types, one hierarchy from CurrentType (or the default
            // type placeholder) stands in, and the collection is marked empty.
            if (addedObjects == null || addedObjects.Count == 0)
            {
                if (_allResultObjectsTypes.Count == 0)
                {
                    _isResultCollectionEmpty = true;
                    _allResultObjectsTypes.Add(GetTypeNamesFromCurrentType());                    
                }
            }
            else
            {
                // With reduceToCommonBases off, GetTypeNames appends a hierarchy only when no
                // existing one has the same most-derived type name, so repeated object types add
                // nothing.
                GetTypeNames(addedObjects, _allResultObjectsTypes);
            }
            
            // Takes only the entries appended in this call. For example, 2 hierarchies before and
            // 3 after gives GetRange(2, 1), which holds one new hierarchy.
            var addedTypeNames = _allResultObjectsTypes.GetRange(previousTypeCount, _allResultObjectsTypes.Count - previousTypeCount);

            bool result = addedTypeNames.Count > 0;
            if (result)
            {
                BuildNoSelectionVisibleActionsCollection(addedTypeNames);
            }
            return result;
        }
        /// <summary>
        /// Recomputes all no-selection actions from every known hierarchy. The combined cache is
        /// cleared too, because it is built from these dictionaries.
        /// </summary>
        private void RebuildNoSelectionVisibleActionsCollection()
        {
            _actionsForAllResultObjects.Clear();
            _actionsCombinedCache.Clear();
            BuildNoSelectionVisibleActionsCollection(_allResultObjectsTypes);
        }
        /// <summary>
        /// For each category, records the category ID with a null value, then adds each action that
        /// does not require selection, fits this UI and suits at least one of the given
        /// hierarchies. A category with no visible action, from this call or an earlier one, is
        /// removed again.
        /// </summary>
        private void BuildNoSelectionVisibleActionsCollection(List<IList<string>> typeNames)
        {
            if (typeNames.Count > 0)
            {
                foreach (IContainer category in Utils.EnsureGetSubItems<IContainer>(Commands))
                {
                    if (!_actionsForAllResultObjects.ContainsKey(category.ID))
                    {
                        _actionsForAllResultObjects.Add(category.ID, null);
                    }

                    Dictionary<string, List<string>> existActions = new Dictionary<string, List<string>>();
                    // parent containers with same ID is not unexpected thing - #99136
                    foreach(Quest.PowerGUI.Engine.Shell.NodeScriptItem item in category.Items)
                    {
                        List<string> actionTypes;

                        // This first pass collects the type names already claimed by visible
                        // actions of each name, from earlier calls. Same-named actions share one
                        // list, so IsActionMatchesType can hide a base-type duplicate once a more
                        // specific one has claimed a type.
                        if(_actionsForAllResultObjects.TryGetValue(item.ID, out actionTypes))
                        {
                            List<string> existingTypes; 

                            if(!existActions.TryGetValue(item.Name, out existingTypes))
                            {
                                existActions.Add(item.Name, actionTypes);
                            } 
                            else
                            {
                                //add distinct types
                                foreach(string typeName in actionTypes)
                                    if(!existingTypes.Contains(typeName))
                                        existingTypes.Add(typeName);
                            }
                        }
                    }

                    
                    foreach (NodeScriptItem action in category.Items)
                    {
                        List<string> matchedTypes;
                        if(!existActions.TryGetValue(action.Name, out matchedTypes))
                        {
                            matchedTypes = new List<string>();
                        }

                        // Any means an action is kept when it suits at least one result type.
                        // SelectItemsByType uses All, since a selected action must suit every
                        // selected object.
                        if (action.RequireSelection != RequireSelection.With && IsActionSupportedForUI(action) && typeNames.Any(typeHierarchy => IsActionSuitableForType(typeHierarchy, action, category, matchedTypes)))
                        {
                            // If the ID is already present from an earlier call, the first list
                            // stays and an error is logged. existActions is still updated below,
                            // so the category counts as visible.
                            AddActionNoDuplicate<List<string>>(_actionsForAllResultObjects, action.ID, matchedTypes);
                            existActions[action.Name] = matchedTypes;
                        }
                    }
                    // existActions collects every visible action of the category, earlier or new,
                    // so an empty dictionary means nothing in this category is shown.
                    if (existActions.Count == 0)
                        _actionsForAllResultObjects.Remove(category.ID);
                }
            }
        }

        /// <summary>
        /// Keeps the first value for an ID and logs any later attempt to add the same ID, instead
        /// of throwing as Dictionary.Add would.
        /// </summary>
        private void AddActionNoDuplicate<V>(Dictionary<Guid, V> visibleActions, Guid itemID, V value)
        {
            if (visibleActions.ContainsKey(itemID) == false)
                visibleActions.Add(itemID, value);
            else
            {
                string message = string.Format("Action: {0} has dublicate", itemID);

                Settings.Logger.Log(TraceEventType.Error, message);            
            }
        }
        /// <summary>
        /// Delegates to ActionItemHelper with the mask given to the constructor.
        /// </summary>
        private bool IsActionSupportedForUI(IActionItem action)
        {
            return ActionItemHelper.IsSupportedInUI(action, _supportedUiMask);
        }

        /// <summary>
        /// Rebuilds the actions that need a selection, but only when objects are selected;
        /// otherwise that dictionary stays empty. It then reorders the Commands categories using
        /// the current type's saved order, or the settings order when the type has none.
        /// </summary>
        private void FilterItemsByType()
        {
            _actionsForSelectedObjects.Clear();
            _actionsCombinedCache.Clear();
            if (_selectedResultObjects != null && _selectedResultObjects.Count > 0)
            {
                foreach (IContainer category in Utils.EnsureGetSubItems<IContainer>(Commands))
                {
                    // The category is then removed again by SelectItemsByType when none of its
                    // actions qualify.
                    _actionsForSelectedObjects.Add(category.ID, category); //category always should be added
                    SelectItemsByType(category);
                }
            }

            // Looked up by the first name of the current type hierarchy, or by the default type
            // placeholder when there is no CurrentType.
            IContainer actSpecific = GetTypeSpecific();

            if (actSpecific != null && actSpecific.Items.Count > 0)
            {
                SortCategories(actSpecific);
            }
            else
            {
                // Without a type-specific order, the categories follow their order in the stored
                // action part.
                SortCategories(GetDefaultCategoryOrder());
            }
        }

        /// <summary>
        /// Builds a container that lists the stored categories in settings order; each child has
        /// the category ID string as its Type. SortCategories reads that ID to place the category.
        /// The container is not attached to the settings tree.
        /// </summary>
        private IContainer GetDefaultCategoryOrder()
        {
            IContainer actions = (IContainer)Settings[SettingsManager.ID_ACTIONPART];
            IContainer res = new ContainerItem<string>();
            foreach (IContainer category in Utils.EnsureGetSubItems<IContainer>(actions))
                {
                 CreateSerializedContainer(
                     res,
                     Guid.NewGuid(),
                     category.Name,
                     category.ID.ToString());                
            }
            return res;
        }

        /// <summary>
        /// Selects the commands.
        /// </summary>
        public void SelectCommands(bool needRebuildNoSelectionActions = true)
        {
            // Any current default is toggled through ChangeActionIsDefault before filtering. When
            // it was marked default this un-marks it, so the new selection can get its own
            // default.
            if (DefaultLink.DefaultLink != null)
            {
                ChangeActionIsDefault();
            }
            // Must be Empty before FilterItemsByType, because SelectItemsByType only looks for a
            // type default when no default is set.
            DefaultLink = DefaultLinkWrapper.Empty;
            FilterItemsByType();
            if (needRebuildNoSelectionActions) RebuildNoSelectionVisibleActionsCollection(); //decidedly SHOULD NOT do this every time SelectCommands get called
            NotifyVisibleActionsChanged();
        }

        /// <summary>
        /// Rebuilds the combined cache from the Commands root, the categories NeedShow accepts and
        /// their visible actions. Visible actions are reordered by the saved order when there is
        /// exactly one type hierarchy, and link actions are gathered into Links. The result is then
        /// sent to the result part and the visualizer is told to apply its filters.
        /// </summary>
        private void NotifyVisibleActionsChanged()
        {
            var typeNames = GetTypeNamesOfSelectedObjects(false);
            // A saved per-type order applies only when all selected objects, or the current type,
            // reduce to a single hierarchy. Its most-derived name is the lookup key.
            IContainer typeSpecific = typeNames.Count == 1? GetTypeSpecific(typeNames[0][0]): null;
            _actionsCombinedCache.Clear();
            // The root container is always in the cache, so IsActionVisible is true for the
            // Commands ID itself.
            _actionsCombinedCache[Commands.ID] = Commands;
            
            // A new list each time, so any reference to the earlier Links list keeps its old
            // contents.
            Links = new  List<NodeScriptItem>();
            foreach (IContainer category in Utils.EnsureGetSubItems<IContainer>(Commands))
            {
                if (NeedShow(category) == true)
                {
                    _actionsCombinedCache[category.ID] = category;

                    List<Guid> orderedItems = null;
                    if (typeSpecific != null)
                    {
                        IContainer catSpecific = GetCategoryTypeSpecific(typeSpecific, category);
                        if (catSpecific != null)
                            orderedItems = ExtractSpecificInformation(
                                catSpecific,
                                ItemInformation.atOrderChanged
                            ); 
                    }
                    if (orderedItems == null) orderedItems = new List<Guid>();

                    List<int> visibleIndexes = new List<int>();
                    for (int i = 0; i < category.Items.Count; i++)
                    {
                        // Every item in a category is cast to NodeScriptItem; any other item type
                        // throws InvalidCastException here.
                        NodeScriptItem action = (NodeScriptItem)category.Items[i];
                        if (NeedShow(action) == true)
                        {
                            _actionsCombinedCache[action.ID] = action;
                            visibleIndexes.Add(i);
                        }
                    }

                    // SortItems swaps items only between visible positions, so visibleIndexes
                    // still marks exactly the visible actions when AddLinks reads it afterwards.
                    SortItems(category.Items, orderedItems, visibleIndexes);
                    AddLinks(category.Items, visibleIndexes);
                }
            }

            SendFilterActions();

            if (VisualizerApplyFiltersEvent != null)
            {
                VisualizerApplyFiltersEvent();
            }
        }

        /// <summary>
        /// Walks the hierarchy from the most derived type, comparing trimmed, lower-cased names.
        /// The first type found in the action's ListTypes is added to matchedTypes and gives true.
        /// If a type is already in matchedTypes before any match, a same-named action has claimed
        /// that more specific type. For example, hierarchy [Derived, Base], an action listing only
        /// Base, and matchedTypes holding "derived" returns false, which hides the base-level
        /// duplicate.
        /// </summary>
        private static bool IsActionMatchesType(IList<string> typeHierarchy, NodeScriptItem action, List<string> matchedTypes)
        {
            foreach(string typeName in typeHierarchy)
            {
                string curType = typeName.Trim().ToLower();
                Predicate<string> searchPredicate = (string listItem) => listItem.Trim().ToLower() == curType;
                if (action.ListTypes.Exists(searchPredicate))
                {
                    matchedTypes.Add(curType);
                    return true;
                }
                else if (matchedTypes.Contains(curType))
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for an atRemoved entry with this action's ID under the category's entry for the
        /// given type. When the type or the category has no specific settings, nothing counts as
        /// removed.
        /// </summary>
        private bool IsActionDeletedForType(string typeName, NodeScriptItem action, IContainer category)
        {
            IContainer catSpecifWithRemovedInfo = GetCategoryTypeSpecific(GetTypeSpecific(typeName), category);
            if (catSpecifWithRemovedInfo != null)
            {
                List<Guid> removedActionsGUIDList = ExtractSpecificInformation(catSpecifWithRemovedInfo, ItemInformation.atRemoved);
                return removedActionsGUIDList.Contains(action.ID);
            }
            return false;
        }

        /// <summary>
        /// Only the most-derived type of a hierarchy is checked for removal; a removal saved for a
        /// base type does not hide the action for derived objects.
        /// </summary>
        private bool IsActionSuitableForType(IList<string> typeHierarchy, NodeScriptItem action, IContainer category, List<string> matchedTypes)
        {
            if (IsActionDeletedForType(typeHierarchy[0], action, category)) return false;

            return IsActionForAllTypes(action) || IsActionMatchesType(typeHierarchy, action, matchedTypes);
        }

        /// <summary>
        /// An action with no listed types, or only null or empty names, is treated as fitting every
        /// type. An empty list gives true, and TrueForAll covers the other cases.
        /// </summary>
        private static bool IsActionForAllTypes(NodeScriptItem action)
        {
            if (action.ListTypes.Count == 0)
            {
                return true;
            }

            return action.ListTypes.TrueForAll((typeName) => string.IsNullOrEmpty(typeName) == true);
        }

        /// <summary>
        /// Gathers the IDs of child entries whose Name matches the requested tag, in child order.
        /// Each Type is parsed with new Guid, which throws FormatException when the text is not a
        /// GUID.
        /// </summary>
        private List<Guid> ExtractSpecificInformation(IContainer information, ItemInformation info)
        {
            List<Guid> result = new List<Guid>();
            foreach (IItem item in information.Items)
            {
                switch (info)
                {
                    case ItemInformation.atRemoved:
                        if (string.Equals(item.Name, ItemInformation.atRemoved.ToString()))
                            result.Add(new Guid(item.Type));
                        break;
                    case ItemInformation.atOrderChanged:
                        if (string.Equals(item.Name, ItemInformation.atOrderChanged.ToString()))
                            result.Add(new Guid(item.Type));
                        break;
                    default:
                        throw new ArgumentException();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds each action that requires a selection, fits this UI and suits every selected
        /// hierarchy. When no default is set and there is exactly one hierarchy, the first type in
        /// it (most derived first) that stores a DefaultActionID decides the default. That action
        /// becomes DefaultLink only if it is also visible.
        /// </summary>
        private void SelectItemsByType(IContainer category)
        {
            //if SELection, commands in actionlist can be changed
            List<IList<string>> typeNames = GetTypeNamesOfSelectedObjects(false);
            Guid targetDefaultActionID = Guid.Empty;
            if (DefaultLink == DefaultLinkWrapper.Empty && typeNames.Count == 1)
            {
                foreach (string type in typeNames[0])
                {
                    IContainer tSpecific = GetTypeSpecific(type);
                    if (tSpecific != null && tSpecific.DefaultActionID != Guid.Empty)
                    {
                        targetDefaultActionID = tSpecific.DefaultActionID;
                        break;
                    }
                }
            }

 
            Dictionary<string, List<string>> existActions = new Dictionary<string, List<string>>();

            foreach (NodeScriptItem action in category.Items)
            {
                List<string> matchedTypes;
                if (!existActions.TryGetValue(action.Name, out matchedTypes))
                {
                    matchedTypes = new List<string>();
                }
                
                if (action.RequireSelection == RequireSelection.With && IsActionSupportedForUI(action) && typeNames.All(typeHierarchy => IsActionSuitableForType(typeHierarchy, action, category, matchedTypes)))
                {
                    AddActionNoDuplicate<IItem>(_actionsForSelectedObjects, action.ID, action);
                    existActions[action.Name] = matchedTypes;
                    if (action.ID == targetDefaultActionID)
                    {
                        DefaultLink = new DefaultLinkWrapper(action, category);
                        action.IsDefault = true;
                    }
                }
            }
            // Drops the category that FilterItemsByType added when none of its actions qualified.
            if (existActions.Count == 0)
            {
                _actionsForSelectedObjects.Remove(category.ID);
            }
        }
        /// <summary>
        /// Returns one hierarchy: CurrentType's type names, or a single default type placeholder
        /// name when no type is known, so callers can always index [0].
        /// </summary>
        private string[] GetTypeNamesFromCurrentType()
        {
            if (CurrentType == null)
                return (new string[] { "DefaultType_3E91774F-4151-4e35-8966-00C114F75E78" });
            else
                return CurrentType.TypeNames.ToArray();
        }
        /// <summary>
        /// With nothing selected, this falls back to one hierarchy from CurrentType.
        /// </summary>
        public List<IList<string>> GetTypeNamesOfSelectedObjects(bool reduceToCommonBases)
        {
            return GetTypeNames(_selectedResultObjects, null, reduceToCommonBases);
        }

        /// <summary>
        /// Appends hierarchies to initialTypeNames when given (changing it in place), or to a new
        /// list. For empty objects, a CurrentType hierarchy is added only when no initial list was
        /// passed. Without reduction, an object is skipped when an existing hierarchy has the same
        /// first name. With reduction, hierarchies are compared from their base ends. Example: [D,
        /// B, System.Object] and an object [E, B, System.Object] share B, which is not a service
        /// class, so the existing entry becomes [B, System.Object] and the object is not added.
        /// </summary>
        public List<IList<string>> GetTypeNames(IList<MonadObject> objects, List<IList<string>> initialTypeNames = null, bool reduceToCommonBases = false)
        {
            var typeNames = initialTypeNames ?? new List<IList<string>>();
            if (objects == null || objects.Count == 0)
            {
                if (initialTypeNames == null)
                {
                    typeNames.Add(GetTypeNamesFromCurrentType());
                }
            }
            else
            {
                foreach (MonadObject resObject in objects)
                {
                    var typesOfCurrentObject = resObject.CachedObjectType;
                    bool isNecessaryToAddTypeNames = true;

                    foreach (List<string> typeHierarchy in typeNames)
                    {
                        // In reduce mode both indexes start at the base end; otherwise both start
                        // at index 0, so only the most-derived names are compared.
                        int hierarchyIndex = reduceToCommonBases?  typeHierarchy.Count - 1 : 0;
                        int objectTypeIndex = reduceToCommonBases? typesOfCurrentObject.Count - 1 : 0;
                        while (hierarchyIndex >= 0 && objectTypeIndex >= 0 && typeHierarchy[hierarchyIndex] == typesOfCurrentObject[objectTypeIndex])
                        {
                            hierarchyIndex--;
                            objectTypeIndex--;
                        }
                        // The whole existing hierarchy matched, so the object adds nothing new.
                        if (hierarchyIndex < 0)
                        {
                            isNecessaryToAddTypeNames = false;
                            break;
                        }

                        // Here hierarchyIndex + 1 is the deepest shared type. When some base is
                        // shared and that type is not a service class, the existing entry is cut
                        // to start at it and absorbs this object.
                        if (reduceToCommonBases && hierarchyIndex + 1 < typeHierarchy.Count && !_serviceBaseClasses.Contains(typeHierarchy[hierarchyIndex + 1]))
                        {
                            //reduce even shorter objects
                            typeHierarchy.RemoveRange(0, hierarchyIndex + 1);
                            isNecessaryToAddTypeNames = false;
                            break;
                        }
                    }
                    if (isNecessaryToAddTypeNames)
                    {
                        typeNames.Add(typesOfCurrentObject.Clone());			   
                    }
                }			
            }

            return typeNames;
        }

        /// <summary>
        /// Returns the most-derived name of each reduced hierarchy, as type suggestions for a new
        /// action. The list is empty when there is neither a current type nor a selection.
        /// </summary>
        public List<string> GetTypeNamesForNewAction()
        {
            var res = new List<string>();

            if (CurrentType != null || (_selectedResultObjects != null && _selectedResultObjects.Count > 0))
                foreach (var typeHierarchy in GetTypeNamesOfSelectedObjects(true))
                    res.Add(typeHierarchy[0]); //first-class items
            
            return res;
        }

        /// <summary>
        /// Collects visible actions whose DisplayResults is Link into Links.
        /// </summary>
        private void AddLinks(IList<IItem> items, IList<int> visibleIndexes)
        {
            for (int i = 0; i < visibleIndexes.Count; i++)
            {
                NodeScriptItem action = (NodeScriptItem)items[visibleIndexes[i]];
                if (action.DisplayResults == DisplayResults.Link) //easy way to get visible links and dont clear commands tree.
                {
                    Links.Add(action);
                }
            }
        }
        /// <summary>
        /// Reorders only the visible positions so that IDs in orderedItems come first, in that
        /// order, and the rest follow. Example: positions [0,2,3] hold A, B, C with order [C, A]. A
        /// moves to position 2, B then at 0 is unranked, and C moves to 0, giving C, A, B. A
        /// forward swap revisits the same position, because a new item now sits there.
        /// </summary>
        private void SortItems(IList<IItem> items, List<Guid> orderedItems, List<int> visibleIndexes)
        {
            int[] visibleIndices_sorted = visibleIndexes.ToArray();
            Array.Sort(visibleIndices_sorted);

            List<Guid> orderedItemsInVisibleIndexes = new List<Guid>();
            for (int i = 0; i < orderedItems.Count; i++)
            {
                Guid itGuid = orderedItems[i];
                // Order entries for actions that are not visible, and repeated IDs, are dropped,
                // so each rank maps to a real visible position.
                if (CheckVisibleItemsContainsOrderedID(items, visibleIndices_sorted, itGuid))
                {
                    if (!orderedItemsInVisibleIndexes.Contains(itGuid))
                        orderedItemsInVisibleIndexes.Add(itGuid);
                }
                else
                {
                    continue;
                }
            }

            for (int i = 0; i < visibleIndices_sorted.Length; i++)
            {
                int curIndex = visibleIndices_sorted[i];
                IItem curItem = items[curIndex];
                int posIndex = orderedItemsInVisibleIndexes.IndexOf(curItem.ID);
                if (posIndex != -1)
                {
                    int posActionIndex = visibleIndices_sorted[posIndex];
                    SwapItems(items, curIndex, posActionIndex);
                    if (posActionIndex > curIndex)
                        i--;
                }
            }
        }
        /// <summary>
        /// Linear scan over the visible positions only; hidden actions with the same ID do not
        /// count.
        /// </summary>
        private bool CheckVisibleItemsContainsOrderedID(IList<IItem> items, int[] visibleIndexes, Guid orderedID)
        {
            for (int i = 0; i < visibleIndexes.Length; i++)
            {
                int indexVisible = visibleIndexes[i];
                IItem itemVisible = items[indexVisible];

                if (itemVisible.ID == orderedID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the higher index first so the lower one stays valid, then inserts at the lower
        /// index first so the higher one is right again. Example: [a,b,c,d] with 1 and 3 becomes
        /// [a,c], then [a,d,c], then [a,d,c,b].
        /// </summary>
        private static void SwapItems(IList<IItem> items, int curIndex, int posIndex)
        {
            if (curIndex == posIndex)
                return;

            IItem curObj = items[curIndex];
            IItem posObj = items[posIndex];
            if (curIndex < posIndex)
            {
                items.RemoveAt(posIndex);
                items.RemoveAt(curIndex);
            }
            else
            {
                items.RemoveAt(curIndex);
                items.RemoveAt(posIndex);
            }

            if (curIndex < posIndex)
            {
                items.Insert(curIndex, posObj);
                items.Insert(posIndex, curObj);
            }
            else
            {
                items.Insert(posIndex, curObj);
                items.Insert(curIndex, posObj);
            }
        }

        /// <summary>
        /// Uses the same rank-and-swap method as SortItems, but the rank is used directly as an
        /// index into Commands.Items. Categories listed in the saved order therefore take positions
        /// 0, 1, … in that order, and unlisted categories follow.
        /// </summary>
        private void SortCategories(IContainer actSpecific)
        {
            var serializedItems = GetCategoriesOrder(actSpecific);

            for (int i = 0; i < Commands.Items.Count; i++)
            {
                IItem curItem = Commands.Items[i];
                int posIndex = serializedItems.IndexOf(curItem.ID);
                if (posIndex != -1)
                {
                    SwapItems(Commands.Items, i, posIndex);
                    if (posIndex > i) i--;
                }
            }
        }

        /// <summary>
        /// Each child's Type is parsed as a category ID; IDs no longer found in Commands are
        /// skipped so ranks match existing categories. A Type that is not a GUID makes new Guid
        /// throw.
        /// </summary>
        private List<Guid> GetCategoriesOrder(IContainer actSpecific)
        {
            List<Guid> serializedItems = new List<Guid>(actSpecific.Items.Count); //add avoidance of re-allocations
            for(int i = 0; i < actSpecific.Items.Count; i++)
            {
                IItem serializedItem = actSpecific.Items[i];
                Guid serializedID = new Guid(serializedItem.Type);
                IItem category = SettingsManager.GetItem(serializedID, Commands);
                if(category != null)
                {
                    serializedItems.Add(serializedID);
                }
            }
            return serializedItems;
        }
        /// <summary>
        /// Creates and saves the types part the first time it is missing, so the lookups below
        /// always get a container.
        /// </summary>
        private IContainer GetTypesPart()
        {
            IContainer types = (IContainer)Settings[SettingsManager.ID_TYPESPART];
            if (types == null)
            {
                types = Settings.GetTypesContainer();
                Settings.Save();
            }
            return types;
        }
        private IContainer GetOrCreateTypeSpecific()
        {
            return GetOrCreateTypeSpecific(GetTypeNamesFromCurrentType()[0]);
        }
        /// <summary>
        /// Finds the type's settings container, or creates and saves one, so callers can store
        /// defaults or order for it.
        /// </summary>
        private IContainer GetOrCreateTypeSpecific(string typeName)
        {
            IContainer actSpecific = GetTypeSpecific(typeName);
            if (actSpecific == null)
                actSpecific = CreateTypeSpecific(GetTypesPart(), typeName);
            return actSpecific;

        }

        private IContainer GetTypeSpecific()
        {
            string typeName = GetTypeNamesFromCurrentType()[0];
            return GetTypeSpecific(typeName);
        }

        /// <summary>
        /// Matches names trimmed and without regard to case; the first match wins and null means
        /// the type has no specific settings. Each call goes through GetTypesPart, which may create
        /// and save the part.
        /// </summary>
        private IContainer GetTypeSpecific(string typeName)
        {
            IContainer types = GetTypesPart();

            IContainer actSpecific = null;
            foreach (IItem actSpec in types.Items)
            {
                if (string.Compare(actSpec.Name.Trim().ToLower(), typeName.Trim().ToLower(), true) == 0)
                {
                    actSpecific = (IContainer)actSpec;
                    break;
                }
            }
            return actSpecific;

        }

        /// <summary>
        /// Guid.Empty makes CreateSerializedContainer assign a new ID. The Type is left null
        /// because the type is matched by Name.
        /// </summary>
        private IContainer CreateTypeSpecific(IContainer typesPart, string typeName)
        {
            IContainer actSpecific = CreateSerializedContainer(
                typesPart,
                Guid.Empty,
                typeName,
                null);

            Settings.Save();
            return actSpecific;
        }

        /// <summary>
        /// Adds an entry for one category under a type container, keyed by the category ID string
        /// in Type, and saves at once.
        /// </summary>
        private IContainer CreateCategoryTypeSpecific(IContainer typeSpecific, IItem category)
        {
            IContainer catSpecifc = CreateSerializedContainer(
                typeSpecific,
                Guid.Empty,
                category.Name,
                category.ID.ToString());
            Settings.Save();
            return catSpecifc;
        }

        /// <summary>
        /// Matches the category ID string, lower-cased, against each child's trimmed, lower-cased
        /// Type. Returns null when the type container is null or no child matches.
        /// </summary>
        private IContainer GetCategoryTypeSpecific(IContainer typeSpecific, IItem category)
        {
            IContainer cont = null;
            if (typeSpecific == null) 
                return cont;
            foreach(IContainer c in Utils.EnsureGetSubItems<IContainer>(typeSpecific))
            {
                if (category.ID.ToString().ToLower() == c.Type.Trim().ToLower())
                {
                    cont = c;
                    break;
                }
            }
            return cont;

        }

        #region Actions execution

        /// <summary>Executes the item.</summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">The <see cref="ItemArgs"/> instance containing the event data.</param>
        public void ExecuteItem(object sender, ItemArgs e)
        {
            // Two nested log scopes wrap the whole execution.
            using (Settings.Logger.LogScope())
            {
                using (Settings.Logger.LogScope())
                {
                    //post the advanced icon on start (so the advanced setting can change the icon back)
                    if (ImageForPromptToDefaultEvent != null)
                        ImageForPromptToDefaultEvent();

                    // ExecutedItem must be a NodeScriptItem; a null item returns before any
                    // message is sent.
                    NodeScriptItem action = (NodeScriptItem)e.ExecutedItem;
                    if (action == null)
                        return;
                    if (action.Icon != null)
                    {
                        if (ImageForPromptHandlerEvent != null)
                            ImageForPromptHandlerEvent(action.Icon);
                    }
                    // The action's Value is cast to MonadScriptBlock, so any other value type
                    // throws here.
                    MonadScriptBlock script = (MonadScriptBlock)action.Value;

                    // Two clones of the stored script: scriptParam receives the parameters to
                    // prompt for, and scriptWork is the script that will run.
                    // CheckExtractAndSetParameters fills them and may replace scriptWork, so the
                    // stored action's script itself is not passed on to run.
                    MonadScriptBlock scriptParam = (MonadScriptBlock)script.Clone();

                    MonadScriptBlock scriptWork = (MonadScriptBlock)script.Clone();
                    NodeScriptItem.CheckExtractAndSetParameters(script, scriptParam, ref scriptWork);

                    // Prompting happens only when parameters were extracted and a PromptEvent
                    // handler exists. Without a handler, scriptWork runs as prepared.
                    if (scriptParam.Parameters.Count > 0)
                    {
                        if (PromptEvent != null)
                        {
                            MonadScriptBlock returnScript = null;
                            if (PromptEvent(this, action, scriptParam, out returnScript))
                                scriptWork = returnScript;
                            else
                            {
                                // A cancelled prompt sends nothing to the result part and posts a
                                // SessionReset status instead.
                                scriptWork = null;

                                EnginePartEventArgs canceleventArgs = new EnginePartEventArgs(EngineStatusEnum.SessionReset, null);
                                Dispatcher.SendMessage(canceleventArgs);
                            }
                        }

                    }
                    // scriptWork is null here only after a cancelled prompt.
                    if (scriptWork != null)
                    {
                        // Recorded so that the Complete message of this run can store the resolved
                        // type back into the action.
                        if (action.DisplayResults == DisplayResults.Link)
                            CurrentLink = action;

                        HostPartEventArgs ea = new HostPartEventArgs();
                        ea.Target = SettingsManager.ID_RESULTPART;
                        ea.Data["action_442204e4-86b3-4caf-ab70-337829788360"] = scriptWork;
                        ea.Data["actionPowerPacksKey_747AC444-4A9C-48d2-94E3-26CD136C1038"] = action.PowerPackIDs;

                        // Grid and GridOrText runs set refresh, which keeps the current type and
                        // selection through StartProcessing and Complete and selects column 1 of
                        // the selection table. Text runs set doNotRefresh_Grid, which stops
                        // SelectCommands for their messages.
                        bool refreshNeeded = (action.DisplayResults == DisplayResults.Grid || action.DisplayResults == DisplayResults.GridOrText);
                        ea.Data["doNotRefresh_Grid_4f1f39c9-433e-4E77-a1ed-3ca10847b069"] = action.DisplayResults == DisplayResults.Text;
                        ea.Data["refresh_2629e009-b362-46ba-a6f8-d33c860edf7b"] = refreshNeeded;
                        ea.Data["ActionDisplay_93934408-F39F-4789-9C8D-82DACDCD3943"] = new ActionHostPartEventArg(action);
                        ea.Data["properties_e2026c5f-265d-4e7f-a102-7a765fa2bb21"] = action.Properties; //need to supply properties for reexecution
                        if (action.DisplayResults == DisplayResults.Link)
                        {
                            // Link actions carry a copy of the action holding the prompted script
                            // under the link key; other actions are tagged as actions instead.
                            NodeScriptItem res = new NodeScriptItem(action);
                            res.Value = scriptWork;
                            ea.Data["link_e0537d16-d120-40aa-874b-6c4b7d290315"] = res;
                        }
                        else
                        {
                            ea.Data["isAction_0AE86296-0F05-42b2-BD88-6CECBCDE82CB"] = true;
                            //This data is always from Actions, not widgets, therefore good to surely bypass DataViewModels and Views
                        }
                        ea.Data["itemDisplayResult_47DB508A-C0E0-4db1-9283-7E2108078A23"] = action.DisplayResults;

                        Dispatcher.SendMessage(ea);

                        // The visualizer stays disabled until ProcessEngineMessage sees a status
                        // whose enabling flag is true.
                        if (VisualizerEnableComponentEvent != null)
                        {
                            VisualizerEnableComponentEvent(false);
                        }
                    }
                }
            }
        }
        #endregion
        #region Methods associated with Visualizer

        /// <summary>
        /// Handles selection changes in the result visualizer.
        /// </summary>
        /// <param name="resultObjects">Collection of selected objects.</param>
        public void ResultSelectionChanged(IList<MonadObject> resultObjects)
        {
            // Only the selection changed, so the no-selection actions are kept and just the
            // selection-based set and the combined cache are rebuilt.
            _selectedResultObjects = resultObjects;
            SelectCommands(false);
        }

        /// <summary>
        /// Handles the changes of the visualizer result collection.
        /// </summary>
        /// <param name="addedObjects">Objects to add.</param>
        /// <param name="collectionReset">Indicates resetting of the result collection.</param>
        public void ResultCollectionChanged(IList<MonadObject> addedObjects, bool collectionReset)
        {
            // A reset drops every known type and no-selection action; AddNoSelectionActions then
            // starts again from the added objects, or from the CurrentType placeholder when none
            // are added.
            if (collectionReset)
            {
                _actionsForAllResultObjects.Clear();
                _actionsCombinedCache.Clear();
                _allResultObjectsTypes.Clear();
            }

            // Listeners are notified only when a new type hierarchy appeared, so repeated objects
            // of known types cause no refresh.
            if (AddNoSelectionActions(addedObjects))
                NotifyVisibleActionsChanged();
        }
        #endregion Methods associated with visualization

        #region Drag'n'Drop methods

        
        /// <summary>
        /// Builds a container, stores its serialized form in parent, and returns the entry found in
        /// parent by ID rather than the local object. Later edits therefore reach the stored tree.
        /// Guid.Empty means a new ID.
        /// </summary>
        private IContainer CreateSerializedContainer(IContainer parent, Guid id, string name, string type)
        {

            IContainer cont = new ContainerItem<string>();
            cont.ID = id == Guid.Empty ? Guid.NewGuid() : id;
            cont.Name = name;
            cont.Type = type;
            ((IContainsParentID)cont).ParentID = parent.ID.ToString();
            parent.Items.Add(Settings.Serialize<IContainer>(cont));
            return (IContainer)SettingsManager.GetItem(cont.ID, parent);
        }

        #endregion Drag'n'Drop methods

        #region Saving

        /// <summary>
        /// Determines whether the item is the default one.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool IsItemDefault(IItem item)
        {
            return item.IsDefault;
        }

        /// <summary>
        /// Saves the actions into the settings.
        /// </summary>
        public void SaveActions()
        {
            // Merges Commands into the stored action part: stored items missing from the
            // serialized copy are removed, the others are replaced by their serialized versions in
            // their stored positions, and new items are appended at the end. Then everything is
            // saved.
            using (IDisposable scope = Settings.Logger.LogScope())
            {
                IContainer serialized = Settings.Serialize<IContainer>(Commands);
                IContainer stored = (IContainer)Settings[ActionPartID];
                for (int i = 0, count = stored.Items.Count; i < count; i++)
                {
                    IItem storedItem = stored.Items[i];
                    IItem updatedItem = SettingsManager.GetItem(storedItem.ID, serialized);
                    if (updatedItem == null)
                    {
                        // The index and the cached count step back together, so the next item,
                        // shifted into this slot, is still visited.
                        stored.Items.RemoveAt(i);
                        i--;
                        count--;
                    }
                    else
                    {
                        stored.Items[i] = updatedItem;
                    }
                }
                for (int i = 0; i < serialized.Items.Count; i++)
                {
                    IItem newItem = serialized.Items[i];
                    if (SettingsManager.GetItem(newItem.ID, stored) == null)
                        stored.Items.Add(newItem);
                }
                Settings.Save();
            }
        }

        #endregion Saving

        #region Properties

        /// <summary>
        /// Gets or sets the ID of the ResultsPart.
        /// </summary>
        /// <value>The actions part ID.</value>
        public Guid ActionPartID
        {
            get { return SettingsManager.ID_ACTIONPART; }
        }

        /// <summary>
        /// Gets the settings manager.
        /// </summary>
        /// <value>The settings.</value>
        public SettingsManager Settings
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the commands.
        /// </summary>
        /// <value>The commands.</value>
        public IContainer Commands
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the CurrentLink.
        /// </summary>
        /// <value>The link.</value>
        public IItem CurrentLink
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the current type.
        /// </summary>
        /// <value>The type of the current.</value>
        public ItemReturnType CurrentType
        {
            get { return _currentType; }
            // The value is always stored. Only a non-null type whose ReturnString differs from the
            // old one, while the result collection is still empty, replaces the placeholder
            // hierarchy and builds no-selection actions for the new type. No notification is sent
            // here.
            set 
            {
                var oldType =_currentType;
                _currentType = value;
                if (value != null)
                {
                    if (oldType == null || oldType.ReturnString != value.ReturnString)
                    {
                        if (_isResultCollectionEmpty)
                        {
                            _allResultObjectsTypes.Clear();
                            AddNoSelectionActions(null);                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the default link + its container.
        /// </summary>
        /// <value>The default link.</value>
        public DefaultLinkWrapper DefaultLink
        {
            get;
            private set;
        }

        /// <summary>Gets the dispatcher.</summary>
        /// <value>The dispatcher.</value>
        public IMessageDispatcher Dispatcher
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the current links.
        /// </summary>
        /// <value>The current links.</value>
        public IList<NodeScriptItem> Links;
#endregion Properties

        #region Private Variables
        /// <summary>
        /// IDs of categories and of actions that require a selection and suit every selected
        /// object; filled by FilterItemsByType and SelectItemsByType.
        /// </summary>
        private Dictionary<Guid, IItem> _actionsForSelectedObjects = new Dictionary<Guid, IItem>();	   
        /// <summary>
        /// IDs of actions that need no selection, mapped to the lower-cased type names they
        /// matched; categories are stored with a null value.
        /// </summary>
        private Dictionary<Guid, List<string>> _actionsForAllResultObjects = new Dictionary<Guid, List<string>>();
        /// <summary>
        /// Everything currently shown, rebuilt by NotifyVisibleActionsChanged and sent to the
        /// result part.
        /// </summary>
        private Dictionary<Guid, IItem> _actionsCombinedCache = new Dictionary<Guid, IItem>();

        /// <summary>
        /// Type hierarchies of all result objects, or one placeholder hierarchy taken from
        /// CurrentType while there are no objects.
        /// </summary>
        private List<IList<string>> _allResultObjectsTypes = new List<IList<string>>();

        /// <summary>
        /// True while _allResultObjectsTypes holds only the CurrentType placeholder; it lets the
        /// CurrentType setter swap that placeholder.
        /// </summary>
        private bool _isResultCollectionEmpty = true;
        #endregion Private Variables

        #region varables used to cache options promt values
        /// <summary>
        /// Set by ResultSelectionChanged and cleared whenever a non-refresh run starts or
        /// completes.
        /// </summary>
        private IList<MonadObject> _selectedResultObjects;

        private SupportedUI _supportedUiMask;
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the runspace of the shell part, or null when no shell part with that ID exists
        /// or it is not an IShellPart.
        /// </summary>
        public static Runspace GetRunspace()
        {
            IShellPart shellPart = HostFactory.GetPartByID(SettingsManager.ID_SHELLPART) as IShellPart;
            if (shellPart != null)
            {
                return ((IMonadHostRunspace)shellPart).Runspace;
            }
            return null;
        }
        /// <summary>
        /// Returns the first child whose Type matches after trimming and lower-casing, or null.
        /// </summary>
        private IItem GetItemByType(IContainer cont, string type)
        {
            foreach (IItem c in cont.Items)
            {
                if (c.Type.Trim().ToLower() == type.Trim().ToLower())
                {
                    return c;
                }
            }
            return null;
        }
        #endregion
        #region Actions Properties/Features infrastructure

        private ItemReturnType _currentType;

        #endregion

        #region Default Action

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <param name="e">The <see cref="ItemArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public IContainer GetParent(ItemArgs e)
        {
            IContainer parent = null;

            // Only resolved parents are handled; an unresolved one throws NotImplementedException.
            if (e.ParentResolved == true)
                parent = e.ParentContainer;
            else 
                throw new NotImplementedException("Unresolved parent containers are unsupported now.");

            return parent;
        }

        /// <summary>
        /// Makes the action default.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">The <see cref="ItemArgs"/> instance containing the event data.</param>
        public void MakeActionDefault(object sender, ItemArgs e)
        {
            // Clicking an action that is not the default makes it the default. Clicking the
            // current default toggles it off and leaves no default. The resulting ID, or
            // Guid.Empty, is stored on the current type's settings container, which is created if
            // needed, and everything is saved.
            using (Settings.Logger.LogScope())
            {
                IContainer category = GetParent(e);
                IItem act = e.ExecutedItem;
                if (DefaultLink.DefaultLink != act)
                {
                    ChangeDefaultAction(act, category);
                }
                else
                {
                    ChangeActionIsDefault();
                }
                IContainer typeSpecific = GetOrCreateTypeSpecific();
                Guid defaultActionID = Guid.Empty;
                // After un-marking, DefaultLink is Empty and Guid.Empty is stored, so
                // SelectItemsByType later finds no default for this type.
                if (DefaultLink != DefaultLinkWrapper.Empty)
                    defaultActionID = DefaultLink.DefaultLink.ID;
                typeSpecific.DefaultActionID = defaultActionID;
                SaveActions();
            }
        }

        /// <summary>
        /// Changes the action is default.
        /// </summary>
        private void ChangeActionIsDefault()
        {
            // Requires DefaultLink.DefaultLink to be set. It flips IsDefault and clears the
            // wrapper only when the flag ends up false.
            bool isDefault = DefaultLink.DefaultLink.IsDefault;
            DefaultLink.DefaultLink.IsDefault = !isDefault;
            if (DefaultLink.DefaultLink.IsDefault == false)
                DefaultLink = DefaultLinkWrapper.Empty;            
        }
        /// <summary>
        /// Changes the default action.
        /// </summary>
        /// <param name="act">The act.</param>
        /// <param name="category">The category.</param>
        private void ChangeDefaultAction(IItem act, IContainer category)
        {
            // Un-marks the previous default first, so at most the new action keeps IsDefault from
            // this call.
            if (DefaultLink.DefaultLink != null)
                DefaultLink.DefaultLink.IsDefault = false;
            act.IsDefault = true;
            DefaultLink = new DefaultLinkWrapper(act, category);
        }
        #endregion Default Action
        #region Moving Items

        /// <summary>
        /// Moves the category.
        /// </summary>
        /// <param name="e">The <see cref="ItemMovedArgs"/> instance containing the event data.</param>
        public void MoveCategory(ItemMovedArgs e)
        {
            // The argument is not read; the category order saved for the current type is rebuilt
            // from the present order of Commands.
            MergeCategoriesSpecific();
        }

        /// <summary>
        /// Rebuilds the current type's category entries in Commands order. Each category gets a
        /// fresh entry, but an existing entry with the same category ID replaces it, which keeps
        /// its removed and order data. The merged list then replaces the old children, so entries
        /// that match no current category are dropped.
        /// </summary>
        private void MergeCategoriesSpecific()
        {
            IContainer tSpecific = GetOrCreateTypeSpecific();

            IContainer secondSpecificCategories = new ContainerItem<string>();
            secondSpecificCategories.ID = tSpecific.ID;
            secondSpecificCategories.Name = tSpecific.Name;
            AddCategoriesSpecificTo(secondSpecificCategories);


            for (int i = 0; i < secondSpecificCategories.Items.Count; i++)
            {
                IItem item = secondSpecificCategories.Items[i];
                IItem it = GetItemByType(tSpecific, item.Type);
                if (it != null)
                    secondSpecificCategories.Items[i] = it;
            }
            secondSpecificCategories = Settings.Serialize<IContainer>(secondSpecificCategories);
            tSpecific.Items.Clear();
            for (int i = 0; i < secondSpecificCategories.Items.Count; i++)
            {
                tSpecific.Items.Add(secondSpecificCategories.Items[i]);
            }
        }

        /// <summary>
        /// Moves the item.
        /// </summary>
        /// <param name="e">The <see cref="ItemMovedArgs"/> instance containing the event data.</param>
        public void MoveItem(ItemMovedArgs e)
        {

            // Merging first makes sure the source and target categories have entries under the
            // current type, so both lookups can find them.
            MergeCategoriesSpecific();
            IContainer categorySource = GetCategoryTypeSpecific(GetTypeSpecific(), e.SourceContainer);
            IContainer categoryTarget = GetCategoryTypeSpecific(GetTypeSpecific(), e.TargetContainer);
            // Removes every entry that refers to the moved action from the source category,
            // whatever its tag.
            DeleteItemsByCriteria(categorySource, (IItem i) => { return i.Type.Trim().ToLower() == e.SourceItem.ID.ToString().ToLower(); });
            // In the target, all old order entries are cleared together with the moved action's
            // entries, so the visible order can be written again from scratch.
            DeleteItemsByCriteria(categoryTarget, (IItem i) => { return i.Type.Trim().ToLower() == e.SourceItem.ID.ToString().ToLower() ||
                              i.Name == ItemInformation.atOrderChanged.ToString(); });
                              

            // Without a visualizer handler, the move stops after the deletions and no order is
            // written or reselection made.
            if (VisualizerGetVisibleItemsEvent == null) 
                return;
            // Asks the visualizer for the target category's visible items in their new displayed
            // order.
            IList<IItem> visibleInTarget = VisualizerGetVisibleItemsEvent(e.TargetContainer, CategoriesLevel);
            AddOrderedItems(categoryTarget, visibleInTarget);
            SelectCommands(); //this part could be optimized by using only target containter
        }

        /// <summary>
        /// Adds one category entry per Commands category to the holder, each saved as it is
        /// created.
        /// </summary>
        private void AddCategoriesSpecificTo(IContainer holder)
        {
            foreach (IContainer category in Utils.EnsureGetSubItems<IContainer>(Commands))
            {
                CreateCategoryTypeSpecific(holder, category);
            }
        }

        /// <summary>
        /// Writes one atOrderChanged entry per visible item, in list order; SortItems later uses
        /// that order for this type.
        /// </summary>
        private void AddOrderedItems(IContainer cont, IList<IItem> visibleItems)
        {
            foreach (IItem item in visibleItems)
            {
                CreateSerializedContainer(
               cont,
               Guid.NewGuid(),
               ItemInformation.atOrderChanged.ToString(),
               item.ID.ToString());
            }
        }

        /// <summary>
        /// Removes matching children in place. The index and cached count step back after each
        /// removal so the shifted next item is still tested.
        /// </summary>
        private void DeleteItemsByCriteria(IContainer cont, Predicate<IItem> criteria)
        {
            for (int i = 0, count = cont.Items.Count; i < count; i++)
            {
                IItem item = cont.Items[i];
                if (criteria(item))
                {
                    cont.Items.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }
        #endregion
    }

    #endregion
}
