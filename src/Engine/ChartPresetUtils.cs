using System;
using System.IO;
using System.Text;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine
{
    /// <summary>
    /// The storage of chart presets: one XML file per preset in the presets folder of the configuration folder.
    /// </summary>
    public static class ChartPresetUtils
    {
        public static readonly Encoding XML_DefaultEncoding = Encoding.UTF8;

        /// <summary>Occurs when a preset file brought from outside (by a power pack) is stored.</summary>
        public static event EventHandler<PresetImportedArgs> PresetImported;

        /// <summary>Gets the presets folder, created when missing.</summary>
        public static DirectoryInfo GetPresetsDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(SettingsManager.Current.ConfigFolder, ProductFolder.SpecialFolder.ChartPresets));
        }

        /// <summary>Gets the file of a preset; it may not exist yet.</summary>
        public static FileInfo GetPresetFile(Guid presetId)
        {
            return new FileInfo(Path.Combine(GetPresetsDirectory().FullName, presetId.ToString() + ".xml"));
        }

        /// <summary>Stores a preset file brought from outside and tells the presets about it.</summary>
        /// <param name="presetXml">The text of the preset file; its root element carries the preset's ID.</param>
        internal static void ImportPreset(string presetXml)
        {
            XmlDocument preset = new XmlDocument();
            preset.XmlResolver = null;
            preset.LoadXml(presetXml);
            Guid presetId = new Guid(preset.DocumentElement.GetAttribute("ID"));
            preset.Save(GetPresetFile(presetId).FullName);
            if (PresetImported != null)
                PresetImported(null, new PresetImportedArgs(presetId));
        }
    }

    /// <summary>
    /// Tells which preset a power pack has brought.
    /// </summary>
    public class PresetImportedArgs : EventArgs
    {
        public PresetImportedArgs(Guid presetId)
        {
            PresetID = presetId;
        }

        public Guid PresetID { get; private set; }
    }
}
