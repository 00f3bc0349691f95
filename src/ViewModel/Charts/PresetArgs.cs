/*
 * Event arguments carrying one ChartPreset, which is set at construction and read-only afterwards.
 */
using System;

namespace Quest.PowerGUI.ViewModel.Charts
{
    [CLSCompliant(false)]
    public class PresetArgs : EventArgs
    {
        public PresetArgs(ChartPreset preset)
        {
            Preset = preset;
        }

        public ChartPreset Preset { get; private set; }
    }
}
