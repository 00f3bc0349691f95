using System;
using System.IO;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The script files that power packs install, in a folder per power pack under the configuration folder.
    /// </summary>
    public static class ScriptUtils
    {
        /// <summary>Gets the folder of the script files of a power pack.</summary>
        private static string GetScriptsFolder(Guid powerPackId)
        {
            // Each pack gets its own folder, keyed by its ID, so packs with the same file names do
            // not clash.
            return Path.Combine(SettingsManager.Current.ConfigFolder, ProductFolder.SpecialFolder.Scripts, powerPackId.ToString());
        }

        /// <summary>Writes the script files of a power pack: each item is a file, its Value the text.</summary>
        internal static void InstallScripts(Guid powerPackId, IContainer scripts)
        {
            // CreateDirectory also succeeds when the folder exists. A file with the same name is
            // overwritten.
            string folder = Directory.CreateDirectory(GetScriptsFolder(powerPackId)).FullName;
            foreach (IItem script in scripts.Items)
                File.WriteAllText(Path.Combine(folder, Path.GetFileName(script.Name)), (string)script.Value);
        }

        /// <summary>Removes the script files that the power pack installed.</summary>
        public static void UninstallScripts(Guid powerPackId)
        {
            string folder = GetScriptsFolder(powerPackId);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
