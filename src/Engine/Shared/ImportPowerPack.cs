using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Imports a power pack file into the configuration, or updates an installed power pack from it.
    /// </summary>
    /// <remarks>
    /// A power pack file is a configuration tree in the settings file's format. Its root is the power pack:
    /// its ID, its name, its version as Type and, as Value, the container of the snap-ins and modules it
    /// needs (ID_SNAPINREFERENCES). Its children are parts of the configuration (navigation nodes, actions,
    /// icons by type) that are merged into the same parts of the settings, each item tagged with the pack's ID;
    /// a child named after a special folder (Scripts, ChartPresets) holds the files the power pack brings
    /// for it: each item a file, its Value the text.
    /// </remarks>
    /// <typeparam name="T">The kind of the items the power pack brings.</typeparam>
    public class ImportPowerPack<T> where T : IItem
    {
        private readonly SettingsManager _settings;

        /// <param name="path">The power pack file.</param>
        /// <param name="settings">The configuration to import into.</param>
        /// <param name="extensions">The main host's power pack extensions, or null.</param>
        public ImportPowerPack(string path, SettingsManager settings, IContainsPowerPackManagementExtensions extensions)
        {
            _settings = settings;
            // Any read or parse failure leaves snapin null, so a bad file gives an instance that
            // reports no power pack instead of an exception.
            try
            {
                snapin = new XMLSettingsManager().LoadFrom<IContainer>(path);
            }
            catch (Exception)
            {
                snapin = null;
            }
            // A root without an ID or without a version in Type is no power pack. NewPowerPackInfo
            // then stays null, IsImport and IsEqualVersion stay false, and Import and Update
            // return false.
            if (snapin == null || snapin.ID == Guid.Empty || String.IsNullOrEmpty(snapin.Type))
            {
                snapin = null;
                return;
            }

            NewPowerPackInfo = new PowerPackInformation(snapin);
            // The installed pack is found by ID alone, so a file with another version of the same
            // ID counts as an update.
            IContainer installed = (IContainer)SettingsManager.GetItem(snapin.ID, settings.GetPowerPackContainer());
            IsImport = installed == null;
            // This is false for a new import. Both sides go through StringToVersion before they
            // are compared.
            IsEqualVersion = !IsImport && new PowerPackInformation(installed).Version.StringToVersion() == NewPowerPackInfo.Version.StringToVersion();
        }

        #region Properties

        /// <summary>Gets the power pack of the file; null when the file is no power pack.</summary>
        public PowerPackInformation NewPowerPackInfo { get; private set; }

        /// <summary>Gets whether the power pack is not installed yet.</summary>
        public bool IsImport { get; private set; }

        /// <summary>Gets whether the installed power pack has the file's version.</summary>
        public bool IsEqualVersion { get; private set; }

        /// <summary>Gets the root of the power pack file.</summary>
        public IContainer snapin { get; private set; }
        #endregion

        #region Import

        public bool Import(WhatDoOnMovedItems handler)
        {
            // Import and Update both run the same install. They return false only when the file
            // held no power pack.
            return Install(handler);
        }

        public bool Update(WhatDoOnMovedItems handler)
        {
            return Install(handler);
        }

        /// <summary>
        /// Registers the power pack (in place of an installed version) and merges its parts into the settings.
        /// </summary>
        private bool Install(WhatDoOnMovedItems handler)
        {
            if (snapin == null)
                return false;

            IContainer powerPacks = _settings.GetPowerPackContainer();
            // Any registered entry with this ID goes first, so one pack never has two entries.
            SettingsManager.RemoveItemByID(snapin.ID, powerPacks);
            // The registry entry keeps only the root's ID, name, version and snap-in references,
            // not its parts.
            IContainer entry = new ContainerItem<IContainer> { ID = snapin.ID, Name = snapin.Name, Type = snapin.Type, Value = snapin.Value as IContainer };
            powerPacks.Items.Add(_settings.Serialize(entry));

            // Every item of the file is tagged with the pack's ID before merging, so the stored
            // items carry it. The Contains check keeps the ID from being added twice.
            snapin.TreeWalk(item =>
            {
                if (!item.PowerPackIDs.Contains(snapin.ID))
                    item.PowerPackIDs.Add(snapin.ID);
            });
            List<IItem> moved = new List<IItem>();
            List<Action> restore = new List<Action>();
            // Each child of the root is one part. The special folders are written out as files and
            // are not merged.
            foreach (IContainer part in snapin.EnsureGetSubItems<IContainer>())
            {
                if (part.Name == ProductFolder.SpecialFolder.Scripts)
                {
                    ScriptUtils.InstallScripts(snapin.ID, part);
                    continue;
                }
                if (part.Name == ProductFolder.SpecialFolder.ChartPresets)
                {
                    foreach (IItem preset in part.Items)
                        ChartPresetUtils.ImportPreset((string)preset.Value);
                    continue;
                }
                IContainer target = _settings.GetPart(part.ID, true);
                Merge(part, target, target, moved, restore);
            }
            // The handler is asked once, after every part is merged, with all moved items.
            // RestoreParent replays every restore action; any other answer leaves moved items
            // where the user put them.
            if (moved.Count > 0 && handler(moved) == WhatDoOnMovedResult.RestoreParent)
                restore.ForEach(action => action());
            return true;
        }

        /// <summary>
        /// Adds the items of the power pack that the settings part does not hold; updates those it holds
        /// in place; collects those the user has moved elsewhere, with the way to put them back.
        /// A container that belongs to no power pack keeps its own values and gets only the new children;
        /// an item without an ID is found by its Name in the same container.
        /// </summary>
        private void Merge(IContainer from, IContainer to, IContainer part, List<IItem> moved, List<Action> restore)
        {
            foreach (IItem item in from.Items)
            {
                // An item with an ID is looked up in the whole part, so a moved item is still
                // found. An item without an ID is looked up only among the direct children of to,
                // by Name.
                IItem existing = item.ID == Guid.Empty ? to.Items.FirstOrDefault(i => i.Name == item.Name) : SettingsManager.GetItem(item.ID, part);
                IItem stored = _settings.Serialize(item);
                // An item that exists in the part but not in this container (index -1) has been
                // moved by the user.
                int index = existing == null ? -1 : to.Items.IndexOf(existing);
                IContainer container = item as IContainer;
                if (existing == null)
                {
                    to.Items.Add(stored);
                }
                else if (index < 0)
                {
                    moved.Add(existing);
                    // Restoring removes the item by ID from wherever it is in the part, then adds
                    // the pack's stored form here.
                    restore.Add(() =>
                    {
                        SettingsManager.RemoveItemByID(stored.ID, part, true);
                        to.Items.Add(stored);
                    });
                }
                else if (container != null && container.Items.Count > 0 && existing.PowerPackIDs.Count == 0)
                {
                    Merge(container, (IContainer)existing, part, moved, restore);
                }
                else
                {
                    // The pack's form replaces the existing item but keeps the IDs of other packs
                    // that also own it.
                    stored.PowerPackIDs.AddRange(existing.PowerPackIDs.Except(stored.PowerPackIDs));
                    to.Items[index] = stored;
                    // The existing children move under the replacement before the merge, so
                    // children the user added stay and the pack's children update them.
                    if (container != null && existing is IContainer)
                    {
                        IContainer updated = (IContainer)stored;
                        updated.Items.Clear();
                        foreach (IItem child in ((IContainer)existing).Items)
                            updated.Items.Add(child);
                        Merge(container, updated, part, moved, restore);
                    }
                }
            }
        }
        #endregion
    }
}
