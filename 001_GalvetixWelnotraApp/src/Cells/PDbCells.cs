using System;
using System.Linq;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.ReadOnly;
using InterfaceDisplayType = Galvetix.Welnotra.Domain.Repository.Values.InterfaceDisplayType;
using PianoDisplayType = Galvetix.Welnotra.Domain.Repository.Values.PianoDisplayType;

namespace Galvetix.Welnotra.App.Cells;

public class PDbCells : MyDisposable {
    /// <summary>
    /// Reference to the last consumed regular (full) repository instance.
    /// </summary>
    public CellSink<PresentationRepository> RegularRepository { get; }

    /// <summary>
    /// Reference to the last consumed tutorial repository instance.
    /// </summary>
    public CellSink<PresentationRepository> TutorialRepository { get; }

    /// <summary>
    /// Common starting point for database properties. Switches between Regular
    /// and Tutorial repositories as appropriate.
    /// </summary>
    public Cell<PresentationRepository> Repository { get; }

    public CellSink<UserSharedItemsDTO> UniverseSelectedUserSharedItems { get; }

    public Cell<Collection<ShareableId, IShareableEntry>> Subscriptions { get; }

    public Cell<Collection<ShareableId, IShareableEntry>> Uploaded { get; }

    public CellSink<SelectedEntry> ActiveLayerSink { get; }

    public Cell<SelectedEntry> ActiveLayer { get; }

    public Cell<string> DAWSyncDevice { get; }

    public CellSink<bool> BankEditModeSink { get; }

    public Cell<bool> BankEditMode { get; }

    public CellSink<int> ActiveExpression { get;}

    public Cell<int> ActiveExpressionMap { get; }

    public Cell<bool> ShowDashboard { get; }

    public Cell<bool> ShowSidebar { get; }

    public CellSink<bool> VoiceLeadReversed { get; }

    public Cell<VoiceLeadMode> VoiceLeadDirection { get; }

    public Cell<PianoDisplayType> PianoDisplayType { get; }

    public Cell<InterfaceDisplayType> InterfaceDisplayType { get; }

    public CellSink<int> SelectedThemeCymaticIndex { get; }

    public Cell<int> InstrumentVolume { get; }

    public Cell<Bank> LastSelectedBank { get; }

    public Cell<Cymatic> LastSelectedCymatic { get; }

    public Cell<SettingEntry> SelectedEntry { get; }

    public Cell<FollowValue<SmartChord>> SelectedIntelligentHarmony { get; }

    public Cell<FollowValue<Inversion>> SelectedInversion { get; }

    public Cell<FollowValue<VoiceCount>> SelectedVoiceCount { get; }

    public Cell<FollowValue<int>> SelectedOctave { get; }

    public Cell<Setting> SelectedSetting { get; }

    public Cell<FollowValue<Spacing>> SelectedSpacing { get; }

    public Cell<FollowValue<Bass>> SelectedBass { get; }

    public Cell<FollowValue<bool>> SelectedVoiceLeadEnabled { get; }

    public Cell<bool> SynthEnabled { get; }

    public Cell<string> ActiveInstrumentPath { get; }

    public Cell<bool> ShowTutorialWindowOnStart { get; }

