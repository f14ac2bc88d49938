using System; using Galvetix.Welnotra.Domain.DataStructs; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping

{ // works on top level layer and is used primarily for select
	/// <summary>
	/// Picks how a mapping finds its layer: the active one, a specific one, one by index, or a
	/// layer to be selected.
	/// </summary>
	public enum MidiSettingType
	{
		ActiveLayer,
		Specific,
		Index,
		SelectLayer
	}

	/// <summary>
	/// Members number from Key at 0. Stored mappings may hold these numbers, so new names go at the
	/// end.
	/// </summary>
	public enum SettingName
	{
		Key,
		ScaleDegree,
		VoiceLead,
		Chord,
		Inversion,
		Octave,
		Bass,
		BassLead,
		Spacing,
		IntelligentHarmony,
		FixedNumberOfVoices,
		Expression,
		SustainCommonTones,
		SequencerBPM,
		PlayCymatic,
		Sustain,
		Stop,
		Select,
		SustainCommonTonesIncludeBass,
		DebugProToggle,
		SequencerShuffle,
		SequencerTap,
		ToggleDashboardVisible,
		ToggleSidebarVisible,
		LayerLock,
		SequencerEnabled,
		SequencerDeviation,
		SequencerSustain,
		SequencerPattern,
		SequencerReset,
		SequencerLoop,
		DynamicsSwellsEnabled,
		DynamicsVelocity,
		DynamicsDeviation,
		DynamicsDepth,
		DynamicsLength,
		BassMode,
		BassPedal,
		ConfigMode,
		BassSustain,
		// No setting: a mapping or target that names none. Last, so the stored numbers above stay.
		None
	}
}
