/*
 * Immutable audio store state: Reduce maps each action to a new AudioState and leaves the current
 * instance untouched. Play runs the voicing generator, passing the previous voicing as voice-lead
 * context unless a reset is pending. On success it stores one voicing as generated, played and
 * last played. Stop clears the played voicing, so Playing becomes false. Equality compares every
 * property except GeneratedResult.
 */
using System;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.FunctionalExtensions;
using Galvetix.Welnotra.Store;
using MoreLinq.Extensions;
using static Galvetix.Welnotra.Domain.VoicingGenerator.VoicingGenerator;
using static Galvetix.Welnotra.FunctionalExtensions.ResultExtensions;

namespace Galvetix.Welnotra.App.Stores.Audio.States {
    public class AudioState : IState, IEquatable<AudioState>
    {
        public Voicing Generated { get; }

        public Voicing LastPlayed { get; }

        public Voicing Played { get; }

        public FinalVoicingGeneratorResult? GeneratedResult { get; }

        /// <summary>
        /// Only Stop sets Played back to null.
        /// </summary>
        public bool Playing => Played != null;

        public Cymatic LastPlayedCymatic { get; }

        /// <summary>
        /// Rises by one with each successful Play; every other transition copies it unchanged.
        /// </summary>
        public int StateId { get; }
        /// <summary>
        /// When true, the next Play generates with no previous voicing as context; a successful
        /// Play sets it back to false.
        /// </summary>
        public bool ResetVoiceLead { get; }

        /// <summary>
        /// Starting state: nothing generated or played, id 0, no reset pending.
        /// </summary>
        public AudioState()
            : this(null, null, null, null, null, 0, false) { }

        public AudioState(FinalVoicingGeneratorResult? generatedResult,
            Voicing generated,
            Voicing played,
            Voicing lastPlayed,
            Cymatic lastPlayedCymatic,
            int stateId,
            bool resetVoiceLead) {
            GeneratedResult = generatedResult;
            Played = played;
            LastPlayed = lastPlayed;
            LastPlayedCymatic = lastPlayedCymatic;
            StateId = stateId;
            Generated = generated;
            ResetVoiceLead = resetVoiceLead;
        }

        public bool Equals(AudioState other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Equals(Generated, other.Generated)
                   && Equals(LastPlayed, other.LastPlayed)
                   && Equals(Played, other.Played)
                   && Equals(LastPlayedCymatic, other.LastPlayedCymatic)
                   && StateId == other.StateId
                   && ResetVoiceLead == other.ResetVoiceLead;
        }

        /// <summary>
        /// Any action not listed returns this same instance.
        /// </summary>
        public IState Reduce(IAction action) =>
            action is PlayAction playAction ? Play(playAction) :
            action is StopAction ? Stop(null) :
            action is ResetVoiceLeadAction ? HandleResetVoiceLead() :
            action is StopAndResetVoiceLeadAction ? StopAndResetVoiceLead() : this;        

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((AudioState)obj);
        }

        public override int GetHashCode() {
            // The repeated multiply by 397 can overflow; unchecked makes it wrap rather than
            // throw.
            unchecked {
                var hashCode = Generated != null ? Generated.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (LastPlayed != null ? LastPlayed.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Played != null ? Played.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (LastPlayedCymatic != null ? LastPlayedCymatic.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ StateId;
                hashCode = (hashCode * 397) ^ ResetVoiceLead.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// The lambda turns the generator result into the next state.
        /// </summary>
        public AudioState Play(PlayAction action)
            => Generate(action.VoiceLead, action.VoiceLeadMode, action.Cymatic,
                    action.Cymatic.Setting, action.Cymatic.Setting.VoiceLeadEnabled, action.Key,
                    ResetVoiceLead ? null : LastPlayed)
                .Return(result => {
                    // A failed generation returns this same instance, so StateId does not advance.
                    if (result.IsFailure) {
                        return this;
                    }

                    var voicing = result.Value.Voicing;
                    // For example, StateId 4 becomes 5 and any pending reset is cleared.
                    return new AudioState(result.Value, voicing, voicing, voicing,
                        action.Cymatic, StateId + 1, false);
                });


        private AudioState HandleResetVoiceLead() =>
            new AudioState(GeneratedResult, Generated, Played, LastPlayed, LastPlayedCymatic, StateId, true);

        /// <summary>
        /// LastPlayed takes the current Played value, so stopping while already stopped sets
        /// LastPlayed to null as well.
        /// </summary>
        private AudioState Stop(Voicing generated)
            => new AudioState(null, generated, null, Played, LastPlayedCymatic, StateId, ResetVoiceLead);

        /// <summary>
        /// HandleResetVoiceLead sets the flag. The first Stop moves Played into LastPlayed. The
        /// second Stop sees Played as null, so LastPlayed also becomes null. The result holds no
        /// voicings and has ResetVoiceLead true.
        /// </summary>
        private IState StopAndResetVoiceLead() => HandleResetVoiceLead().Stop(null).Stop(null);

    }
}
