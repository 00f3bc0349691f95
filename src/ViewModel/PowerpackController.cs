/*
 * Static helpers that read, import, update and remove power packs in the settings tree. An import
 * builds an ImportPowerPack, then either restores the pack's items from the deleted container or
 * strips already-deleted items from the incoming pack. It then checks that every snap-in or module
 * the pack references is registered, runs Import or Update, and on success adds those snap-ins to
 * the loaded list. Removing a pack records it in the deleted container, takes its ID off the
 * action, type-icon and navigation settings, uninstalls its scripts and saves. The deleted
 * container is state shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.ViewModel.Properties;


namespace Quest.PowerGUI.ViewModel
{
    public static class PowerpackController
    {
        #region Static constructor

        static PowerpackController()
        {            
        }
        #endregion

        #region Public methods

        public static List<PowerPackInformation> LoadPowerpacksInfo(SettingsManager settings)
        {
            IContainer configuration = settings.GetPowerPackContainer();

            // Only direct children of the power pack container that are containers themselves
            // produce entries; all other items are skipped.
            var res = (
                from x in configuration.Items
                where (x as IContainer) != null
                select new PowerPackInformation(x as IContainer));

            return res.ToList();
        }

        public static List<PowerPackInformation> LoadPowerpacksInfo(SettingsManager settings, string[] powerpackFiles)
        {
            // Files whose import yields no info are dropped instead of failing, and the remaining
            // results keep the order of the files.
            var res = from powerpackFile in powerpackFiles
                      let powerpackInfo = GetPowerpackInfo(settings, powerpackFile)
                      where (powerpackInfo != null)
                      select powerpackInfo;

            return res.ToList<PowerPackInformation>();
        }

        public static List<PowerPackInformation> ExceptPowerpacks(List<PowerPackInformation> powerpacks, List<PowerPackInformation> excludedPowerpacks)
        {
            // Except also removes duplicates within powerpacks. A pack with the same ID but a
            // different version from an excluded one is kept.
            var res = powerpacks.Except(excludedPowerpacks, new PowerpackComparer()); // Based on ID and Version

            return res.ToList();
        }

        public static PowerPackInformation GetPowerpackInfo(SettingsManager settings, string powerpackFile)
        {
            // The import object is built only to read the new pack's info; no Import or Update is
            // called here.
            var importPowerPack = new Quest.PowerGUI.Engine.Shared.ImportPowerPack<NodeScriptItem>(powerpackFile, settings, null);
            if (importPowerPack.NewPowerPackInfo == null)
                return null;
            return importPowerPack.NewPowerPackInfo;
        }

        public static void SavePowerpacks(SettingsManager settings)
        {
            settings.Save();
        }

        public static void SilentImport(SettingsManager settings, IShellPart shell, string[] powerpackFiles)
        {
            var dSubFiles = powerpackFiles.ToList();
            // Files are imported one after another. The boolean results are discarded, and an
            // exception from one file stops the rest.
            dSubFiles.ForEach(powerpackfile => SilentImport(settings, shell, powerpackfile));
        }

        public static bool SilentImport(SettingsManager settings, IShellPart shell, string path)
        {
            var importPowerPack = new ImportPowerPack<NodeScriptItem>(path, settings,
                HostFactory.Current.MainHost as IContainsPowerPackManagementExtensions);
            // A new import or a re-import of the same version restores deleted items. An update to
            // another version strips them instead. Both conflict callbacks answer RestoreParent
            // without asking the user.
            bool restoreDeleted = importPowerPack.IsImport || importPowerPack.IsEqualVersion;
            return Import(settings, shell, restoreDeleted, importPowerPack,
                conflictedItems => WhatDoOnMovedResult.RestoreParent,
                conflictedItems => WhatDoOnMovedResult.RestoreParent);
        }

        public static bool Import(SettingsManager settings, IShellPart shell, bool RestoreDeleted, ImportPowerPack<NodeScriptItem> importPowerPack,
            WhatDoOnMovedItems ImportPowerpackHandler, WhatDoOnMovedItems UpdatePowerpackHandler)
        {
            if (RestoreDeleted)
            {
                RemoveItemsFromTrash(settings, importPowerPack);
            }
            else
            {
                RemoveItemsFromPowerPack(settings, importPowerPack);
            }

            // This check can throw after the trash or pack pruning above has run, but always
            // before Import or Update changes anything.
            var reqSnapins = GetRequiredInRegisteredSnapins(shell, importPowerPack.snapin);
            bool res = importPowerPack.IsImport ?
                importPowerPack.Import(ImportPowerpackHandler) :
                importPowerPack.Update(UpdatePowerpackHandler);
            // Required snap-ins are registered only when the import or update reports success.
            if (res)
            {
                AddReferencedPSSnapins(settings, shell, reqSnapins);               
            }

            return res;
        }

        private static IEnumerable<SnapinInfo> GetRequiredInRegisteredSnapins(IShellPart shell, IContainer conf)
        {
            var container = conf.Value as IContainer;
            if (container != null)
            {
                var subContainer = SettingsManager.GetItem(SettingsManager.ID_SNAPINREFERENCES, container) as IContainer;
                if ((subContainer != null) && (subContainer.Items.Count > 0))
                {
                    #region Additional snapins
                    // The registered list is the shell's modules and snap-ins with the configured
                    // additional snap-ins put at the front.
                    var registered = shell.GetModulesSnapins(true, new ScriptParameters { NewThread = true });
                    registered.AddToFirst(ConfigUtils.GetAdditionalSnapins(SettingsManager.Current));
                    #endregion
                    // Snap-ins are matched while ignoring their paths, so a required entry matches
                    // a registered one at a different location.
                    var ignorePathComparer = new LambdaEqualityComparer<SnapinInfo>((s1, s2) => SnapinInfo.IsEqualsIgnorePath(s1, s2));
                    var reqSnapinsInfos = subContainer.Items.Select(x => new SnapinInfo(x));
                    var notFound = reqSnapinsInfos.Where(x => !registered.Contains(x, ignorePathComparer));

                    // Only the first missing item is reported, with a snap-in or module message
                    // chosen by its type.
                    if (notFound.Count() > 0)
                        throw new InvalidOperationException(string.Format(
                            notFound.First().Type == SnapinType.Snapin ? Resources.ERR_SNAPINNOTFOUND : Resources.ERR_MODULENOTFOUND, notFound.First().Name));
                    // The registered entries are returned rather than the pack's own, so their
                    // local paths are what gets loaded.
                    return registered.Where(x => reqSnapinsInfos.Contains(x, ignorePathComparer));
                }
            }

            // Empty when the pack has no snap-in reference container or that container has no
            // items.
            return new List<SnapinInfo> { };
        }

        public static void RemoveItemsFromPowerPack(SettingsManager settings, ImportPowerPack<NodeScriptItem> importPowerPack)
        {
            // Both removal helpers return without doing anything when the settings have no deleted
            // container or the pack has no navigation part.
            var deleted = (IContainer)settings[SettingsManager.ID_DELETED];
            if (deleted == null)
                return;
            var navigationPart = SettingsManager.GetItem(SettingsManager.ID_NAVIGATIONPART, importPowerPack.snapin) as IContainer;
            if (navigationPart == null)
                return;
            foreach (var item in deleted.EnsureGetSubItems())
            {
                // Every ID found in the trash is removed from the incoming pack's navigation part,
                // so an update does not bring back items the user deleted.
                SettingsManager.RemoveItemByID(item.ID, navigationPart, true);
            }
        }

        public static void RemoveItemsFromTrash(SettingsManager settings, ImportPowerPack<NodeScriptItem> importPowerPack)
        {
            var deleted = (IContainer)settings[SettingsManager.ID_DELETED];
            if (deleted == null)
                return;
            // The pack's own trash entry is removed first, then each base-object node of its
            // navigation part, so those items are no longer marked deleted.
            SettingsManager.RemoveItemByID(importPowerPack.snapin.ID, deleted);
            var fromContainer = SettingsManager.GetItem(SettingsManager.ID_NAVIGATIONPART, importPowerPack.snapin) as IContainer;
            if (fromContainer == null)
                return;
            fromContainer.ForeachChild((node, parent) =>
            {
                if (node.IsNodeBaseObject())
                {
                    SettingsManager.RemoveItemByID(node.ID, deleted, true);
                }
            }
            );
        }

        public static void AddReferencedPSSnapins(SettingsManager settings, IShellPart shell, IEnumerable<SnapinInfo> reqSnapins)
        {
            using (settings.Logger.LogScope())
            {

                // A null or empty list does nothing.
                if ((reqSnapins != null) && (reqSnapins.Count() > 0))
                {
                    var mergedSnapins = new List<SnapinInfo>(ConfigUtils.GetLoadedSnapins(settings));
                    var difference = mergedSnapins.GetMissingSnapins(reqSnapins);
                    // The shell is reconfigured only when some required snap-in is not loaded yet.
                    // Commands are imported after that reconfiguration, and the merged list is
                    // saved last.
                    if (difference.Count() > 0)
                    {
                        mergedSnapins.AddRange(difference);
                        shell.ConfigureSnapinModule(mergedSnapins, new ScriptParameters { NewThread = true });
                        MonadShell.ImportCommands(settings);
                        ConfigUtils.PutLoadedSnapins(settings, mergedSnapins);
                    }
                }
            }
        }

        public static void Remove(SettingsManager settings, IContainer powerPackContainer)
        {
            var deleted = settings.GetDeletedContainer();
            // The trash entry holds only the pack's name and ID.
            var vi = new ValueItem<string>(powerPackContainer.Name, powerPackContainer.ID, null);
            deleted.Items.Add(settings.Serialize<IItem>(vi));

            var confitems = settings.GetPowerPackContainer();
            confitems.Items.Remove(powerPackContainer);

            ClearSettingsFromPP(settings, powerPackContainer.ID);
            // Type-to-icon entries and navigation items lose this pack's ID but stay in place,
            // while action-part entries owned only by this pack are deleted.
            settings[SettingsManager.ID_TYPE2ICONSPART].TreeWalk(p => p.RemovePPID(powerPackContainer.ID));
            ((IContainer)settings[SettingsManager.ID_NAVIGATIONPART]).TreeWalk(p => p.PowerPackIDs.Remove(powerPackContainer.ID));

            ScriptUtils.UninstallScripts(powerPackContainer.ID);
            
            settings.Save();
        }

        public static bool PowerpackContains(IItem node, Guid id)
        {
            // True only when the ID is the sole owner. Example: IDs {A} with A gives true, while
            // {A, B} with A gives false.
            return node.PowerPackIDs.Contains(id) && node.PowerPackIDs.Count == 1;
        }

        public static void RemovePowerpackNode(SettingsManager settings, NodeScriptItem parent, NodeScriptItem item)
        {
            if (parent != null)
            {
                parent.Items.Remove(item);
            }
            // Items that belong to no power pack are only detached from their parent and are not
            // recorded in the trash.
            if (item.PowerPackIDs.Count != 0)
            {
                AddToTrash(settings, item);
            }
        }
        
        public static void AddToTrash(SettingsManager settings, IItem item)
        {
            using (settings.Logger.LogScope())
            {
                var del = new ValueItem<string>(item.Name) { ID = item.ID };
                var deleted = settings.GetDeletedContainer();

                #region Child moving preparation

                // The items are copied before the container is cleared so they can be added back
                // one by one.
                var originalItems = new List<IItem>(deleted.Items);
                deleted.Items.Clear();
                // The predicate always returns false, so originalItems keeps every entry. Every
                // entry other than the new item's ID is added back, and an old entry with the same
                // ID is dropped. Example: trash [X, Y, Z] with Y added again becomes [X, Z, Y].
                originalItems.RemoveAll(it =>
                {
                    if (del.ID != it.ID)
                    {
                        if (it is IContainer)
                        {
                            ((IContainer)it).Items.Clear();
                        }
                        deleted.Items.Add(settings.Serialize(it));
                    }
                    return false;
                });

                #endregion

                deleted.Items.Add(settings.Serialize<IItem>(del));
            }
        
        }

        #endregion

        #region Private methods

        private static void ClearSettingsFromPP(SettingsManager settings, Guid id)
        {
            // Action-part nodes owned only by this pack are deleted (true); shared nodes just lose
            // this pack's ID and are kept.
            settings[SettingsManager.ID_ACTIONPART].TreeWalkToDelete(node =>
            {
                if (node.PowerPackIDs.Contains(id) && node.PowerPackIDs.Count == 1)
                {
                    return true;
                }
                node.PowerPackIDs.Remove(id);
                return false;
            });
        }

        #endregion

        #region Comparers

        /// <summary>
        /// Two packs are equal when they have the same ID and the same parsed version. The hash
        /// uses only the ID, which stays consistent because equal packs always share an ID.
        /// </summary>
        private class PowerpackComparer : IEqualityComparer<PowerPackInformation>
        {
            public bool Equals(PowerPackInformation x, PowerPackInformation y)
            {
                if (Object.ReferenceEquals(x, y))
                    return true;

                if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                    return false;

                return comparePowerpackID(x, y) && comparePowerpackVersion(x, y);
            }

            public int GetHashCode(PowerPackInformation obj)
            {
                if (Object.ReferenceEquals(obj, null)) return 0;
                return obj.ID.GetHashCode();
            }

            private bool comparePowerpackID(PowerPackInformation x, PowerPackInformation y)
            {
                return x.ID == y.ID; // ID is same? => next comparing
            }

            private bool comparePowerpackVersion(PowerPackInformation x, PowerPackInformation y)
            {
                // The results of StringToVersion are compared, not the raw version strings.
                return x.Version.StringToVersion() == y.Version.StringToVersion();
            }
        }

        #endregion
    }
}
