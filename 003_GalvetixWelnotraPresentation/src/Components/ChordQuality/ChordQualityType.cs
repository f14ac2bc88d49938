/*
 * Two-valued enum, fixed at 0 and 1, tagging Chord or Quality.
 */
using System.Runtime.CompilerServices;

namespace Galvetix.Welnotra.Presentation.Components.ChordQuality {
    public enum ChordQualityType {
        Chord = 0,
        Quality = 1
    }
}
