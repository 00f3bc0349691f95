using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The kinds of navigation nodes.
    /// </summary>
    public enum NodeTypeEnum
    {
        Unknown,
        Folder,
        Link,
        Node
    }

    /// <summary>
    /// A navigation node, a link or an action: a script and how it is offered and shown.
    /// </summary>
    public class NodeScriptItem : ContainerItem<MonadScriptBlock>, IActionItem
    {
        #region Constructors

        public NodeScriptItem()
        {
            Properties = new List<IItem>();
            ListTypes = new List<string>();
            SupportedUI = SupportedUI.All;
            Links = new List<NodeScriptItem>();
            Filters = new List<MonadFilter>();
        }

        /// <summary>Makes a copy of the item, with the same ID.</summary>
        public NodeScriptItem(NodeScriptItem source)
            : this()
        {
            ReadXml(XMLSettingsManager.WriteItem(source, new XmlDocument()), null);
        }

        public NodeScriptItem(MonadScriptBlock value, NodeTypeEnum nodeType)
            : this()
        {
            Value = value;
            NodeType = nodeType;
        }
        #endregion

        #region Action

        public CustomIcon Icon { get; set; }

        /// <summary>Gets the result properties to show.</summary>
        public IList<IItem> Properties { get; private set; }

        public DisplayResults DisplayResults { get; set; }
        public RequireSelection RequireSelection { get; set; }

        /// <summary>Gets the types the action applies to; none means all types.</summary>
        public List<string> ListTypes { get; private set; }

        public SupportedUI SupportedUI { get; set; }

        /// <summary>
        /// Keeps in scriptParam the parameters that are asked for when the script runs.
        /// </summary>
        public static void CheckExtractAndSetParameters(MonadScriptBlock script, MonadScriptBlock scriptParam, ref MonadScriptBlock scriptWork)
        {
            scriptParam.Parameters.RemoveAll(parameter => !parameter.Prompted);
        }
        #endregion

        #region Navigation node

        public NodeTypeEnum NodeType { get; set; }

        /// <summary>Gets or sets whether a script created the node at run time.</summary>
        public bool IsDynamic { get; set; }

        public IList<NodeScriptItem> Links { get; private set; }

        /// <summary>Gets or sets the objects piped into the node.</summary>
        public IList<MonadObject> Input { get; set; }

        /// <summary>Gets or sets whether the input is the user's selection.</summary>
        public bool IsSelectedObjects { get; set; }

        public IList<MonadFilter> Filters { get; private set; }

        /// <summary>Gets or sets the sort command that is still to be written to the history.</summary>
        public string SortCommand { get; set; }
        #endregion

        #region XML

        protected internal override void WriteXml(XmlElement element)
        {
            base.WriteXml(element);
            XMLSettingsManager.SetAttribute(element, "Icon", Icon == null ? null : Icon.Name);
            XMLSettingsManager.SetAttribute(element, "DisplayResults", DisplayResults);
            XMLSettingsManager.SetAttribute(element, "RequireSelection", RequireSelection);
            XMLSettingsManager.SetAttribute(element, "SupportedUI", SupportedUI);
            XMLSettingsManager.SetAttribute(element, "NodeType", NodeType);
            XMLSettingsManager.SetAttribute(element, "IsDynamic", IsDynamic);
            foreach (string typeName in ListTypes)
                XMLSettingsManager.AppendText(element, "ListType", typeName);
            XmlElement properties = XMLSettingsManager.AppendText(element, "Properties", null);
            foreach (IItem property in Properties)
                properties.AppendChild(XMLSettingsManager.WriteItem(property, element.OwnerDocument));
        }

        protected internal override void ReadXml(XmlElement element, Func<ItemBase> create)
        {
            base.ReadXml(element, create);
            string icon = XMLSettingsManager.GetAttribute<string>(element, "Icon");
            try
            {
                Icon = icon == null ? null : new CustomIcon(icon);
            }
            catch (Exception)
            {
            }
            DisplayResults = XMLSettingsManager.GetAttribute<DisplayResults>(element, "DisplayResults");
            RequireSelection = XMLSettingsManager.GetAttribute<RequireSelection>(element, "RequireSelection");
            SupportedUI = element.HasAttribute("SupportedUI") ? XMLSettingsManager.GetAttribute<SupportedUI>(element, "SupportedUI") : SupportedUI.All;
            NodeType = XMLSettingsManager.GetAttribute<NodeTypeEnum>(element, "NodeType");
            IsDynamic = XMLSettingsManager.GetAttribute<bool>(element, "IsDynamic");
            ListTypes.AddRange(XMLSettingsManager.GetTexts(element, "ListType"));
            XmlElement properties = element["Properties"];
            if (properties != null)
            {
                foreach (XmlElement property in XMLSettingsManager.GetItemElements(properties))
                    Properties.Add(XMLSettingsManager.ReadItem(property, null));
            }
        }
        #endregion
    }
}
