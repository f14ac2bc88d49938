/*
 * Checks that CymaticActions.Instance.Play selects a cymatic and, through a PlayAction on the
 * audio store's dispatch cell, plays the voicing VoicingGenerator gives for that action's
 * settings, leading the second play's voicing from the first. A StopAction then ends playing but
 * keeps the last voicing. A cymatic with a blank scale is selected and recorded as an attempt but
 * not played. Generated recomputes the expected voicing from a recorded action, so the test fixes
 * no MIDI numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Store;
using Xunit;

namespace Welnotra.Tests.App
{
    public class CymaticActionsTests : DataFolderTest
    {
        /// <summary>
        /// The previous voicing, or null when there is none, is what the generator leads from.
        /// </summary>
        private static IEnumerable<int> Generated(PlayAction action, Voicing previous) =>
            VoicingGenerator.Generate(action.VoiceLead, action.VoiceLeadMode, action.Cymatic, action.Cymatic.Setting,
                action.Cymatic.Setting.VoiceLeadEnabled, action.Key, previous).Value.Voicing.MidiValues;

        [Fact]
        public void PlaySelectsTheCymaticPlaysItsVoicingLeadsTheNextFromItAndStopEndsIt()
        {
            SceneHelpers.Begin();
            var actions = new List<IAction>();
            // Every value dispatched is recorded in order: the two PlayActions, then the
            // StopAction, which is why three are counted at the end.
            Audio.Cells.ActionToDispatch.Subscribe(() => actions.Add(Audio.Cells.ActionToDispatch.Value));
            var (cymatic, next) = (SceneHelpers.Chord(0), SceneHelpers.Chord(3));
            DbUtils.UpdateDb(r =>
            {
                foreach (var c in new[] { cymatic, next })
                {
                    // Voice leading must be on for both cymatics so the second voicing depends on
                    // the first; the check that it differs from an unled voicing needs that.
                    var voiceLead = r.Cymatics[c.CymaticId].Setting.VoiceLeadEnabled;
                    voiceLead.Follow = false;
                    voiceLead.Value = true;
                }
            });

            CymaticActions.Instance.Play(cymatic);
            var first = Audio.Cells.State.Value;
            Assert.Equal(cymatic.CymaticId, PDb.Cells.LastSelectedCymatic.Value.CymaticId);
            Assert.Equal(cymatic.CymaticId, first.LastPlayedCymatic.CymaticId);
            Assert.Equal(Generated((PlayAction)actions[0], null), first.Played.MidiValues);

            CymaticActions.Instance.Play(next);
            var second = Audio.Cells.State.Value;
            // Each play advances StateId by exactly one.
            Assert.Equal(first.StateId + 1, second.StateId);
            Assert.Equal(Generated((PlayAction)actions[1], first.Played), second.Played.MidiValues);
            // Shows the second voicing was led from the first rather than generated as if nothing
            // came before.
            Assert.NotEqual(Generated((PlayAction)actions[1], null), second.Played.MidiValues);

            Audio.Cells.ActionToDispatch.Update(new StopAction());
            Assert.False(Audio.Cells.State.Value.Playing);
            // Stopping keeps the second voicing, the same instance, as LastPlayed.
            Assert.Same(second.Played, Audio.Cells.State.Value.LastPlayed);
            Assert.Equal(3, actions.Count);
        }

        [Fact]
        public void ABlankCymaticIsOnlySelectedAndNotPlayed()
        {
            SceneHelpers.Begin();
            var cymatic = DbUtils.ActiveRepository.ActivePalette.Banks.First().Cymatics.First();
            // A blank scale leaves Play nothing to sound.
            cymatic.Scale = Scale.blank;

            CymaticActions.Instance.Play(cymatic);

            Assert.False(Audio.Cells.State.Value.Playing);
            // The attempt is still recorded on the active layer though nothing plays.
            Assert.Equal(cymatic.CymaticId, PDb.Cells.ActiveLayer.Value.LastSetAttemptId);
        }
    }
}
