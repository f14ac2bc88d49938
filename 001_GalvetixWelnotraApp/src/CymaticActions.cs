/*
 * Plays cymatics and tracks which expression each cymatic should use on its next play. A derived
 * cell joins the audio state, the active expression and the repository, and MapCymaticExpressions
 * rebuilds the id-to-expression map whenever any of them changes. Play reads that map inside a
 * CellTree transaction, applies the next expression to both the active repository and the cell's
 * repository, builds a PlayAction and hands it on for dispatch. Initialize must run before
 * Instance is used.
 */
using Galvetix.Welnotra.App.Events;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AudioState = Galvetix.Welnotra.App.Stores.Audio.States.AudioState;
using PlayAction = Galvetix.Welnotra.App.Stores.Audio.Actions.PlayAction;
using StopAction = Galvetix.Welnotra.App.Stores.Audio.Actions.StopAction;

namespace Galvetix.Welnotra.App
{
    public class CymaticActions
    {
        /// <summary>
        /// Null until Initialize runs; later Initialize calls keep the first instance.
        /// </summary>
        public static CymaticActions Instance { get; private set; }

        private readonly Dictionary<CymaticId, ExpressionData> _prevExpressionData
            = new(); // Compare to current to determine whether the expression data changes.

        /// <summary>
        /// Maps each cymatic id to the expression index the next Play will activate.
        /// </summary>
        public Cell<Dictionary<CymaticId, int>> CymaticNextExpressions { get; }

        private CymaticActions()
        {
            CymaticNextExpressions =
                Cells.Audio.Cells.State
                    .Join(
                        Cells.PDb.Cells.ActiveExpression,
                        Cells.Db.Cells.Repository,
                        MapCymaticExpressions
                    );
        }

        public static void Initialize()
        {
            Instance ??= new CymaticActions();
        }

        /// <summary>
        /// A null value is ignored. A cymatic with a blank scale only becomes the active layer, and
        /// raises BlankCymaticClickedEvent in bank edit mode; it produces no PlayAction.
        /// </summary>
        public void Play(Cymatic cymaticValue)
        {
            if (cymaticValue == null)
            {
                return;
            }

            if (cymaticValue.Scale == Scale.blank)
            {
                Cells.PDb.UpdateActiveLayer(layer => layer.SetLayer(Layer.Cymatic, cymaticValue.CymaticId));

                if (Cells.PDb.Cells.BankEditMode.Value)
                {
                    BlankCymaticClickedEvent.Dispatch();
                }

                return;
            }

            var transactor = Services.Get<CellTree>();

            // All cell updates below run as one transaction.
            transactor.Transact(() =>
            {
                Cells.PDb.UpdateActiveLayerTransaction(layer => layer.SetSelectedEntryId(cymaticValue.CymaticId));

                // The active repository object and the Db repository cell hold separate objects,
                // so both get the new expression below to stay in step.
                var cymatic = DbUtils.ActiveRepository.Cymatics[cymaticValue.CymaticId];
                var cymaticCellValue = Cells.Db.Cells.Repository.Value.Cymatics[cymaticValue.CymaticId];

                // A Locked sort order keeps the current expression instead of advancing.
                if (cymatic.ExpressionData.SortOrder != SortOrder.Locked &&
                    CymaticNextExpressions.Value.TryGetValue(cymatic.CymaticId, out var nextExpression))
                {
                    cymatic.SetActiveExpression(nextExpression);
                    cymaticCellValue.SetActiveExpression(nextExpression);
                    Cells.PDb.Cells.ActiveExpression.UpdateTransaction(nextExpression);
                }

                var action = new PlayAction(
                    Cells.Db.Cells.VoiceLead.Value.Value,
                    Cells.PDb.Cells.VoiceLeadDirection.Value,
                    cymatic,
                    Cells.Db.Cells.Key.Value,
                    Cells.Db.Cells.Sustain.Value);

                // GeneratedResult may be absent; then both flags below are false and no range
                // alert is shown.
                var resultOptional = DbUtils.Audio.AudioState.Play(action).GeneratedResult;

                if (resultOptional is { } result)
                {
                    if (!result.InsideRange)
                    {
                        PianoAlert.Instance?.ShowAlert("Unable To Find Lead Inside Range");
                    }
                }

                var reversed = resultOptional is { Reversed: true };
                var filteredLIL = resultOptional is { FilteredLIL: true };

                // A reversed result flips the voice-lead direction. A low-interval-limit result
                // instead sets it from the mode: false for SimilarDown or ObliqueDown, true otherwise.
                if (reversed)
                {
                    Cells.PDb.Cells.VoiceLeadReversed.ToggleTransaction();
                }
                else if (filteredLIL)
                {
                    Cells.PDb.Cells.VoiceLeadReversed.UpdateTransaction(
                        Cells.Db.Cells.VoiceLeadMode.Value is not (VoiceLeadMode.SimilarDown or VoiceLeadMode.ObliqueDown));

                    PianoAlert.Instance?.ShowAlert("Low Interval Limit Avoided");
                }

                // Set last, after any direction change, so the queued action follows the
                // voice-lead updates in the same transaction.
                Cells.Audio.Cells.ActionToDispatch.UpdateTransaction(action);
            });
        }

