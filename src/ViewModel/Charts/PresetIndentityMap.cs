using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// This class supplies a quick "indentity map" check for existing ChartPreseries.
    /// Its this storage, that's hidden behind the "Presets"-Property in the ChartPreset Class
    /// there it can provide the actually loaded Presets.
    /// Later, it determines the certain instance in the application to work with when the presetid
    /// is known.
    /// </summary>
    internal sealed class PresetIndentityMap
    {
        #region members
        private Dictionary<Guid, ChartPreset> _presets;
        #endregion

        #region constructors
        internal PresetIndentityMap()
        {
            this._presets = new Dictionary<Guid, ChartPreset>();
            this.IsLoaded = false;
        }
        #endregion

        #region Properties
        internal bool IsLoaded { get; set; }

        /// <summary>
        /// Live view of the dictionary. Adding or removing presets while enumerating it throws.
        /// </summary>
        internal IEnumerable<ChartPreset> Presets { get { return this._presets.Values; } }
        #endregion

        #region methods
        internal void AddPreset(ChartPreset preset)
        {
            // Last add wins: a preset with an existing ID replaces the stored instance.
            this._presets[preset.ID] = preset;
        }

        internal void RemovePreset(ChartPreset preset)
        {
            // An ID not in the map is ignored.
            this._presets.Remove(preset.ID);
        }

        public ChartPreset this[Guid presetId]
        {
            get
            {
                ChartPreset result;
                if (this._presets.TryGetValue(presetId, out result))
                {
                    return result;
                }
                // Unknown IDs yield null rather than throwing.
                return null;
            }
        }

        internal bool PresetExistsInMap(ChartPreset preset)
        {
            return this._presets.ContainsKey(preset.ID);
        }

        /// <summary>
        /// Detaches ppID from every preset and returns those left with no power packs. They stay in
        /// the map, since removing them here would break the enumeration, so they must be removed
        /// after this returns.
        /// </summary>
        internal IList<ChartPreset> RemovePowerPack(Guid ppID)
        {
            List<ChartPreset> toRemove = new List<ChartPreset>();
            foreach (ChartPreset preset in this._presets.Values)
            {
                if (preset.PowerPackIDs.Contains(ppID))
                {
                    preset.PowerPackIDs.Remove(ppID);
                    if (preset.PowerPackIDs.Count == 0)
                    {
                        toRemove.Add(preset);
                    }
                }
            }
            return toRemove;
        }
        #endregion
    }
}
