/*
 * Maps a type name to the property used to identify objects of that type, taking the mapping from
 * a settings file in the executable folder. The Configuration property loads the containers on
 * first use and caches them, and GetPropertyName scans them for a matching item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.ViewModel
{
    static class TypePropertyResolver
    {
        static ICollection<ContainerItem<string>> m_Configuration = null;

        public static string GetPropertyName(string type)
        {
            foreach (IContainer container in Configuration)
            {
                foreach (IItem item in container.Items)
                {
                    // Compares item names with the type case-insensitively and returns on the
                    // first match in container order; the item's own Value wins, otherwise the
                    // container's Value is used, and null means no match.
                    if (string.Compare(item.Name, type, true) == 0)
                    {
                        return item.Value == null ? (string)(container.Value) : (string)item.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Type-to-property configuration, loaded once from the types configuration file.
        /// </summary>
        static ICollection<ContainerItem<string>> Configuration
        {
            get
            {
                // An empty list is cached when the file is absent or loads nothing, so later calls
                // do not retry the load.
                if (m_Configuration == null)
                {
                    List<ContainerItem<string>> colConfiguration = new List<ContainerItem<string>>();

                    XMLSettingsManager manager = new XMLSettingsManager();
                    // Both file names are passed to the check, but only the file named by
                    // CFG_TYPES_NAME is loaded.
                    if (XMLSettingsManager.FileExists(
                        Path.Combine(ProductFolder.ExecuteFolder, ProductFolder.SpecialFile.CFG_TYPES_NAME),
                        Path.Combine(ProductFolder.ExecuteFolder, ProductFolder.SpecialFile.OLD_CFG_TYPES_NAME)))
                    {
                        IContainer typesConfiguration = manager.LoadFrom<ContainerItem<string>>(Path.Combine(ProductFolder.ExecuteFolder, ProductFolder.SpecialFile.CFG_TYPES_NAME));
                        if (typesConfiguration != null)
                        {
                            foreach (ContainerItem<string> typeContainer in typesConfiguration.Items)
                            {
                                colConfiguration.Add(typeContainer);
                            }
                        }
                    }
                    m_Configuration = colConfiguration;
                }

                return m_Configuration;
            }
        }
    }
}
