using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI
{
    /// <summary>
    /// Writes the trace of the application.
    /// </summary>
    public interface ILogger
    {
        /// <summary>Opens a trace scope; disposing it closes the scope.</summary>
        IDisposable LogScope();

        void Log(TraceEventType type, string message);
    }

    /// <summary>
    /// The configuration of the application: a tree of parts, kept in an XML settings file.
    /// </summary>
    public class SettingsManager
    {
        #region Well-known IDs

        public static readonly Guid ID_ACTIONPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a01");
        public static readonly Guid ID_RESULTPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a02");
        public static readonly Guid ID_TYPESPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a03");
        public static readonly Guid ID_SHELLPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a04");
        public static readonly Guid ID_LOGPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a05");
        public static readonly Guid ID_NAVIGATIONPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a06");
        public static readonly Guid ID_SNAPINREFERENCES = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a07");
        public static readonly Guid ID_DELETED = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a08");
        public static readonly Guid ID_TYPE2ICONSPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a09");
        private static readonly Guid ID_POWERPACKSPART = new Guid("6f0c3c1e-4d7a-4a53-9a2e-1b5d9c7e0a0a");
        #endregion

        #region Initialization

        /// <summary>
        /// Loads the configuration from the settings file; a missing file gives
        /// an empty configuration with the actions, results and navigation parts.
        /// </summary>
        /// <param name="fileName">The settings file.</param>
        public SettingsManager(string fileName)
        {
            _fileName = fileName;
            if (File.Exists(fileName))
            {
                _root = new XMLSettingsManager().LoadFrom<IContainer>(fileName);
            }
            else
            {
                _root = new ContainerItem<string>();
                GetPart(ID_ACTIONPART, true);
                GetPart(ID_RESULTPART, true);
                GetPart(ID_NAVIGATIONPART, true);
            }
            Logger = new TraceLogger();
            Current = this;
        }
        #endregion

        #region Properties

        /// <summary>Gets the settings manager created last.</summary>
        public static SettingsManager Current { get; private set; }

        /// <summary>Gets the stored root of a part, or null.</summary>
        public IItem this[Guid partId]
        {
            get { return GetPart(partId, false); }
        }

        public ILogger Logger { get; private set; }

        /// <summary>Gets the configuration folder: the folder of the settings file.</summary>
        internal string ConfigFolder
        {
            get { return Path.GetDirectoryName(Path.GetFullPath(_fileName)); }
        }
        #endregion

        #region Items

        /// <summary>Finds the item with that ID in the tree under root (root included).</summary>
        public static IItem GetItem(Guid id, IContainer root)
        {
            if (root.ID == id)
                return root;
            foreach (IItem item in Utils.Ensure(root.Items))
            {
                IContainer container = item as IContainer;
                IItem found = container != null ? GetItem(id, container) : item.ID == id ? item : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        public static bool RemoveItemByID(Guid id, IContainer root)
        {
            return RemoveItemByID(id, root, false);
        }

        /// <summary>Removes the items with that ID from root's children, or from the whole tree when recursive.</summary>
        public static bool RemoveItemByID(Guid id, IContainer root, bool recursive)
        {
            bool removed = false;
            for (int i = root.Items.Count - 1; i >= 0; i--)
            {
                IItem item = root.Items[i];
                if (item.ID == id)
                {
                    root.Items.RemoveAt(i);
                    removed = true;
                }
                else if (recursive && item is IContainer)
                {
                    removed |= RemoveItemByID(id, (IContainer)item, true);
                }
            }
            return removed;
        }

        /// <summary>Turns a stored tree into live items: every item of it becomes a T.</summary>
        public IContainer Deserialize<T>(IContainer stored) where T : ItemBase, IContainer, new()
        {
            return (IContainer)XMLSettingsManager.ReadItem(XMLSettingsManager.WriteItem(stored, new XmlDocument()), () => new T());
        }

        /// <summary>Gets the storable copy of an item, as the settings file holds it.</summary>
        public T Serialize<T>(T item) where T : IItem
        {
            return (T)(object)XMLSettingsManager.ReadItem(XMLSettingsManager.WriteItem(item, new XmlDocument()), null);
        }

        /// <summary>Writes the configuration to the settings file.</summary>
        public void Save()
        {
            new XMLSettingsManager().SaveTo(_root, _fileName);
        }
        #endregion

        #region Parts

        public IContainer GetTypesContainer()
        {
            return GetPart(ID_TYPESPART, true);
        }

        public IContainer GetPowerPackContainer()
        {
            return GetPart(ID_POWERPACKSPART, true);
        }

        public IContainer GetDeletedContainer()
        {
            return GetPart(ID_DELETED, true);
        }

        internal IContainer GetPart(Guid partId, bool create)
        {
            foreach (IItem part in _root.Items)
            {
                if (part.ID == partId)
                    return (IContainer)part;
            }
            if (!create)
                return null;
            IContainer newPart = new ContainerItem<string>();
            newPart.ID = partId;
            _root.Items.Add(newPart);
            return newPart;
        }
        #endregion

        #region Icons

        /// <summary>
        /// Gets the icon registered for a .NET type by a power pack, or by any power pack
        /// when the ID is empty; null when there is none.
        /// </summary>
        public CustomIcon GetIconByTypeAndPP(string typeName, Guid powerPackId)
        {
            foreach (IItem icon in Utils.EnsureGetSubItems<IItem>((IContainer)this[ID_TYPE2ICONSPART]))
            {
                if (string.Equals(icon.Name, typeName, StringComparison.OrdinalIgnoreCase) &&
                    (powerPackId == Guid.Empty || icon.PowerPackIDs.Contains(powerPackId)))
                {
                    return new CustomIcon((string)icon.Value);
                }
            }
            return null;
        }
        #endregion

        #region Private

        private class TraceLogger : ILogger
        {
            public IDisposable LogScope()
            {
                Trace.Indent();
                return new Scope();
            }

            public void Log(TraceEventType type, string message)
            {
                Trace.WriteLine(message, type.ToString());
            }

            private class Scope : IDisposable
            {
                public void Dispose()
                {
                    Trace.Unindent();
                }
            }
        }

        private readonly string _fileName;
        private readonly IContainer _root;
        #endregion
    }
}
