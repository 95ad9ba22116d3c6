// Stand-in for the host program's advanced lighting effects: the event that tells whether the
// advanced effect mode is on.
using System;

namespace Ixtelin.Synapse3.AdvancedLightingEffects
{
    public class EffectModeEventArgs : EventArgs
    {
        public bool IsAdvanceMode { get; set; }
    }
}
