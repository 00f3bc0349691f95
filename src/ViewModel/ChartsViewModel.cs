/*
 * Keeps an Infragistics chart in step with a binding list of PowerShell objects and remembers the
 * preset chosen for each navigation node. Initialize must run first: it creates the list and
 * subscribes to its changes, and ProcessMessage does nothing until Settings is set. Engine
 * messages select presets and append objects to the list. Each list change becomes a preset
 * operation on the chart's DataTable and is followed by ChartChangedEvent. Default presets are
 * stored on static nodes directly and, for dynamic nodes, in settings containers keyed by type
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Management.Automation;
using Infragistics.Win.UltraWinChart;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.ViewModel.Charts;

#pragma warning disable 67

namespace Quest.PowerGUI.ViewModel
{
    public class ChartsViewModel
    {
        #region Delegates
        public delegate void LoadPresetsHandler(IEnumerable<ChartPreset> loadedPresets);

        /// <summary>
        /// This class ignores the handler's return value.
        /// </summary>
        public delegate bool TrySelectPresetByIDHandler(Guid id);
        #endregion

        #region Events
        public event LoadPresetsHandler LoadPresetsEvent;

        public event TrySelectPresetByIDHandler TrySelectPresetByIDEvent;

        /// <summary>
        /// Raised after each handled list change, with a ChartComponent wrapping UltraChart and the
        /// original list-change arguments.
        /// </summary>
        public event ChartChangedHandler ChartChangedEvent;
        #endregion

        #region Public methods
        public void Initialize(SettingsManager settings, UltraChart ultraChart)
        {
            SilentlyChangePreset = false; //otherwise some default values will be saved on node chage

            Settings = settings;
            UltraChart = ultraChart;
            Initialize();
        }

        public void Initialize(SettingsManager settings)
        {
            Initialize(settings, ChartCreator.Create());
        }
        #endregion

        /// <summary>
        /// Each call replaces ChartDataSource with a new empty list, subscribes to it and clears
        /// the chart.
        /// </summary>
        void Initialize()
        {
            ChartDataSource = new BindingList<PSObject>();
            SubscribeDataSource();
            ChartMapper.ResetChart(UltraChart);
        }

        #region Handlers
        /// <summary>
        /// List changes while no preset is current are ignored and raise no ChartChangedEvent.
        /// Change types outside the five handled ones, such as property-descriptor changes, throw
        /// NotImplementedException.
        /// </summary>
        void iblProvider_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (CurrentPreset == null)
                return;

            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded: ProcessItemAdded(e.NewIndex); break;
                case ListChangedType.ItemDeleted: ProcessItemDeleted(e.NewIndex); break;
                case ListChangedType.ItemChanged: ProcessItemChanged(e.NewIndex); break;
                case ListChangedType.ItemMoved: ProcessItemMoved(e.OldIndex, e.NewIndex); break;
                case ListChangedType.Reset: ProcessChartDataSourceReseted(); break;

                default: throw new NotImplementedException(string.Format("Currently not implemented! ({0})", e.ListChangedType));
            }
            if (ChartChangedEvent != null)
                ChartChangedEvent(new ChartComponent(UltraChart), e);
        }
        #endregion

        #region Processing list of chart objects
        void ProcessItemAdded(int index)
        {
            // The first object builds the whole chart through ApplyPreset. Later objects are added
            // as single rows at the same index in the bound DataTable.
            if (ChartDataSource.Count == 1)
            {
                ApplyPreset(CurrentPreset);
                return;
            }

            //ultraChart datasource isn't equal to generalDataTable (because of generalDataTable creation in another thread)
            //time moment suitable for creation new Chart hasn't come yet
            //this if removes NullReferenceException
            if (UltraChart.DataSource == null)
                return;

            CurrentPreset.AddPSObject(ChartDataSource[index], (DataTable)UltraChart.DataSource, index);
        }

        void ProcessItemDeleted(int index)
        {
            // Removes the row at the deleted index so the table stays aligned with ChartDataSource
            // positions.
            CurrentPreset.RemovePSObject((DataTable)UltraChart.DataSource, index);
        }

        void ProcessItemChanged(int index)
        {
            CurrentPreset.ChangePSObject(ChartDataSource[index], (DataTable)UltraChart.DataSource, index);
        }

        void ProcessItemMoved(int oldIndex, int newIndex)
        {
            // A move rebuilds the whole chart from the list instead of reordering rows. Unlike
            // ApplyPreset, this skips ResetChart and ignores SilentlyChangePreset.
            CreateChart(CurrentPreset);
        }

        void ProcessChartDataSourceReseted()
        {
            // Clear on a BindingList raises Reset, so clearing the list empties the chart, while a
            // non-empty reset rebuilds it.
            if (ChartDataSource.Count == 0)
                ChartMapper.ResetChart(UltraChart);
            else
                ApplyPreset(CurrentPreset);
        }

        bool CreateChart(ChartPreset preset)
        {
            DataTable tbl;
            // The preset builds a fresh DataTable from the whole list. The table is bound only on
            // success, so on failure the chart keeps its previous data.
            bool result = preset.CreateChart(ChartDataSource, UltraChart, out tbl);
            if (result)
            {
                UltraChart.DataSource = tbl;
                UltraChart.DataBind();
            }
            return result;
        }

        #endregion

        #region Private properties
        SettingsManager Settings { get; set; }
        #endregion

        #region Public properties
        public ChartPreset CurrentPreset { get; set; }

        public NodeScriptItem CurrentNode { get; private set; }

        public IEnumerable<ChartPreset> LoadedPresets { get; private set; }

        /// <summary>
        /// When true, ApplyPreset leaves the chart alone and reports success.
        /// </summary>
        public bool SilentlyChangePreset { get; set; }
        
        [System.ComponentModel.Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<PSObject> ChartDataSource { get; private set; }

        internal UltraChart UltraChart { get; set; }

        #endregion  

        #region Public methods
        /// <summary>
        /// Replaces LoadedPresets with the presets for the given type names and passes them to
        /// LoadPresetsEvent subscribers.
        /// </summary>
        public void LoadPresets(ICollection<string> typeNames)
        {
            LoadedPresets = ChartPreset.LoadPresets(typeNames);

            if (LoadPresetsEvent != null)
                LoadPresetsEvent(LoadedPresets);
        }

        public void ProcessMessage(IHostPart sender, HostPartEventArgs e)
        {
            // Messages that arrive before Initialize are dropped, since Settings is still null.
            if (Settings == null)
                return;

            if (e.IsDataAlmostNull())
                return;

            using (Settings.Logger.LogScope())
            {
                EnginePartEventArgs engineArgs;

                engineArgs = (e as EnginePartEventArgs);
                if (engineArgs != null)
                    ProcessEngineMessage(engineArgs);

                // A navigation message carrying the fixed current-node key clears the list, which
                // resets the chart.
                if (sender.ID == SettingsManager.ID_NAVIGATIONPART)
                {
                    if ((e.Data.ContainsKey("CurrentNodeId_219811F9-60DC-4160-80B3-E4BBF54640FF")))
                    {
                        ChartDataSource.Clear();
                    }
                }
            }
        }

        void ProcessEngineMessage(EnginePartEventArgs engineArgs)
        {
            // Messages that ActionHostPartEventArg.IsLeaveAsIs accepts are skipped.
            if (ActionHostPartEventArg.IsLeaveAsIs(engineArgs))
                return;

            switch (engineArgs.Status)
            {
                case EngineStatusEnum.NodeActivated:
                    {
                        List<NodeScriptItem> nodes = (List<NodeScriptItem>)engineArgs.Data["link_e0537d16-d120-40aa-874b-6c4b7d290315"];
                        // The last node in the list becomes CurrentNode, and an empty list leaves
                        // no current node.
                        CurrentNode = nodes.Count == 0 ? null : nodes[nodes.Count - 1];
                        ChartDataSource.Clear();
                        break;
                    }
                case EngineStatusEnum.BeforeCommandExecution:
                    {
                        IList<MonadObject> initMonadObjects = (IList<MonadObject>)engineArgs.Result.Columns[0].ExtendedProperties[MonadShell.MonadObjectsKey];
                        // Type names come from the first object only. With no objects, an empty
                        // collection is passed to LoadPresets.
                        ICollection<string> typeNames = initMonadObjects == null || initMonadObjects.Count == 0 ?
                            new System.Collections.ObjectModel.Collection<string>() :
                            initMonadObjects[0].InternalObject.TypeNames;

                        // Presets are loaded before the default is selected, and both happen
                        // before the first object is added. Adding the first object triggers
                        // ApplyPreset with CurrentPreset.
                        LoadPresets(typeNames);
                        SelectDefaultPreset();

                        ProcessNewObject(initMonadObjects);
                    }
                    break;
                case EngineStatusEnum.NewObject:
                    //New MonadObject(s) are available
                    ProcessNewObject((IList<MonadObject>)engineArgs.Result.Columns[0].ExtendedProperties[MonadShell.MonadObjectsKey]);
                    break;
                // None is treated as an error; any other unlisted status is ignored.
                case EngineStatusEnum.None:
                    throw new ApplicationException("Unknown engine status: " + engineArgs.Status);
                default:
                    break;
            }
        }

        void ProcessNewObject(IList<Quest.PowerGUI.Engine.Shell.MonadObject> newObjects)
        {
            // Only the last object of a batch is appended: of three new objects, only the third
            // reaches the chart.
            if (newObjects == null)
                return;

            if (newObjects.Count == 0)
                return;
            ChartDataSource.Add(newObjects[newObjects.Count - 1].InternalObject);
        }

        void SubscribeDataSource()
        {
            // The BindingList created in Initialize implements IBindingList, so this check passes
            // and the handler is attached.
            IBindingList iblProvider = ChartDataSource as IBindingList;
            if (iblProvider == null)
                return;
            iblProvider.ListChanged += new ListChangedEventHandler(iblProvider_ListChanged);
        }

        public bool ApplyPreset(ChartPreset preset)
        {
            if (SilentlyChangePreset)
                return true;

            // A null preset clears the chart and still counts as success.
            if (preset == null)
            {
                ChartMapper.ResetChart(UltraChart);
                return true;
            }

            // The preset resets the chart before the table is rebuilt.
            preset.ResetChart(UltraChart);
            return CreateChart(preset);
        }
        #endregion

        #region Save/load last used preset
        public void SaveDefaultPreset(ChartPreset preset)
        {
            // With no current node there is nothing to store against. A static node keeps the ID
            // on itself and is not saved here. A dynamic node stores it in a settings container
            // matched by the first type name of its return type; the container is created when
            // missing and the settings are saved.
            if (CurrentNode == null)
                return;
            if (!CurrentNode.IsDynamic)
            {
                CurrentNode.ChartPresetID = preset.ID;
            }
            else
            {
                IContainer parentContainer = GetOrCreateChartSettingsContainer(); //will be saved in next statement
                IContainer dynamicNodeContainer = null;
                foreach (IContainer container in parentContainer.EnsureGetSubItems<IContainer>())
                {
                    if (container.Type == CurrentNode.ReturnType.TypeNames[0])
                    {
                        dynamicNodeContainer = container;
                        break;
                    }
                }
                if (dynamicNodeContainer == null)
                    dynamicNodeContainer = CreateSerializedContainer(parentContainer, Guid.Empty, "", CurrentNode.ReturnType.TypeNames[0]);
                dynamicNodeContainer.ChartPresetID = preset.ID;
                Settings.Save();
            }
        }

        /// <summary>
        /// Static nodes set CurrentPreset directly and then notify listeners. Dynamic nodes only
        /// notify, using the preset ID from the first return-type name that has a container, and
        /// CurrentPreset is not set here. Nothing is raised when no container matches.
        /// </summary>
        void SelectDefaultPreset()
        {
            if (CurrentNode == null)
                return;
            if (!CurrentNode.IsDynamic)
            {
                TrySelectPresetByID(CurrentNode.ChartPresetID);
                if (TrySelectPresetByIDEvent != null)
                    TrySelectPresetByIDEvent(CurrentNode.ChartPresetID);
            }
            else
            {
                IContainer parentContainer = GetOrCreateChartSettingsContainer();
                IContainer dynamicNodeContainer = null;
                foreach (string typeName in CurrentNode.ReturnType.TypeNames)
                {
                    foreach (IContainer container in parentContainer.EnsureGetSubItems<IContainer>())
                        if (container.Type == typeName)
                        {
                            dynamicNodeContainer = container;
                            break;
                        }
                    if (dynamicNodeContainer != null)
                        break;
                }
                if (dynamicNodeContainer == null)
                    return;

                if (TrySelectPresetByIDEvent != null)
                    TrySelectPresetByIDEvent(dynamicNodeContainer.ChartPresetID);
            }
        }

        /// <summary>
        /// Searches LoadedPresets in order, and the first preset with a matching ID becomes
        /// current. An unknown ID leaves CurrentPreset as it was.
        /// </summary>
        bool TrySelectPresetByID(Guid id)
        {
            foreach (ChartPreset preset in LoadedPresets)
            {
                if (preset.ID == id)
                {
                    CurrentPreset = preset;
                    return true;
                }
            }
            return false;
        }

        IContainer GetOrCreateChartSettingsContainer()
        {
            // The chart settings container sits under the result part's settings. It is found by a
            // fixed name and created on first use.
            IContainer charSettingsContainer = null;
            IContainer resultContainer = (IContainer)Settings[SettingsManager.ID_RESULTPART];
            foreach (IContainer container in resultContainer.EnsureGetSubItems<IContainer>())
            {
                if (container.Name == "chart_6525C074-0A18-4f93-B137-9E46959FF0C9")
                {
                    charSettingsContainer = container;
                    break;
                }
            }
            if (charSettingsContainer == null)
                charSettingsContainer = CreateSerializedContainer(resultContainer, Guid.Empty, "chart_6525C074-0A18-4f93-B137-9E46959FF0C9", "");
            return charSettingsContainer;
        }

        IContainer CreateSerializedContainer(IContainer parent, Guid id, string name, string type)
        {
            IContainer container = new ContainerItem<string>();
            // An empty ID is replaced by a new GUID so each created container gets its own ID.
            container.ID = id == Guid.Empty ? Guid.NewGuid() : id;
            container.Name = name;
            container.Type = type;
            ((IContainsParentID)container).ParentID = ((IIDItem)parent).ID.ToString();
            parent.Items.Add(Settings.Serialize<IContainer>(container));
            // Returns what SettingsManager.GetItem finds under the parent for the new ID, not the
            // local object that was serialized.
            return (IContainer)SettingsManager.GetItem(container.ID, parent);
        }
        #endregion
    }
}
