/*
 * Represents a chart preset stored as an XML file named by the preset's ID, holding its name,
 * chart mapper type, applicable object types, power-pack IDs, chart definitions with their custom
 * properties, and a block of captured UltraChart settings. Load parses the root element first, so
 * ChartType exists before the definitions are assigned; Save rebuilds the whole file from the
 * current state plus a live chart. All instances share two static registries, an identity map
 * keyed by ID and a uniqueness manager, which are filled by the directory scan, by Save and by the
 * import handler. CreateChart builds a chart through the mapper and then replays the cached
 * settings text and each definition's custom properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Infragistics.UltraChart.Shared.Styles;
using System.Management.Automation;
using System.Data;
using System.Xml.XPath;
using Infragistics.Win.UltraWinChart;
using System.Xml.Serialization;
using Quest.PowerGUI.Engine.Shared;
using System.ComponentModel;
using Quest.PowerGUI.Engine;
using Infragistics.UltraChart.Core.Primitives;

namespace Quest.PowerGUI.ViewModel.Charts
{
    [CLSCompliant(false)]
    public class ChartPreset
    {
        #region CONST

        #region Default Preset
        /// <summary>
        /// Text placed between the XML declaration and the chart settings in the cached string
        /// built by GetCachedPresetString; it is an XML comment, so it adds no node.
        /// </summary>
        private const string XML_UltraChartPresetDefinition = "<!--<PresetInfo PresetName=\"AdminConsole\" PresetDescription=\"Special AdminConsole Preset\" PresetType=\"All\" />-->";
        #endregion

        #region Root XML Element consts
        private const string XML_RootElement = "Preset";
        #endregion

        #region RootElement Attribute consts
        private const string XML_IDAttribute = "ID";
        private const string XML_NameAttribute = "Name";
        private const string XML_VersionAttribute = "Version";
        private const string XML_ChartTypeAttribute = "ChartType";
        #endregion

        #region ApplicableToTypes XML Element consts
        private const string XML_ApplicableToTypesElement = "ApplicableToTypes";
        #endregion

        #region PowerPackIDs XML Element consts
        private const string XML_PowerPackIdsElement = "PowerPackIDs";
        #endregion

        #region ID XML Element consts
        private const string XML_IDElement = "Guid";
        #endregion

        #region ID XML Element Attribute consts
        private const string XML_IDElementAttribute = "ID";
        #endregion

        #region Type XML Element consts
        private const string XML_TypeElement = "Type";
        #endregion

        #region Type XML Element Attribute consts
        private const string XML_TypeNameAttribute = XML_NameAttribute;
        #endregion

        #region ChartDefinition XML Element consts
        private const string XML_ChartDefinitionElement = "ChartDefinition";
        #endregion

        #region ChartDefinition XML Element Attribute consts
        /// <summary>
        /// The attribute name differs from the constant's name; it stores
        /// ChartDefinitions.CanUseAnyProperty.
        /// </summary>
        private const string XML_NotCheckPropertyTypeCompabilityAttribute = "UseAnyProperty";
        private const string XML_NotShowInnerDefinitionsAttribute = "NotShowInnerDefinitions";
        #endregion

        #region ChartDefinition - IndependentVariable XML Element consts
        private const string XML_IndependentVariableElement = "IndependentVariable";
        #endregion

        #region ChartDefinition - IndependentVariable  XML Element Attribute consts
        private const string XML_VariableNameAttribute = XML_NameAttribute;
        #endregion

        #region ChartDefinition - DependentVariable consts
        private const string XML_DependentVariableElement = "DependentVariable";
        #endregion

        #region UltraChart Settings XMLPrefix
        /// <summary>
        /// These prefixes are bound to the two namespace URIs below while the chart's preset output
        /// is parsed, and their xmlns declarations are stripped again when the cache string is
        /// built.
        /// </summary>
        private const string XML_UltraChartSettingsPrefix = "igchart";
        private const string XML_DummyNameSettingsNameSpace = @"http://tempuri.org/";
        private const string XML_UltraChartPropertyPrefix = "igchartprop";
        private const string XML_DummyNamePropertyNameSpace = @"http://tempuri.org/1/";
        #endregion

        #region Chart Settings XML Element consts
        private const string XML_ChartSettingsElement = "ChartSettings";
        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every preset; it is told about additions, removals and saves so it can track
        /// presets across the whole set.
        /// </summary>
        private static PresetUniquenessManager _uniquenessManager;
        /// <summary>
        /// Static registry of loaded presets keyed by ID; its indexer returns null for an unknown
        /// ID, which the import handler relies on.
        /// </summary>
        private static PresetIndentityMap _indentityMap;

        List<string> _applicableToTypes;
        BindingList<Guid> _powerPackIDs;

        ChartMapper _chartType;
        /// <summary>
        /// Cached UltraChart preset text, wrapped by GetCachedPresetString; an empty value makes
        /// CreateChart skip loading chart settings.
        /// </summary>
        string _ultraChartPesetXml;

        #endregion

        #region Events
        /// <summary>
        /// Both static events are raised with a null sender because no instance is the source; the
        /// preset travels in PresetArgs.
        /// </summary>
        public static event EventHandler<PresetArgs> PresetRemovedFromStorage;
        private static void OnPresetRemovedFromStorage(PresetArgs args)
        {
            if (PresetRemovedFromStorage != null)
            {
                PresetRemovedFromStorage(null, args);
            }
        }

        public static event EventHandler<PresetArgs> PresetImported;
        private static void OnPresetImported(PresetArgs args)
        {
            if (PresetImported != null)
            {
                PresetImported(null, args);
            }
        }
        #endregion

        #region Wrapper for ChartPresetUtils

        /// <summary>
        /// Binds engine event with class event
        /// </summary>
        static ChartPreset()
        {
            _uniquenessManager = new PresetUniquenessManager();
            _indentityMap = new PresetIndentityMap();
            
            ChartPresetUtils.PresetImported+=new EventHandler<PresetImportedArgs>(
                delegate(object s, PresetImportedArgs e)
                    {
                        ChartPreset preset = _indentityMap[e.PresetID];
                        if ( preset == null)
                        {
                            preset = new ChartPreset();
                            preset.ID = e.PresetID;
                            preset.Load();
                    
                            _indentityMap.AddPreset(preset);
                            _uniquenessManager.AddPreset(preset); 
                        }
                        else
                        {
                            preset.Load(); 
                        }
                        OnPresetImported(new PresetArgs(preset));
                    });
            
        }
        #endregion

        #region Constructors
        private ChartPreset()
        {
            _applicableToTypes = new List<string>();
            _powerPackIDs=new BindingList<Guid>();

            // Subscribes each instance to the static ChartSettings event; the static event keeps a
            // reference to the instance until Delete unsubscribes it.
            ChartSettings.SettingChanged += new EventHandler<SettingChangedArgs>(ChartSettings_SettingChanged);
        }

        /// <summary>
        /// Reacts only to the swap-rows-and-columns setting, and only for settings owned by this
        /// preset's definitions. When the new value equals the mapper's default, the default color
        /// model is used and inner definitions are hidden when the default definitions are not
        /// relevant; otherwise the swap model and the inverse flag are used. For example, with
        /// SwapRowsAndColumnsDefault false, setting swap to true picks SwapColorModel and sets
        /// NotShowInnerDefinitions to ByDefaultDefinitionsIsRelevant.
        /// </summary>
        private void ChartSettings_SettingChanged(object sender, SettingChangedArgs e)
        {
            if (e.PropertyName != ChartSwapRowsAndColumnsSettings.SwapPropertyName)
                return;
            if (ChartDefinitions.ContainsSettings((ChartSettings)sender))
            {
                bool swapValue = (bool)e.PropertyValue;

                bool isDefaultSwap = swapValue == _chartType.SwapRowsAndColumnsDefault;
                var model = isDefaultSwap ? _chartType.DefaultColorModel : _chartType.SwapColorModel;
                ChartDefinitions.NotShowInnerDefinitions = isDefaultSwap ? !_chartType.ByDefaultDefinitionsIsRelevant : _chartType.ByDefaultDefinitionsIsRelevant;
                ChartDefinitions.ForceDefinitions();
                // The color model is not set here; it is handed back through e.Response so the
                // caller applies it to the chart it is updating.
                e.Response = delegate(Infragistics.Win.UltraWinChart.UltraChart chart) { chart.ColorModel.ModelStyle = model; };
            }
        }
        #endregion

        #region Public Methods
        #region Static      
        /// <summary>
        /// Gives the preset a fresh GUID but sets no ChartType and does not register it; it enters
        /// the identity map only once Save succeeds. ChartType must be set before ChartDefinitions,
        /// because the definitions setter reads the mapper.
        /// </summary>
        public static ChartPreset CreateNewPreset(string name, IEnumerable<string> applicableToTypes)
        {
            ChartPreset result = new ChartPreset();
            result.Name = name;
            result.ID = Guid.NewGuid();
            foreach (string psoType in applicableToTypes)
            {
                result.ApplicableToTypes.Add(psoType);
            }
            return result;
        }

        /// <summary>
        /// Re-reads every registered preset from its file, replacing its in-memory state.
        /// </summary>
        public static void ReloadPresets()
        {
            foreach (ChartPreset preset in _indentityMap.Presets)
            {
                preset.Load();
            }
        }

        /// <summary>
        /// Scans the presets directory once; later calls return the registered presets without
        /// touching the disk, so files added afterwards appear only through import or Save.
        /// </summary>
        public static IEnumerable<ChartPreset> LoadPresets()
        {
            if (!_indentityMap.IsLoaded)
            {
                LoadPresetsCore();
                _indentityMap.IsLoaded = true;
            }
            return _indentityMap.Presets;
        }

        /// <summary>
        /// Lazy iterator over the preset folder under a given base directory, which it creates when
        /// missing. Each enumeration builds new instances and none are registered in the shared
        /// maps, so these presets are separate from the ones returned by LoadPresets().
        /// </summary>
        public static IEnumerable<ChartPreset> LoadPresets(string BaseConfigDir)
        {          
            string directoryName = Path.Combine(BaseConfigDir,ProductFolder.SpecialFolder.ChartPresets);
            DirectoryInfo presetDir = Directory.Exists(directoryName) ? new DirectoryInfo(directoryName) : Directory.CreateDirectory(directoryName);
            foreach (FileInfo presetFile in presetDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
            {
                ChartPreset preset = new ChartPreset();
                using (Stream stream = presetFile.OpenRead())
                {
                    preset.Load(stream);
                }               
                yield return preset; 
            }
        }

        /// <summary>
        /// Each file is parsed before it is registered, so a file that fails to parse throws and
        /// stops the scan at that file.
        /// </summary>
        private static void LoadPresetsCore()
        {
            DirectoryInfo presetDir = GetPresetsDirectory();
            foreach (FileInfo presetFile in presetDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
            {
                ChartPreset preset = new ChartPreset();
                using (Stream stream = presetFile.OpenRead())
                {
                    preset.Load(stream);
                }
                _uniquenessManager.AddPreset(preset);
                _indentityMap.AddPreset(preset);
            }
        }

        /// <summary>
        /// Treats the order of typeNames as priority. A preset name yielded for an earlier type is
        /// skipped for every later type. For example, with types [A, B] and a preset "X" that fits
        /// both, "X" is yielded once, for A. Names are only compared against earlier types, so two
        /// presets sharing a name under the same type are both yielded.
        /// </summary>
        public static IEnumerable<ChartPreset> LoadPresets(ICollection<string> typeNames)
        {
            List<string> higherLevelsPresetNames = new List<string>();
            foreach (string type in typeNames)
            {
                List<string> currentLevelPresetNames = new List<string>();
                foreach (ChartPreset preset in LoadPresets())
                {
                    if (preset.IsFitType(type) && !higherLevelsPresetNames.Contains(preset.Name))
                    {
                        currentLevelPresetNames.Add(preset.Name);
                        yield return preset;
                    }
                }
                // Names are promoted only after the inner loop finishes, so the duplicate check
                // applies only to later types.
                higherLevelsPresetNames.AddRange(currentLevelPresetNames);
            }
        }

        /// <summary>
        /// Takes from the identity map the presets tied to the deleted power pack, raises the
        /// removal event for each, and only then deletes its file and unregisters it.
        /// </summary>
        public static void PowerPackDeleted(Guid ppId)
        {
            IList<ChartPreset> presets = _indentityMap.RemovePowerPack(ppId);
            foreach (ChartPreset preset in presets)
            {
                OnPresetRemovedFromStorage(new PresetArgs(preset));
                preset.Delete();
            }
        }
        #endregion

        #region XML Parse
        #region Load
        /// <summary>
        /// Reads the file named by the current ID, so ID must already be set, as the import handler
        /// does before calling it.
        /// </summary>
        public void Load()
        {
            using (Stream s = GetPresetStream(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Load(s);
            }
        }

        /// <summary>
        /// External resolution is turned off before loading. The parse order matters: the root sets
        /// ChartType, which the ChartDefinitions setter needs, and changing ChartType clears the
        /// cache that ParseUltraChartSettings then refills.
        /// </summary>
        private void Load(Stream stream)
        {
            XmlDocument presetDoc = new XmlDocument();
            presetDoc.XmlResolver = null;
            presetDoc.Load(stream);

            ParseRootElement(presetDoc);
            ParseApplicableTypes(presetDoc);
            ParsePowerPackIds(presetDoc);
            ParseChartDefinitions(presetDoc);
            ParseUltraChartSettings(presetDoc);
        }

        private void ParseRootElement(XmlDocument xmlDoc)
        {
            // The ChartType attribute is passed through ChartTypeUpdater before Type.GetType, so
            // stored type names can be mapped to the current ones before a mapper instance is
            // created.
            XPathNavigator root = xmlDoc.CreateNavigator().SelectSingleNode(string.Format("/{0}", XML_RootElement));
            Name = root.GetAttribute(XML_NameAttribute, string.Empty);
            ID = new Guid(root.GetAttribute(XML_IDAttribute, string.Empty));
            string chartType = root.GetAttribute(XML_ChartTypeAttribute, string.Empty);
            chartType = UpdateChartType(chartType);
            ChartType = (ChartMapper)Activator.CreateInstance(Type.GetType(chartType));
        }

        private string UpdateChartType(string chartType)
        {
            return ChartTypeUpdater.Update(this.GetType(), chartType);
        }

        /// <summary>
        /// Replaces the list contents from each Type child's Name attribute, in file order.
        /// </summary>
        private void ParseApplicableTypes(XmlDocument xmlDoc)
        {
            ApplicableToTypes.Clear();
            XPathNodeIterator xIterator = xmlDoc.CreateNavigator().SelectSingleNode(string.Format("/{0}/{1}", XML_RootElement, XML_ApplicableToTypesElement)).SelectChildren(XML_TypeElement, string.Empty);
            while (xIterator.MoveNext())
            {
                ApplicableToTypes.Add(xIterator.Current.GetAttribute(XML_TypeNameAttribute, string.Empty));
            
            }       
        }

        /// <summary>
        /// A file with no PowerPackIDs element makes SelectSingleNode return null; the resulting
        /// NullReferenceException is caught and the ID list is left empty.
        /// </summary>
        private void ParsePowerPackIds(XmlDocument xmlDoc)
        {
            PowerPackIDs.Clear();

            XPathNodeIterator xIterator = null;
            try
            {
                 xIterator = xmlDoc.CreateNavigator().SelectSingleNode(string.Format("/{0}/{1}", XML_RootElement, XML_PowerPackIdsElement)).SelectChildren(XML_IDElement, string.Empty);

            }
            catch (NullReferenceException)
            {

                return;
            }
            while (xIterator.MoveNext())
            {
                PowerPackIDs.Add(new Guid(xIterator.Current.GetAttribute(XML_IDElementAttribute, string.Empty)));

            }       
        }

        /// <summary>
        /// Missing or unparsable boolean attributes fall back to false. Each variable element's
        /// full XML is collected in order: entry 0 is the independent variable, and entry i+1
        /// belongs to Definitions[i], so the container must produce its definitions in the order of
        /// the DependentVariable elements. If several IndependentVariable elements exist, the last
        /// name wins but each one's XML is still collected.
        /// </summary>
        private void ParseChartDefinitions(XmlDocument xmlDoc)
        {
            ChartDefinitions = null;

            string independentVariable = string.Empty;
            List<string> dependentVariables = new List<string>();
            List<string> customPropertiesXML = new List<string>();

            XPathNavigator pn = xmlDoc.CreateNavigator().SelectSingleNode(string.Format("/{0}/{1}", XML_RootElement, XML_ChartDefinitionElement));
            bool canUseAnyProperty;
            bool parsed = Boolean.TryParse(pn.GetAttribute(XML_NotCheckPropertyTypeCompabilityAttribute, string.Empty), out canUseAnyProperty);
            if (!parsed)
                canUseAnyProperty = false;

            bool notShowInnerDefinitions;
            parsed = Boolean.TryParse(pn.GetAttribute(XML_NotShowInnerDefinitionsAttribute, string.Empty), out notShowInnerDefinitions);
            if (!parsed)
                notShowInnerDefinitions = false;

            XPathNodeIterator xIterator = pn.SelectChildren(XML_IndependentVariableElement, string.Empty);

            while (xIterator.MoveNext())
            {               
               independentVariable = xIterator.Current.GetAttribute(XML_VariableNameAttribute, string.Empty);
               customPropertiesXML.Add(xIterator.Current.OuterXml);
            }

            xIterator = pn.SelectChildren(XML_DependentVariableElement, string.Empty);
            while (xIterator.MoveNext())
            {
                dependentVariables.Add(xIterator.Current.GetAttribute(XML_VariableNameAttribute, string.Empty));
                customPropertiesXML.Add(xIterator.Current.OuterXml); 
            }
            // A null container means the variables could not be turned into definitions, and
            // loading is stopped with an exception.
            ChartDefinitions = ChartDefinitionContainer.CreateDefinitions(independentVariable, dependentVariables);
            if (ChartDefinitions == null)
            {
               throw new InvalidOperationException("Cannot load preset!!!");
            }
            ChartDefinitions.CanUseAnyProperty = canUseAnyProperty;
            // Assigning ChartDefinitions above already set this flag from the mapper; the value
            // from the file overrides it here.
            ChartDefinitions.NotShowInnerDefinitions = notShowInnerDefinitions;

            ChartDefinitions.ChartSettingsCustomPropertiesXML = customPropertiesXML[0];
            for (int i = 0; i < ChartDefinitions.Definitions.Count; i++)
            {
                ChartDefinition def = ChartDefinitions.Definitions[i];
                def.ChartSettingsCustomPropertiesXML = customPropertiesXML[i + 1];
 
            }
        }

        /// <summary>
        /// Caches the OuterXml of the ChartSettings element, wrapped by GetCachedPresetString, for
        /// CreateChart to replay.
        /// </summary>
        private void ParseUltraChartSettings(XmlDocument xmlDoc)
        {
            XPathNavigator settingsNav = xmlDoc.CreateNavigator();
            XPathNavigator ultraChartPreset = settingsNav.SelectSingleNode(string.Format("/{0}/{1}", XML_RootElement, XML_ChartSettingsElement));

            _ultraChartPesetXml = GetCachedPresetString(ultraChartPreset.OuterXml);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Unsubscribes with a new delegate for the same instance method, which removes the one
        /// added in the constructor. The preset is removed from both registries even when its file
        /// is already gone.
        /// </summary>
        public void Delete()
        {
            ChartSettings.SettingChanged -= new EventHandler<SettingChangedArgs>(ChartSettings_SettingChanged);
                
            FileInfo presetFile = GetPresetFile();
            _uniquenessManager.RemovePreset(this);
            _indentityMap.RemovePreset(this);
            if (!presetFile.Exists)
            {
                return;
            }
            presetFile.Delete();
        }
        #endregion       

        /// <summary>
        /// Rewrites only the power-pack section of each registered preset's file.
        /// </summary>
        public static void SavePresetsPowerPacksSettings()
        {
            foreach (ChartPreset preset in _indentityMap.Presets)
            { 
                preset.SavePowerPacksSettings();
            }
        }

        /// <summary>
        /// Loads the existing file, swaps in the current PowerPackIDs element and writes the
        /// document back into the same stream. SetLength(0) truncates the old content, so a shorter
        /// document leaves no trailing bytes, and it also moves the position back to the start for
        /// the writer.
        /// </summary>
        private void SavePowerPacksSettings()
        {
            using (Stream s = GetPresetStream(FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                XmlDocument presetDoc = new XmlDocument();
                presetDoc.XmlResolver = null;
                presetDoc.Load(s);
                SavePowerPackIds(presetDoc);
                s.SetLength(0);
                XmlTextWriter xmlWriter = new XmlTextWriter(s, ChartPresetUtils.XML_DefaultEncoding);
                xmlWriter.Formatting = Formatting.Indented;
                presetDoc.Save(xmlWriter);
                xmlWriter.Close();
            }
        } 

        /// <summary>
        /// Returns the first direct child of the root named ChartSettings, or null when there is
        /// none.
        /// </summary>
        private XmlNode GetUltraChartSettings(XmlDocument xmlDoc)
        {
            for (int i = 0; i < xmlDoc.DocumentElement.ChildNodes.Count; i++)
             {
                if (xmlDoc.DocumentElement.ChildNodes[i].Name == XML_ChartSettingsElement)
                 {
                    return xmlDoc.DocumentElement.ChildNodes[i];
                }
            }
            return null;
        }
        #region Save
        /// <summary>
        /// FileMode.Create truncates any existing file for this ID before the new document is
        /// written. The root must be saved first because every later step appends to
        /// DocumentElement. On any exception, the file, which by then holds no earlier content, is
        /// deleted after the writer is disposed, and the exception is rethrown. On success, the
        /// uniqueness manager is notified and a new preset joins the identity map.
        /// </summary>
        public void Save(UltraChart settingsSource)
        {
            try
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(GetPresetStream(FileMode.Create, FileAccess.Write, FileShare.Read),ChartPresetUtils.XML_DefaultEncoding))
                {
                    xmlWriter.Formatting = Formatting.Indented;
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlDeclaration docHeader = xmlDoc.CreateXmlDeclaration("1.0", null, null);
                    xmlDoc.InsertBefore(docHeader, xmlDoc.DocumentElement);

                    SaveRootElement(xmlDoc);
                    SaveApplicableToTypesElement(xmlDoc);
                    SavePowerPackIds(xmlDoc);
                    SaveChartDefinitionElement(xmlDoc);
                    SaveUltraChartSettings(xmlDoc,settingsSource);
                    xmlDoc.Save(xmlWriter);
                }
                _uniquenessManager.HandlePresetChanged(this);
                if (!_indentityMap.PresetExistsInMap(this))
                    _indentityMap.AddPreset(this);
            }
            catch (Exception)
            {
                FileInfo file = GetPresetFile();
                if (file.Exists)
                {
                    file.Delete();
                }
                throw;
            }
        }

        /// <summary>
        /// A fresh document has only the declaration, so the Preset root is created here. Version
        /// is always written as 1.0, and ChartType stores the mapper's full type name, which
        /// ParseRootElement resolves again.
        /// </summary>
        private void SaveRootElement(XmlDocument xmlDoc)
        {
            XmlElement root = xmlDoc.DocumentElement;
            if (root == null)
            {
                root = xmlDoc.CreateElement(XML_RootElement);
            }
            XmlAttribute attrib;
            attrib = xmlDoc.CreateAttribute(XML_IDAttribute);
            attrib.Value = ID.ToString();
            root.Attributes.Append(attrib);

            attrib = xmlDoc.CreateAttribute(XML_VersionAttribute);
            attrib.Value = "1.0";
            root.Attributes.Append(attrib);

            attrib = xmlDoc.CreateAttribute(XML_NameAttribute);
            attrib.Value = Name;
            root.Attributes.Append(attrib);

            attrib = xmlDoc.CreateAttribute(XML_ChartTypeAttribute);
            attrib.Value = ChartType.GetType().FullName;
            root.Attributes.Append(attrib);

            xmlDoc.AppendChild(root);
        }

        /// <summary>
        /// Writes one Type element per applicable type, in list order, which ParseApplicableTypes
        /// reads back in that order.
        /// </summary>
        private void SaveApplicableToTypesElement(XmlDocument xmlDoc)
        {
            XmlElement variable;
            XmlElement variables = xmlDoc.CreateElement(XML_ApplicableToTypesElement);
            foreach (string psoType in ApplicableToTypes)
            {
                variable = xmlDoc.CreateElement(XML_TypeElement);
                variable.SetAttribute(XML_NameAttribute, psoType);
                variables.AppendChild(variable);
            }
            xmlDoc.DocumentElement.AppendChild(variables);
        }

        /// <summary>
        /// Removes every existing PowerPackIDs element among the root's children, copying them to a
        /// list first because the XmlNodeList is live and would shift during removal. A fresh
        /// element is then appended even when the list is empty.
        /// </summary>
        private void SavePowerPackIds(XmlDocument xmlDoc)
        {
            XmlNodeList oldIds = xmlDoc.GetElementsByTagName(XML_PowerPackIdsElement);
            if (oldIds != null)
            {
                List<XmlNode> nodesToRemove = new List<XmlNode>();
               nodesToRemove.AddRange(oldIds.Cast<XmlNode>());
               foreach (XmlNode nd in nodesToRemove)
               {
                   xmlDoc.DocumentElement.RemoveChild(nd);
               }             
            }
            
                XmlElement variable;
                XmlElement variables = xmlDoc.CreateElement(XML_PowerPackIdsElement);
                foreach (Guid ppId in PowerPackIDs)
                {
                    variable = xmlDoc.CreateElement(XML_IDElement);
                    variable.SetAttribute(XML_IDElementAttribute, ppId.ToString());
                    variables.AppendChild(variable);
                }
                xmlDoc.DocumentElement.AppendChild(variables);
            
        }

        /// <summary>
        /// Booleans are written with bool.ToString ("True" or "False"), which Boolean.TryParse
        /// reads back. The independent variable is written first and the dependents follow in
        /// Definitions order, matching the positional pairing in ParseChartDefinitions. Each
        /// definition's cached custom-properties XML is refreshed from what was written.
        /// </summary>
        private void SaveChartDefinitionElement(XmlDocument xmlDoc)
        { 
            XmlElement chartDefinitionElement = xmlDoc.CreateElement(XML_ChartDefinitionElement);
            chartDefinitionElement.SetAttribute(XML_NotCheckPropertyTypeCompabilityAttribute, ChartDefinitions.CanUseAnyProperty.ToString());
            chartDefinitionElement.SetAttribute(XML_NotShowInnerDefinitionsAttribute, ChartDefinitions.NotShowInnerDefinitions.ToString());
            
            XmlElement independentVariableElement = xmlDoc.CreateElement(XML_IndependentVariableElement);
            independentVariableElement.SetAttribute(XML_VariableNameAttribute, ChartDefinitions.IndependentVariable);
            chartDefinitionElement.AppendChild(independentVariableElement);

            ChartDefinitions.Settings.SerializeCustomProperties(independentVariableElement);
            ChartDefinitions.ChartSettingsCustomPropertiesXML = independentVariableElement.OuterXml; 


            XmlElement dependentVariableElement;
            foreach (ChartDefinition def in ChartDefinitions.Definitions)
            {
                dependentVariableElement = xmlDoc.CreateElement(XML_DependentVariableElement);
                dependentVariableElement.SetAttribute(XML_VariableNameAttribute, def.DependentVariable);
                chartDefinitionElement.AppendChild(dependentVariableElement);

                def.Settings.SerializeCustomProperties(dependentVariableElement);
                def.ChartSettingsCustomPropertiesXML = dependentVariableElement.OuterXml; 
            }

            xmlDoc.DocumentElement.AppendChild(chartDefinitionElement);
        }

        /// <summary>
        /// Stores the chart's preset XML inside ChartSettings and refreshes the in-memory cache
        /// from the same text, so CreateChart uses the saved settings without reloading.
        /// </summary>
        private void SaveUltraChartSettings(XmlDocument xmlDoc,UltraChart chart)
        {
            XmlDocument chartSettings = GetUltraChartSettings(chart);
            XmlElement ultraChartSettings = xmlDoc.CreateElement(XML_ChartSettingsElement);

            ultraChartSettings.InnerXml = chartSettings.DocumentElement.OuterXml;
            xmlDoc.DocumentElement.AppendChild(ultraChartSettings);
            _ultraChartPesetXml = GetCachedPresetString(chartSettings.DocumentElement.OuterXml);
        }

        /// <summary>
        /// Saves the chart's full preset to memory and parses it as an element fragment. The
        /// namespace manager supplies the igchart and igchartprop prefixes, so the text parses even
        /// if those prefixes are used without being declared in it.
        /// </summary>
        private XmlDocument GetUltraChartSettings(Infragistics.Win.UltraWinChart.UltraChart chart)
        {
            using (MemoryStream chartPresetStream = new MemoryStream())
            {
                chart.SavePreset(chartPresetStream, string.Empty, string.Empty, WinChartHelper.PresetType.All);
                chartPresetStream.Position = 0;

                NameTable xmlNameTable = new NameTable();
                XmlNamespaceManager xmlNSManager = new XmlNamespaceManager(xmlNameTable);

                xmlNSManager.AddNamespace(XML_UltraChartSettingsPrefix, XML_DummyNameSettingsNameSpace);
                xmlNSManager.AddNamespace(XML_UltraChartPropertyPrefix, XML_DummyNamePropertyNameSpace);
                XmlParserContext context = new XmlParserContext(null, xmlNSManager, null, XmlSpace.None);
                
                XmlTextReader tr = new XmlTextReader(chartPresetStream, XmlNodeType.Element, context);
                XmlDocument chartPresetXMLDoc = new XmlDocument();
                chartPresetXMLDoc.Load(tr);
                return chartPresetXMLDoc;
            }
        }
        #endregion
        #endregion

        #region Utility
        private static DirectoryInfo GetPresetsDirectory()
        {
            return ChartPresetUtils.GetPresetsDirectory();
        }

        /// <summary>
        /// The file location is derived from ID alone, so files are named by ID and never by preset
        /// name.
        /// </summary>
        private FileInfo GetPresetFile()
        {
            return ChartPresetUtils.GetPresetFile(ID);                        
        }

        private FileStream GetPresetStream(FileMode mode, FileAccess access, FileShare share)
        {
            return GetPresetFile().Open(mode, access, share);
        }

        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Preset work

        /// <summary>
        /// Delegates to the mapper, which decides the row count from the current definitions.
        /// </summary>
        public int GetRowCountPerObject()
        {
            return ChartType.GetRowCountPerObject(ChartDefinitions);
        }

        public void ResetChart(UltraChart ultraChartView)
        {
            ChartType.ResetChartAndApplyInitialSettings(ultraChartView);
        }

        /// <summary>
        /// The mapper builds the chart and its data scheme first. Only when that succeeds and
        /// settings are cached is the stored preset loaded into the chart, followed by each
        /// definition's custom properties, which therefore apply after the preset.
        /// </summary>
        public bool CreateChart(IList<PSObject> chartDataSource, UltraChart ultraChart, out DataTable scheme)
        {

            bool result = ChartType.CreateChart(ChartDefinitions, chartDataSource, ultraChart, out scheme);
            if (result&&!string.IsNullOrEmpty(_ultraChartPesetXml))
            {
                using (StringReader sr = new StringReader(_ultraChartPesetXml))
                {
                    ultraChart.LoadPreset(sr,false);
                }

                foreach (ChartDefinition def in ChartDefinitions.AllChartDefinitions)
                {
                    def.ApplyChartSettingsCustomProperties();
                }
            }
            return result;
        }

        public void ChangePSObject(PSObject obj, DataTable scheme, int index)
        {
            ChartType.ChangePSObject(obj, scheme, ChartDefinitions, index);
        }

        public void RemovePSObject(DataTable scheme, int index)
        {
            ChartType.RemovePSObjectData(scheme, ChartDefinitions, index);
        }

        public void AddPSObject(PSObject obj, DataTable scheme, int index)
        {
            ChartType.AddPSObjectData(obj, scheme, ChartDefinitions, index);
        }

        private string GetCachedPresetString(string igChartPresetData)
        {
            return string.Format("<?xml version=\"1.0\" encoding=\"{0}\"?> \r\n {1} \r\n {2}",
                ChartPresetUtils.XML_DefaultEncoding.WebName, 
                XML_UltraChartPresetDefinition, 
                igChartPresetData
                .Replace(string.Format("xmlns:{0}=\"{1}\"", XML_UltraChartSettingsPrefix, XML_DummyNameSettingsNameSpace), string.Empty)
                .Replace(string.Format("xmlns:{0}=\"{1}\"", XML_UltraChartPropertyPrefix, XML_DummyNamePropertyNameSpace), string.Empty)
                );
        }

        /// <summary>
        /// Empties the chart cache and every definition's custom-properties XML, so settings tied
        /// to a previous chart type are not replayed; it does nothing more while there are no
        /// definitions yet.
        /// </summary>
        private void ClearCachedSettings()
        {
            _ultraChartPesetXml = string.Empty;
            if (ChartDefinitions == null)
                return;
            foreach (ChartDefinition chartDef in ChartDefinitions.AllChartDefinitions)
            {
                chartDef.ChartSettingsCustomPropertiesXML = string.Empty; 
            }
        }
        #endregion

        public bool Validate(bool notify)
        {
            return true;
        }

        /// <summary>
        /// Matches by exact, case-sensitive string equality against the applicable types.
        /// </summary>
        private bool IsFitType(string type)
        {
            if (ApplicableToTypes.Contains(type))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True if any of the given type names is applicable; an empty collection gives false.
        /// </summary>
        public bool IsFitPSOTypes(ICollection<string> typeNames)
        {
            foreach (string type in typeNames)
            {
                if (ApplicableToTypes.Contains(type))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Public Properties
        public ChartDefinitionContainer ChartDefinitions
        {
            get { return _chartDefinitions; }
            // Assigning a non-null container resets its NotShowInnerDefinitions from the current
            // mapper, so ChartType must be set first.
            set
            {
                _chartDefinitions = value;
                if (_chartDefinitions != null)
                {
                    _chartDefinitions.NotShowInnerDefinitions = !_chartType.ByDefaultDefinitionsIsRelevant;
                }
            }
        }
        private ChartDefinitionContainer _chartDefinitions;

        public ChartMapper ChartType
        {
            get { return _chartType; }
            set
            {
                // Changing to a different mapper discards the cached chart settings and custom
                // properties.
                if (_chartType != value) //only if we really change chart type we need to clear cache
                    ClearCachedSettings();

                _chartType = value;
                
            }
        }
        public string Name { get; set; }
        public Guid ID { get; private set; } 
        public List<string> ApplicableToTypes { get { return _applicableToTypes; } set { _applicableToTypes = value; } }
        /// <summary>
        /// Exposed without a setter; callers change the contents of the list, and
        /// SavePowerPacksSettings persists them.
        /// </summary>
        public BindingList<Guid> PowerPackIDs
        {
            get { return _powerPackIDs; }            
            
        }
        #endregion

        /// <summary>
        /// Captures the chart's current settings into the cache before switching the independent
        /// variable, so later charts keep the styling present at the time of the switch.
        /// </summary>
        public void ChangeIndependentProperty(string newPropertyName,UltraChart settingsSource)
        {
            _ultraChartPesetXml = GetCachedPresetString(GetUltraChartSettings(settingsSource).DocumentElement.OuterXml);
            ChartDefinitions.ChangeIndependentVariable(newPropertyName);
        }
        
        
        /// <summary>
        /// Builds each preset's chart settings on a new UltraChart before comparing, so definitions
        /// hold settings built from their mapper. The comparison checks definitions, mapper, name
        /// with ID, then applicable types and power-pack IDs, and returns at the first group that
        /// differs.
        /// </summary>
        public static bool IsEquals(ChartPreset cp1, ChartPreset cp2)
        {
            cp1.ChartType.BuildChartSettings(cp1.ChartDefinitions, new UltraChart());
            cp2.ChartType.BuildChartSettings(cp2.ChartDefinitions, new UltraChart());
            bool equal = true;
            equal &= ChartDefinitionContainer.IsEquals(cp1.ChartDefinitions, cp2.ChartDefinitions);
            if (!equal) return equal;

            equal &= ChartMapper.IsEquals(cp1.ChartType, cp2.ChartType);
            if (!equal) return equal;
            
            equal &= cp1.Name == cp2.Name;
            equal &= cp1.ID == cp2.ID;
            if (!equal) return equal;

            equal &= Utils.IsListEquals<string>(cp1.ApplicableToTypes, cp2.ApplicableToTypes, new Utils.Compare<string>((x, y) => string.Equals(x, y)));
            equal &= Utils.CompareTo(cp1.PowerPackIDs, cp2.PowerPackIDs);
            return equal;
        }
    }
}
