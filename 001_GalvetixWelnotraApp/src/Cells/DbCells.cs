/*
 * Builds a reactive graph of cells for the app's stored data. A few writable sinks (account data,
 * the Pro and tutorial repositories, tutorial mode and trial status) are the inputs. Every other
 * cell is derived from them with Map or Join. TutorialMode decides which repository feeds the
 * selected Repository cell. The active palette, its settings, the account and the sequencer fields
 * are then mapped down from that cell. ReleaseResources disposes a set of the derived cells when
 * this object is released.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.ReadOnly;

namespace Galvetix.Welnotra.App.Cells {
	public class DbCells : MyDisposable {
		/// <summary>
		/// Sink cells are the inputs to this graph: they are created with a starting value here and
		/// can be set from outside, while the Cell properties below only recompute from them.
		/// </summary>
		public CellSink<AccountData> AccountData { get; }
		public CellSink<Repository> ProRepository { get; }
		public CellSink<bool> TutorialMode { get; }
		public CellSink<TrialStatus> TrialStatus { get; }
		public Cell<bool> TrialMode { get; }

		public CellSink<Repository> TutorialRepository { get; }

		// definite outputs:
		public Cell<Repository> Repository { get; }
		public Cell<bool> Pro { get; }
		public Cell<AvailableForLayer> AvailableFor { get; }
		public Cell<Account> Account { get; }
		
		public Cell<Collection<SnapshotId, Snapshot>> Snapshots { get; }
		public Cell<ChordPrefix> DegreePrefix { get; }
		public Cell<APSetting> ActiveAPSetting { get; }
		public Cell<ReadOnlyList<Bank>> ActiveBanks { get; }
		public Cell<Palette> ActivePalette { get; }
		public Cell<string> ActivePaletteName { get; }
		public Cell<Theme> ActiveTheme { get; }
		public Cell<bool> SequencerEnabled { get; }
		public Cell<FollowValue<Sequencer>> Sequencer { get; }
		public Cell<FollowValue<Strum>> Strum { get; }
		public Cell<FollowValue<MidiDevices>> MidiDevices { get; }
		public Cell<int> SequencerBPM { get; }
		public Cell<int> ArpeggiatorSustain { get; }
		public Cell<int> SequencerNatural { get; }
		public Cell<float> SequencerSubdivisions { get; }
		public Cell<SortOrder> SequencerDirection { get; }
		public Cell<bool> SequencerIncludeBass { get; }
		public Cell<Shuffle> ShuffleSequence { get; }
		public Cell<CustomSequence> CustomSequence { get; }
		public Cell<FollowValue<Dynamics>> Dynamics { get; }
		public Cell<Collection<BankTemplateId, BankTemplate>> BankTemplates { get; }
		public Cell<Letter> Key { get; }
		public Cell<VoiceChannelMatrix> Matrix { get; }
		public Cell<List<MidiMapping>> MidiMappings { get; }
		public Cell<List<Spacing>> SpacingTemplates { get; }
		public Cell<bool> Sustain { get; }
		public Cell<Collection<ThemeId, Theme>> Themes { get; }
		public Cell<FollowValue<VoiceLeadSetting>> VoiceLead { get; }
		public Cell<VoiceLeadMode> VoiceLeadMode { get; }

        public DbCells(CellTree cellTree) {
			AccountData = new CellSink<AccountData>(cellTree, DbUtils.AccountData);
			// The Pro repository starts as a new Repository built from the value held in
			// DbUtils.ProDb.Repository.
			ProRepository = new CellSink<Repository>(
				cellTree, 
				new Repository(DbUtils.ProDb.Repository.Value)
			);
			// The tutorial repository starts from the default repository with free banks, so
			// tutorial mode shows that content instead of the user's Pro data.
			TutorialRepository = new CellSink<Repository>(cellTree, Galvetix.Welnotra.Domain.Repository.Models.Repository.DefaultWithFreeBanks());
			TutorialMode = new CellSink<bool>(cellTree, false);
			// Trial status starts as Expired, so TrialMode below is false until the sink is set to
			// Active.
			this.TrialStatus = new CellSink<TrialStatus>(cellTree, Cells.TrialStatus.Expired);
			
			// derived "behaviors"
			TrialMode = TrialStatus.Map(s => s == Cells.TrialStatus.Active);
			// Pro is true whenever tutorial mode is on, whatever the account holds; otherwise it
			// needs MinutesLeftOfPro above zero. For example, 0 minutes with tutorial off gives
			// false, and 0 minutes with tutorial on gives true.
			Pro = AccountData.Join(
				TutorialMode,
				(s, tutorialMode) => tutorialMode || s.MinutesLeftOfPro > 0
			);
			// Selects the tutorial repository while TutorialMode is true and the Pro repository
			// otherwise; a change to the repository that is not selected does not show here until
			// the mode switches.
			Repository = TutorialMode.Join(
				TutorialRepository, 
				ProRepository,
				(tut, tutRep, proRep) => tut ? tutRep : proRep
			);
			// Every cell from here down hangs off Repository, so switching between tutorial and
			// Pro updates all of them.
			AvailableFor = Repository.Map(s => s.AvailableFor);
			Sustain = Repository.Map(s => s.Sustain);
			Themes = Repository.Map(s => s.Themes);
			Snapshots = Repository.Map(s => s.Snapshots);
			BankTemplates = Repository.Map(s => s.BankTemplates);
			ActivePalette = Repository.Map(s => s.ActivePalette);
			// The palette fields chain from ActivePalette to its APSetting, and the per-setting
			// values (theme, key, matrix, voice leading, MIDI devices) come from that APSetting.
			ActivePaletteName = ActivePalette.Map(s => s.Name);
			// Banks are wrapped in a ReadOnlyList so consumers of this cell get a read-only view
			// of the palette's banks.
			ActiveBanks = ActivePalette.Map(p => new ReadOnlyList<Bank>(p.Banks));
			ActiveAPSetting = ActivePalette.Map(s => s.APSetting);
			ActiveTheme = ActiveAPSetting.Map(s => s.ActiveTheme);
			Key = ActiveAPSetting.Map(s => s.Key.Value);
			Matrix = ActiveAPSetting.Map(s => s.Matrix.Value);
			VoiceLead = ActiveAPSetting.Map(s => s.VoiceLead);
			VoiceLeadMode = VoiceLead.Map(s => s.Value.Mode);
			MidiDevices = ActiveAPSetting.Map(s => s.MidiDevices);
			// Account-level settings come from the repository's Account, not from the active
			// palette, so changing palette leaves them unchanged.
			Account = Repository.Map(s => s.Account);
			DegreePrefix = Account.Map(s => s.DegreePrefix);
			SpacingTemplates = Account.Map(s => s.SpacingTemplates);
			MidiMappings = Account.Map(s => s.MidiMappings);
			Sequencer = ActiveAPSetting.Map(s => s.Sequencer);
			// Each sequencer field reads the Value inside the FollowValue held by Sequencer.
			SequencerEnabled = Sequencer.Map(s => s.Value.Enabled);
			SequencerBPM = Sequencer.Map(s => s.Value.BPM);
			SequencerSubdivisions = Sequencer.Map(s => s.Value.SubdivisionValue);
			SequencerNatural = Sequencer.Map(s => s.Value.Deviation);
			SequencerDirection = Sequencer.Map(s => s.Value.Direction);
			SequencerIncludeBass = Sequencer.Map(s => s.Value.IncludeBass);
			ShuffleSequence = Sequencer.Map(s => s.Value.Shuffle);
			CustomSequence = Sequencer.Map(s => s.Value.CustomSequence);
			ArpeggiatorSustain = Sequencer.Map(s => s.Value.Sustain);
			Dynamics = ActiveAPSetting.Map(s => s.Dynamics);
			Strum = ActiveAPSetting.Map(s => s.Strum);
		}

		/// <summary>
		/// Disposes the listed derived cells, mostly before the cells they were mapped from: for
		/// example VoiceLeadMode before VoiceLead, ActiveAPSetting before ActivePalette, and
		/// Repository last.
		/// </summary>
		protected override void ReleaseResources() {
			SequencerNatural.Dispose();
			SequencerSubdivisions.Dispose();
			SequencerBPM.Dispose();
			Sequencer.Dispose();
			MidiMappings.Dispose();
			BankTemplates.Dispose();
			SpacingTemplates.Dispose();
			Account.Dispose();
			VoiceLeadMode.Dispose();
			VoiceLead.Dispose();
			Matrix.Dispose();
			Key.Dispose();
			ActiveAPSetting.Dispose();
			ActiveBanks.Dispose();
			ActivePalette.Dispose();
			ActiveTheme.Dispose();
			Themes.Dispose();
			Sustain.Dispose();
			Repository.Dispose();
		}
	}
}
