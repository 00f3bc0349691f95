/*
 * Base of the configuration items: each starts with a fresh ID, an empty return type and an empty
 * power-pack list, and maps its typed value through ItemValue. Changes to ResultView and
 * ChartPresetID raise this item's PropertyChanged and then the static ItemPropertyChanged shared
 * by all items. WriteXml and ReadXml store the common attributes, the value, and one element per
 * return type and per power-pack ID; ContainerItem extends both by calling the base first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace Quest.PowerGUI.Engine.Shared
{
    public delegate void ItemBasePropertyChangedEventHandler(object sender, ItemBasePropertyChangedArgs e);

    /// <summary>
    /// Tells which property of which item has changed.
    /// </summary>
    public class ItemBasePropertyChangedArgs : EventArgs
    {
        public ItemBasePropertyChangedArgs(string propertyName, IItem item)
        {
            PropertyName = propertyName;
            Item = item;
        }

        public string PropertyName { get; private set; }
        public IItem Item { get; private set; }
    }

    /// <summary>
    /// The base of the items of the configuration tree.
    /// </summary>
    public abstract class ItemBase : IItem, INotifyPropertyChanged
    {
        #region Events

        /// <summary>Occurs when the ResultView or ChartPresetID of any item changes.</summary>
        public static event ItemBasePropertyChangedEventHandler ItemPropertyChanged;

        /// <summary>Occurs when the ResultView or ChartPresetID of this item changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected ItemBase()
        {
            ID = Guid.NewGuid();
            // An empty type list, so ItemReturnType.IsNullOrEmpty is true until ReadXml or a
            // caller sets one.
            ReturnType = new ItemReturnType(new string[0]);
            PowerPackIDs = new List<Guid>();
        }

        #region IItem Members

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// IItem.Value reads through the abstract ItemValue, so for a ValueItem&lt;T&gt; it returns
        /// the typed Value.
        /// </summary>
        object IItem.Value { get { return ItemValue; } }
        public ItemReturnType ReturnType { get; set; }
        public bool IsDefault { get; set; }
        public List<Guid> PowerPackIDs { get; set; }

        public string ResultView
        {
            get { return _resultView; }
            set
            {
                // Assigning the same value raises no event: setting ResultView to the same string
                // twice notifies only once, since string == compares contents.
                if (_resultView == value)
                    return;
                _resultView = value;
                OnPropertyChanged("ResultView");
            }
        }

        public Guid ChartPresetID
        {
            get { return _chartPresetID; }
            set
            {
                if (_chartPresetID == value)
                    return;
                _chartPresetID = value;
                OnPropertyChanged("ChartPresetID");
            }
        }
        #endregion

        /// <summary>Gets or sets the value of the item; a value of another type is ignored.</summary>
        protected abstract object ItemValue { get; set; }

        /// <summary>
        /// The instance handlers run before the static ones, each with its own event args; with no
        /// subscribers nothing is allocated.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            if (ItemPropertyChanged != null)
                ItemPropertyChanged(this, new ItemBasePropertyChangedArgs(propertyName, this));
        }

        #region XML

        /// <summary>Writes the item into its element of the settings file.</summary>
        protected internal virtual void WriteXml(XmlElement element)
        {
            XMLSettingsManager.SetAttribute(element, "ID", ID);
            XMLSettingsManager.SetAttribute(element, "Name", Name);
            XMLSettingsManager.SetAttribute(element, "Type", Type);
            // The backing fields are written and read directly, so loading an item in ReadXml
            // raises no change events.
            XMLSettingsManager.SetAttribute(element, "ChartPresetID", _chartPresetID);
            XMLSettingsManager.SetAttribute(element, "ResultView", _resultView);
            XMLSettingsManager.WriteValue(element, ItemValue);
            // One ReturnType element is appended per type name, in list order.
            foreach (string typeName in ReturnType.TypeNames)
                XMLSettingsManager.AppendText(element, "ReturnType", typeName);
            foreach (Guid powerPackId in PowerPackIDs)
                XMLSettingsManager.AppendText(element, "PowerPack", powerPackId.ToString());
        }

        /// <summary>Reads the item from its element of the settings file.</summary>
        protected internal virtual void ReadXml(XmlElement element, Func<ItemBase> create)
        {
            // The stored ID replaces the GUID the constructor made.
            ID = XMLSettingsManager.GetAttribute<Guid>(element, "ID");
            Name = XMLSettingsManager.GetAttribute<string>(element, "Name");
            Type = XMLSettingsManager.GetAttribute<string>(element, "Type");
            _chartPresetID = XMLSettingsManager.GetAttribute<Guid>(element, "ChartPresetID");
            _resultView = XMLSettingsManager.GetAttribute<string>(element, "ResultView");
            ItemValue = XMLSettingsManager.ReadValue(element);
            ReturnType = new ItemReturnType(XMLSettingsManager.GetTexts(element, "ReturnType"));
            // IDs are appended to the list, which is empty for a new item; a text that is not a
            // GUID makes the Guid constructor throw.
            foreach (string powerPackId in XMLSettingsManager.GetTexts(element, "PowerPack"))
                PowerPackIDs.Add(new Guid(powerPackId));
        }
        #endregion

        private string _resultView;
        private Guid _chartPresetID;
    }
}