    public PDbCells(
		CellTree cellTree,
		DbCells dbCells,
        AudioCells audioCells
	) {
		// Each store is wrapped once, at construction, from the current value of its repository.
		RegularRepository = new CellSink<PresentationRepository>(
			cellTree,
			new PresentationRepository(DbUtils.PDb.Repository.Value)
		);

		TutorialRepository = new CellSink<PresentationRepository>(
			cellTree,
			new PresentationRepository(DbUtils.TutorialPDb.Repository.Value)
		);

		// Tutorial mode picks the tutorial store. Both stores stay alive, so switching back
		// restores the regular one as it was.
		Repository = dbCells.TutorialMode.Join(
			RegularRepository,
			TutorialRepository,
			(tutMode, regular, tut) => tutMode ? tut : regular
		);

		PianoDisplayType = Repository.Map(rep => rep.PianoDisplayType);

        InterfaceDisplayType = Repository.Map(rep => rep.InterfaceDisplayType);

        UniverseSelectedUserSharedItems = new CellSink<UserSharedItemsDTO>(
			cellTree,
			null
		);
		
		Subscriptions = Repository.Map(s => s.Subscriptions);
		
		Uploaded = Repository.Map(s => s.Uploaded);
		
        BankEditModeSink = new CellSink<bool>(cellTree, false);
		
        // Edit mode counts only for pro users. A sink value of true has no effect while Pro is
        // false.
        BankEditMode = BankEditModeSink.Join(dbCells.Pro, 
			(editMode, pro) => editMode && pro
		);

        SelectedThemeCymaticIndex = new CellSink<int>(cellTree, 0);
		
        // The comparer always returns false, so every value set on the sink is treated as a
        // change, even a repeated value.
        ActiveLayerSink = new CellSink<SelectedEntry>(
			cellTree, 
			new SelectedEntry(
				true, 
				Layer.Palette,
				dbCells.ActivePalette.Value.PaletteId
			),
			(_, _) => false
		);

		ActiveExpression = new CellSink<int>(cellTree, 0);

        VoiceLeadReversed = new CellSink<bool>(cellTree, false);

        // Bank edit mode forces the dashboard and the sidebar to show, whatever the stored setting
        // says.
        ShowDashboard = Repository
            .Join(BankEditMode, (s, b) => s.ShowDashboard || b);

		ShowSidebar = Repository
            .Join(BankEditMode, (s, b) => s.ShowSidebar || b);

        ShowTutorialWindowOnStart = Repository
            .Map(s => s.ShowTutorialWindowOnStart);

        DAWSyncDevice = Repository.Map(s => s.DAWSyncDevice);

        VoiceLeadDirection = dbCells.VoiceLead.Join(
            VoiceLeadReversed,
            (voiceLead, reversed) => {
                // Direction flips only when both the local reverse flag and the stored
                // ReverseDirection flag are set. If either one is false, the stored mode is used
                // unchanged.
                if (!reversed || !voiceLead.Value.ReverseDirection) {
                    return voiceLead.Value.Mode;
                }

                // SimilarUp and SimilarDown swap with each other, and so do ObliqueUp and ObliqueDown. For
                // example, SimilarDown with both flags set gives SimilarUp. Any other mode passes through
                // unchanged.
                return voiceLead.Value.Mode switch {
                    VoiceLeadMode.SimilarDown => VoiceLeadMode.SimilarUp,
                    VoiceLeadMode.SimilarUp => VoiceLeadMode.SimilarDown,
                    VoiceLeadMode.ObliqueUp => VoiceLeadMode.ObliqueDown,
                    VoiceLeadMode.ObliqueDown => VoiceLeadMode.ObliqueUp,
                    _ => voiceLead.Value.Mode
                };
            }
        );

        //ActiveLayer.Value is never usable by non pro users
        //as they should not be allowed to select anything other than layer1
        ActiveLayer = ActiveLayerSink.Join(dbCells.Pro, dbCells.Repository,
            (layer, pro, rep) => {
                // This lookup uses the store that dbCells.Repository points to. That is not
                // necessarily the Repository cell of this class.
                var entry = rep.Find<SettingEntry>(layer.SelectedEntryId);
                // A selection falls back to the palette layer in two cases: its entry no longer exists, or
                // the user is not pro and a layer other than Palette is selected. The fallback
                // starts from the repository's active palette.
                if (entry == null || (!pro && layer.Layer != Layer.Palette)) {
                    var result = new SelectedEntry(
                        true, 
                        Layer.Palette,
                        rep.ActivePaletteId
                    );

                    //If the last set attempt was valid, then set the layer info to that entry.
                    if (rep.Find<SettingEntry>(layer.LastSetAttemptId) != null) {
                        // The last set attempt is kept only if that entry still exists. Otherwise
                        // the fallback stays on the active palette.
                        result = result.SetSelectedEntryId(layer.LastSetAttemptId);
                    }
                    return result;
                }
                return layer;
            },
            (_, _) => false
        );

        // The audio state parameter is unused. It is joined only so that a change to it re-runs
        // the expression step.
        ActiveExpressionMap = ActiveExpression.Join(
			dbCells.Repository,
            audioCells.State,
			ActiveLayer,
			(exp, rep, _, layer) => {
				// Expressions are only pushed when three things hold: the last attempted entry is
				// a Cymatic, its sort order is not Locked, and the index is below
				// Expressions.Count. An index equal to Count or higher is ignored, but it is still
				// returned.
				if (
					rep.Find<SettingEntry>(layer.LastSetAttemptId) is
					Cymatic cymatic &&
                    cymatic.ExpressionData.SortOrder != SortOrder.Locked &&
					exp < cymatic.Expressions.Count
				) {
					// The expression is applied to the Cymatic found in dbCells.Repository. It is
					// also applied to the Cymatic with the same id in DbUtils.ActiveRepository,
					// which may be a different object.
					cymatic.SetActiveExpression(exp);
                    
					var actualCymatic =
						DbUtils.ActiveRepository.Find<Cymatic>(cymatic.CymaticId);
					actualCymatic?.SetActiveExpression(exp);
				}
				
				return exp;
			}
        );

        // The ActiveExpressionMap parameter is unused in the body. It is joined only so that a
        // change of expression forces a recompute.
        SelectedEntry = ActiveLayer.Join(dbCells.Repository, dbCells.Pro, 
            ActiveExpressionMap,
            (activeLayer, repository, pro, _) => {
                //Remember, this *should* be safe, because of the way ActiveLayer is setup
                //it cannot return a value that does not exist, that would automatically
                //get converted to an entry that does exist.
                var id = pro
                    ? activeLayer.SelectedEntryId
                    : repository.ActivePaletteId;

                // For non-pro users the selected layer is ignored, and the active palette is
                // always shown.
                return repository.Find<SettingEntry>(id);
            },
            (a, b) => 
                ActiveExpressionMap.PrevValue == ActiveExpressionMap.Value &&
                Equals(a, b)
        );

        SynthEnabled = Repository.Map(s => s.SynthEnabled);

        ActiveInstrumentPath = Repository.Map(s => s.ActiveInstrumentPath);

        InstrumentVolume = Repository.Map(s => s.InstrumentVolume);

        LastSelectedBank = ActiveLayer.Join(
            dbCells.ActiveBanks,
            dbCells.Repository,
            (s, banks, rep) => {
                // The order of preference is: a Bank that was attempted, then the parent of an
                // attempted Cymatic if that parent is among the active banks, then the previous
                // value, and finally the first active bank.
                var lastSetAttempt = rep.Find<SettingEntry>(s.LastSetAttemptId);
                //If suggested, use suggestions
                if (lastSetAttempt is Bank b)
                    return b;
                if (
                    lastSetAttempt is Cymatic cymatic &&
                    banks.Any(b => b.BankId.Equals(cymatic.Parent.BankId))
                ) {
                    return cymatic.Parent;
                }

                //If we are supposed to use the active bank... then use it
                var lastSelected = LastSelectedBank?.Value;
                if (lastSelected != null &&
                    banks.Any(b => b.BankId.Equals(lastSelected.BankId))) {
                    return lastSelected;
                }

                //Otherwise return the first bank in our list
                return banks.Count == 0 ? null : banks.First();
            }
        );

        LastSelectedCymatic = ActiveLayer.Join(
            LastSelectedBank,
            dbCells.Repository,
            ActiveExpressionMap,
            (s, bank, rep, _) => {
				// An attempted Cymatic is returned even if its bank differs from LastSelectedBank.
				if (
					rep.Find<SettingEntry>(s.LastSetAttemptId) is
					Cymatic
						cymaticSuggestion
				) {
					return cymaticSuggestion;
				}

				if (bank == null) {
					return null;
				}
				
				// The earlier value is looked up again in rep.Cymatics by id, so the instance
				// returned comes from the current repository.
				var lastSelected = LastSelectedCymatic?.Value;
				if (lastSelected != null &&
				    bank.CymaticIds.Contains(lastSelected.CymaticId)) {
					return rep.Cymatics[lastSelected.CymaticId];
				}

				// This assumes that any non-null bank has at least one Cymatic. First() throws on
				// an empty bank.
				return bank.Cymatics.First();
			},
            (a, b) => 
                ActiveExpressionMap.Value == ActiveExpressionMap.PrevValue &&
                Equals(a, b)
        );

        // A missing entry gives a null Setting. Every Selected* cell below then maps to null.
        SelectedSetting = SelectedEntry.Map(s => s?.Setting);

        SelectedIntelligentHarmony = SelectedSetting.Map(s => s?.SmartChord);

        SelectedVoiceLeadEnabled = SelectedSetting.Map(s => s?.VoiceLeadEnabled);

        SelectedInversion = SelectedSetting.Map(s => s?.Inversion);

        SelectedSpacing = SelectedSetting.Map(s => s?.Spacing);

        SelectedOctave = SelectedSetting.Map(s => s?.Octave);

        SelectedBass = SelectedSetting.Map(s => s?.Bass);

        SelectedVoiceCount = SelectedSetting.Map(s => s?.VoiceCount);
	}

	protected override void ReleaseResources() {
        SelectedOctave.Dispose();

        SelectedSpacing.Dispose();

        SelectedInversion.Dispose();

        SelectedIntelligentHarmony.Dispose();

        SelectedVoiceLeadEnabled.Dispose();

        SelectedSetting.Dispose();
        
        LastSelectedCymatic.Dispose();
        
        LastSelectedBank.Dispose();
        
        SynthEnabled.Dispose();
        
        SelectedEntry.Dispose();
        
        ActiveExpression.Dispose();
        
		ActiveLayer.Dispose();

		ActiveLayerSink.Dispose();

        SelectedThemeCymaticIndex.Dispose();

		BankEditMode.Dispose();

		Repository.Dispose();
	}
}