        /// <summary>
        /// Checks in order: changed expression data, then a changed audio state, and otherwise
        /// keeps the previous mapping or the default. Each cymatic gets exactly one entry.
        /// </summary>
        private Dictionary<CymaticId, int> MapCymaticExpressions(AudioState audioState, int a, Repository rep)
        {
            var nextDict = new Dictionary<CymaticId, int>(rep.Cymatics.Count);

            // While the property is still unassigned there is no previous map to compare against,
            // so every cymatic starts at its default expression.
            if (CymaticNextExpressions == null)
            {
                foreach (var cymatic in rep.Cymatics.Values)
                {
                    nextDict[cymatic.CymaticId] = cymatic.GetDefaultExpression();
                }

                return nextDict;
            }

            foreach (var cymatic in rep.Cymatics.Values)
            {
                // Read fresh each loop, but it holds the same previous audio state for every
                // cymatic.
                var prevAudioState = Cells.Audio.Cells.State.PrevValue;

                var previousExpressionData = _prevExpressionData.TryGetValue(
                    cymatic.CymaticId,
                    out var expressionData)
                    ? expressionData
                    : null;
                var currentExpressionData = cymatic.ExpressionData;
                var currentExpression = CymaticNextExpressions.Value.TryGetValue(
                    cymatic.CymaticId,
                    out var nextExpressionValue)
                    ? nextExpressionValue
                    : cymatic.GetDefaultExpression();

                var isLastPlayedCymatic =
                    cymatic.Id.Equals(DbUtils.Audio.AudioState.LastPlayedCymatic?.Id);

                if (!currentExpressionData.Equals(previousExpressionData))
                {
                    // Stored as a copy so later in-place edits to the cymatic's data still
                    // register as a change.
                    _prevExpressionData[cymatic.CymaticId] = new ExpressionData(currentExpressionData);

                    // Reset-on-first-play sends every cymatic other than the last played back to
                    // its default.
                    if (currentExpressionData.ResetOnFirstPlay && !isLastPlayedCymatic)
                    {
                        nextDict[cymatic.CymaticId] = cymatic.GetDefaultExpression();
                        continue;
                    }

                    // Advances only when the cymatic already sits on the expression the map held
                    // for it; otherwise it falls through to the audio-state checks.
                    if (cymatic.ActiveExpression == currentExpression)
                    {
                        nextDict[cymatic.CymaticId] = cymatic.CalculateNextExpression();
                        continue;
                    }
                }

                if (!audioState.Equals(prevAudioState))
                {
                    // While playing, only the last played cymatic advances.
                    if (audioState.Playing && isLastPlayedCymatic)
                    {
                        nextDict[cymatic.CymaticId] = cymatic.CalculateNextExpression();
                        continue;
                    }
                    else if (!audioState.Playing ||
                             currentExpressionData.ResetOnFirstPlay && !isLastPlayedCymatic)
                    {
                        nextDict[cymatic.CymaticId] = cymatic.GetDefaultExpression();
                        continue;
                    }
                }

                // Nothing relevant changed, so the earlier mapping carries over, or the default if
                // this cymatic is new.
                if (CymaticNextExpressions.Value.TryGetValue(cymatic.CymaticId, out var nextExpression))
                {
                    nextDict[cymatic.CymaticId] = nextExpression;
                }
                else
                {
                    nextDict[cymatic.CymaticId] = cymatic.GetDefaultExpression();
                }
            }

            return nextDict;
        }

        /// <summary>
        /// Releases the derived cell when the instance is garbage collected.
        /// </summary>
        ~CymaticActions()
        {
            CymaticNextExpressions.Dispose();
        }
    }
}
