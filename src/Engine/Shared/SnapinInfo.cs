using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI.Engine.Shared
{
    public enum SnapinType
    {
        Snapin,
        Module
    }

    /// <summary>
    /// A PowerShell snap-in or module.
    /// </summary>
    public class SnapinInfo
    {
        public SnapinInfo(string name, SnapinType type, string path)
        {
            Name = name;
            Type = type;
            Path = path;
        }

        /// <summary>Reads a snap-in reference: its name, its Type (Snapin or Module) and its path as Value.</summary>
        public SnapinInfo(IItem referenceItem)
            : this(referenceItem.Name, referenceItem.Type == SnapinType.Module.ToString() ? SnapinType.Module : SnapinType.Snapin, referenceItem.Value as string)
        {
        }

        public string Name { get; private set; }
        public SnapinType Type { get; private set; }
        public string Path { get; private set; }

        /// <summary>Determines whether both name the same snap-in or module, wherever it is loaded from.</summary>
        public static bool IsEqualsIgnorePath(SnapinInfo x, SnapinInfo y)
        {
            return x.Type == y.Type && string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Options of a script run by the shell part.
    /// </summary>
    public class ScriptParameters
    {
        /// <summary>Gets or sets whether the script runs on a thread of its own.</summary>
        public bool NewThread { get; set; }
    }

    /// <summary>
    /// The snap-ins and modules in the configuration: those loaded at start-up (the snap-in references part)
    /// and those the user has added (the shell part).
    /// </summary>
    public static class ConfigUtils
    {
        public static IEnumerable<SnapinInfo> GetAdditionalSnapins(SettingsManager settings)
        {
            return GetSnapins(settings, SettingsManager.ID_SHELLPART);
        }

        public static IEnumerable<SnapinInfo> GetLoadedSnapins(SettingsManager settings)
        {
            return GetSnapins(settings, SettingsManager.ID_SNAPINREFERENCES);
        }

        public static void PutLoadedSnapins(SettingsManager settings, IEnumerable<SnapinInfo> snapins)
        {
            IContainer loaded = settings.GetPart(SettingsManager.ID_SNAPINREFERENCES, true);
            loaded.Items.Clear();
            foreach (SnapinInfo snapin in snapins)
                loaded.Items.Add(new ValueItem<string>(snapin.Name, Guid.NewGuid(), snapin.Path) { Type = snapin.Type.ToString() });
        }

        /// <summary>Gets the required snap-ins that are not loaded.</summary>
        public static IEnumerable<SnapinInfo> GetMissingSnapins(this IEnumerable<SnapinInfo> loaded, IEnumerable<SnapinInfo> required)
        {
            return required.Where(r => !loaded.Any(l => SnapinInfo.IsEqualsIgnorePath(l, r))).ToList();
        }

        private static IEnumerable<SnapinInfo> GetSnapins(SettingsManager settings, Guid partId)
        {
            return ((IContainer)settings[partId]).EnsureGetSubItems<IItem>().Select(item => new SnapinInfo(item)).ToList();
        }
    }
}
