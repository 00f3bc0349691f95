/*
 * Adds child items and a default action ID to a typed value item, and writes and reads them after
 * the base item's own attributes, with each child as a nested element through XMLSettingsManager.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// An item of the configuration tree that holds other items and a value of type T.
    /// </summary>
    public class ContainerItem<T> : ValueItem<T>, IContainer, IContainsParentID
    {
        /// <summary>
        /// Starts with a null name and an empty Items list, which ReadXml fills.
        /// </summary>
        public ContainerItem()
            : base(null)
        {
            Items = new List<IItem>();
        }

        public IList<IItem> Items { get; private set; }
        public Guid DefaultActionID { get; set; }
        public string ParentID { get; set; }

        protected internal override void WriteXml(XmlElement element)
        {
            base.WriteXml(element);
            XMLSettingsManager.SetAttribute(element, "DefaultActionID", DefaultActionID);
            foreach (IItem item in Items)
                element.AppendChild(XMLSettingsManager.WriteItem(item, element.OwnerDocument));
        }

        protected internal override void ReadXml(XmlElement element, Func<ItemBase> create)
        {
            base.ReadXml(element, create);
            DefaultActionID = XMLSettingsManager.GetAttribute<Guid>(element, "DefaultActionID");
            // Children are added after any items already in the list, and each one is built
            // through the same create function.
            foreach (XmlElement child in XMLSettingsManager.GetItemElements(element))
                Items.Add(XMLSettingsManager.ReadItem(child, create));
        }
    }
}
