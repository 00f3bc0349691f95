using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Reads and writes configuration trees as XML: the settings file, the types configuration
    /// file and power pack files share the format.
    /// </summary>
    /// <remarks>
    /// An item is an element named after its kind (Container, Node or Item) with the attributes ID,
    /// Name, Type and Value; its children are its items. A script value is a Script element (a
    /// Command element for a single cmdlet) followed by its Parameter elements; a password's text is
    /// protected for the current user.
    /// </remarks>
    public class XMLSettingsManager
    {
        #region Element names

        private const string ContainerElement = "Container";
        private const string NodeElement = "Node";
        private const string ItemElement = "Item";
        private const string ValueElement = "Value";
        private const string ScriptElement = "Script";
        private const string CommandElement = "Command";
        private const string ParameterElement = "Parameter";
        #endregion

        #region Files

        /// <summary>
        /// Determines whether the file exists; a file that exists only under its legacy name
        /// is first copied to the current name.
        /// </summary>
        public static bool FileExists(string path, string legacyPath)
        {
            // The legacy file is copied, not moved, and an existing current file always wins.
            if (!File.Exists(path) && File.Exists(legacyPath))
                File.Copy(legacyPath, path);
            return File.Exists(path);
        }

        /// <summary>Loads a configuration tree from an XML file.</summary>
        public T LoadFrom<T>(string path) where T : class
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            document.XmlResolver = null;
            document.Load(path);
            // The result is null when the root item is not a T.
            return ReadItem(document.DocumentElement, null) as T;
        }

        /// <summary>Saves a configuration tree to an XML file.</summary>
        public void SaveTo(IItem root, string path)
        {
            XmlDocument document = new XmlDocument();
            // XmlDocument.Save writes the encoding the declaration names, here UTF-8.
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            document.AppendChild(WriteItem(root, document));
            document.Save(path);
        }
        #endregion

        #region Items

        internal static XmlElement WriteItem(IItem item, XmlDocument document)
        {
            // The order of the tests decides the element name: a NodeScriptItem is always written
            // as Node.
            string name = item is NodeScriptItem ? NodeElement : item is IContainer ? ContainerElement : ItemElement;
            XmlElement element = document.CreateElement(name);
            ((ItemBase)item).WriteXml(element);
            return element;
        }

        /// <summary>Reads an item; create, when given, makes every item of the tree.</summary>
        internal static ItemBase ReadItem(XmlElement element, Func<ItemBase> create)
        {
            // Without a factory, the element name picks the kind. A Container with a Value child
            // holds a container as its value, as a power pack root does; any other Container holds
            // a string.
            ItemBase item = create != null ? create()
                : element.Name == NodeElement ? new NodeScriptItem()
                : element.Name == ItemElement ? new ValueItem<string>(null)
                : element[ValueElement] != null ? new ContainerItem<IContainer>()
                : (ItemBase)new ContainerItem<string>();
            item.ReadXml(element, create);
            return item;
        }

        internal static IEnumerable<XmlElement> GetItemElements(XmlElement element)
        {
            // Only item elements count as children. Value, Script, Command and Parameter elements
            // are skipped.
            return element.ChildNodes.OfType<XmlElement>().Where(child =>
                child.Name == ContainerElement || child.Name == NodeElement || child.Name == ItemElement);
        }
        #endregion

        #region Values

        internal static void WriteValue(XmlElement element, object value)
        {
            MonadScriptBlock script = value as MonadScriptBlock;
            // An item value is nested as one item element inside a Value element. ReadValue reads
            // back only the first one.
            if (value is IItem)
            {
                AppendText(element, ValueElement, null).AppendChild(WriteItem((IItem)value, element.OwnerDocument));
            }
            else if (script != null)
            {
                // A MonadCommand gets a Command element so it reads back as a MonadCommand and not
                // as a plain script block.
                AppendText(element, script is MonadCommand ? CommandElement : ScriptElement, script.ToString());
                foreach (MonadCommandParameter parameter in script.Parameters)
                {
                    // Protection is decided by SysType, so an empty password, stored as
                    // s_EmptyPassword, is protected too.
                    bool password = parameter.SysType == typeof(SecureString);
                    string text = parameter.ValueToString(false);
                    XmlElement parameterElement = AppendText(element, ParameterElement, password ? Protect(text) : text);
                    SetAttribute(parameterElement, "Name", parameter.Name);
                    SetAttribute(parameterElement, "Type", parameter.TypeName);
                    // False flags are not written, and a missing attribute reads back as false.
                    SetAttribute(parameterElement, "Prompted", parameter.Prompted);
                    SetAttribute(parameterElement, "Protected", password);
                }
            }
            else
            {
                // Any other value goes into the Value attribute as invariant text. A null value
                // writes no attribute.
                SetAttribute(element, ValueElement, value);
            }
        }

        internal static object ReadValue(XmlElement element)
        {
            XmlElement valueElement = element[ValueElement];
            if (valueElement != null)
                return ReadItem(GetItemElements(valueElement).First(), null);

            XmlElement scriptElement = element[ScriptElement];
            XmlElement commandElement = element[CommandElement];
            // Without script elements the value is the Value attribute as text, or null when it is
            // missing.
            if (scriptElement == null && commandElement == null)
                return GetAttribute<string>(element, ValueElement);

            // When both elements are present, Command wins.
            MonadScriptBlock script = commandElement != null
                ? new MonadCommand(commandElement.InnerText)
                : new MonadScriptBlock(scriptElement.InnerText);
            foreach (XmlElement parameterElement in GetElements(element, ParameterElement))
            {
                MonadCommandParameter parameter = new MonadCommandParameter(
                    GetAttribute<string>(parameterElement, "Name"),
                    GetAttribute<bool>(parameterElement, "Protected") ? Unprotect(parameterElement.InnerText) : parameterElement.InnerText,
                    GetAttribute<string>(parameterElement, "Type"));
                parameter.Prompted = GetAttribute<bool>(parameterElement, "Prompted");
                script.Parameters.Add(parameter);
            }
            return script;
        }
        #endregion

        #region Attributes and texts

        /// <summary>Writes a value as an attribute; null and default values are left out.</summary>
        internal static void SetAttribute(XmlElement element, string name, object value)
        {
            // A value equal to its type's default, such as 0, false or Guid.Empty, is left out.
            // For a reference type only null is left out.
            if (value != null && !value.Equals(value is ValueType ? Activator.CreateInstance(value.GetType()) : null))
                element.SetAttribute(name, TypeDescriptor.GetConverter(value).ConvertToInvariantString(value));
        }

        /// <summary>Reads an attribute; the default value of T when it is missing.</summary>
        internal static T GetAttribute<T>(XmlElement element, string name)
        {
            // A present attribute that the converter cannot read throws.
            return element.HasAttribute(name)
                ? (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(element.GetAttribute(name))
                : default(T);
        }

        internal static XmlElement AppendText(XmlElement element, string name, string text)
        {
            XmlElement child = element.OwnerDocument.CreateElement(name);
            // A null text is written as empty, so it reads back as an empty element text.
            child.InnerText = text ?? string.Empty;
            element.AppendChild(child);
            return child;
        }

        /// <summary>Protects a text for the current user.</summary>
        private static string Protect(string text)
        {
            // The text is bound to the current user with no extra entropy, then Base64-encoded so
            // it fits in element text.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>Reads a text protected for the current user.</summary>
        private static string Unprotect(string text)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }

        internal static IEnumerable<string> GetTexts(XmlElement element, string name)
        {
            return GetElements(element, name).Select(child => child.InnerText).ToList();
        }

        private static IEnumerable<XmlElement> GetElements(XmlElement element, string name)
        {
            return element.ChildNodes.OfType<XmlElement>().Where(child => child.Name == name);
        }
        #endregion
    }
}
