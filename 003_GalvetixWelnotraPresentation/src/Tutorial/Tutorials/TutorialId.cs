/*
 * Names each tutorial from Overview to Inversion. Members take implicit values from 0 in
 * declaration order, so inserting or reordering changes their numbers.
 */
namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
    public enum TutorialId {
        Overview,
        BuildPalette,
        WorkingWithAudio,
        Dashboard,
        DashboardExpressions,
        Layers,
        DashboardScales,
        DashboardChordQuality,
        VoiceLeading,
        Bass,
        Octave,
        Spacing,
        VoiceCount,
        SustainCT,
        SmartChord,
        Key,
        EnharmonicSpelling,
        ChordPrefix,
        Sequencer,
        Inversion
    }
}
