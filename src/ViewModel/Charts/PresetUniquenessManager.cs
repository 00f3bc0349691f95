/*
 * Tracks preset names against preset IDs in two dictionaries kept in step. A rename can then drop
 * the old name, and RegisteredPresetNames lists the names currently in use.
 */
using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.ViewModel.Charts
{
    class PresetUniquenessManager
    {
        #region members
        private Dictionary<string, Guid> _uniqueStoredByNames;
        private Dictionary<Guid, string> _uniqueStoredByGuid;
        #endregion

        #region constructors
        #region default constructor
        internal PresetUniquenessManager()
        {
            this._uniqueStoredByGuid = new Dictionary<Guid, string>();
            this._uniqueStoredByNames = new Dictionary<string, Guid>();
        }
        #endregion
        #endregion

        #region methods
        /// <summary>
        /// A name already held by another preset is reassigned to this ID, so the name map keeps
        /// only the latest owner.
        /// </summary>
        internal void AddPreset(ChartPreset preset)
        {
            this._uniqueStoredByNames[preset.Name] = preset.ID;
            this._uniqueStoredByGuid[preset.ID] = preset.Name;
        }

        internal void RemovePreset(ChartPreset preset)
        {
            // The dictionary indexer throws KeyNotFoundException when the preset was never added.
            string oldName = this._uniqueStoredByGuid[preset.ID];
            this._uniqueStoredByGuid.Remove(preset.ID);
            this._uniqueStoredByNames.Remove(oldName);
        }

        /// <summary>
        /// An unknown ID is treated as a new preset. Otherwise the stored old name is read before
        /// it is overwritten, so it can be removed from the name map.
        /// </summary>
        internal void HandlePresetChanged(ChartPreset preset)
        {
            if (!this._uniqueStoredByGuid.ContainsKey(preset.ID)) //new Preset
            {
                this.AddPreset(preset);
            }
            else
            {
                string oldName = this._uniqueStoredByGuid[preset.ID];
                this._uniqueStoredByGuid[preset.ID] = preset.Name;
                this._uniqueStoredByNames.Remove(oldName);
                this._uniqueStoredByNames[preset.Name] = preset.ID;
            }
        }
        #endregion

        #region Properties
        internal IEnumerable<string> RegisteredPresetNames
        {
            get
            {
                foreach (string Name in this._uniqueStoredByNames.Keys)
                    yield return Name;
            }
        }
        #endregion
    }
}
