/*
 * Builds reactive cells from the repository's cymatic record for this id, covering index,
 * rotation, chosen expression, key-dependent letter, degree and solfege, then prefix, title and
 * color, and pushes them onto one button image and a title text. The enharmonic letter picks a
 * button index, and that index selects both the layout item and the image this cymatic drives. One
 * subscription re-places the item when rotation or button index changes. Another refreshes the
 * button when edit mode, expression, title, color or audio state changes. ReleaseResources
 * disposes both subscription streams before the cells they watch.
 */
#nullable enable
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Store;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.StateManagement.CellStructure.Interface;
using Galvetix.Welnotra.Utils;
using Db = Galvetix.Welnotra.App.Cells.Db;
using PDb = Galvetix.Welnotra.App.Cells.PDb;
using Quality = Galvetix.Welnotra.Domain.DataStructs.Quality;
using Scale = Galvetix.Welnotra.Domain.DataStructs.Scale;

namespace Galvetix.Welnotra.Presentation.Components.Cymatics
{
    using Audio = Galvetix.Welnotra.App.Cells.Audio;
    public class CymaticData : MyDisposable
    {
        public CymaticId CymaticId { get; }
        private CymaticTitle Title { get; }
        private readonly Cell<Cymatic?> _cymatic;
        private readonly Cell<int> _cymaticIndex;
        private readonly Cell<int> _cymaticRotation;
        private readonly Cell<int> _nextExpression;
        private readonly Cell<Expression?> _expression;
        private readonly IReadOnlyList<Transform> _layoutItems;
        private readonly IReadOnlyList<ICymaticImage> _cymaticImages;
        private readonly Cell<Letter> _enharmonic;
        private readonly Cell<Degree> _degree;
        private readonly Cell<Solfege> _solfege;
        private readonly Cell<string?> _prefix;
        private readonly Cell<int> _buttonIndex;
        private readonly Cell<string?> _title;
        private readonly Cell<Color> _color;
        private readonly Stream _rotationChanged;
        private readonly Stream _updateCymaticButton;
        private ExpressionData? _prevExpressionData;
        private AudioState? _prevAudioState;

        public CymaticData(
            CymaticId cymaticId,
            IReadOnlyList<Transform> layoutItems,
            IReadOnlyList<ICymaticImage> cymaticImages,
            CymaticTitle title
        )
        {
            CymaticId = cymaticId;
            _layoutItems = layoutItems;
            _cymaticImages = cymaticImages;
            Title = title;

            _cymatic = Db.Cells.Repository
                .Map(rep => rep.Find<Cymatic>(CymaticId));

            _cymaticIndex = _cymatic
                .Map(c => c?.Index ?? 0);

            _cymaticRotation = _cymatic
                .Map(c => c?.RotatedIndex ?? 0);

            // Resolves which expression to show. A missing cymatic gives 0. Otherwise the stored
            // entry for this cymatic id is used, and the cymatic's default expression is the
            // fallback when there is no entry.
            _nextExpression = CymaticActions.Instance.CymaticNextExpressions
                .Join(_cymatic, (e, c) =>
                    c == null ? 0 :
                    e.TryGetValue(c.CymaticId, out var res) ? res :
                    c.GetDefaultExpression()
                );
            
            // An index past the end of the list falls back to ActiveExpression. For example, 5
            // with three expressions uses ActiveExpression, while 1 uses the second entry. A null
            // cymatic yields a null expression.
            _expression = _nextExpression
                .Join(_cymatic, (nextExpression, c) =>
                    c?.Expressions[nextExpression < c.Expressions.Count ? nextExpression : c.ActiveExpression]
                );

            // These three cells recompute when either the cymatic or the key changes, and they use
            // neutral values (0 or Do) while no cymatic is found.
            _enharmonic = _cymatic
                .Join(Db.Cells.Key, (c, key) =>
                    c?.EnharmonicPrefix(key) ?? 0
                );
            
            _degree = _cymatic
                .Join(Db.Cells.Key, (c, key) =>
                    c?.EnharmonicDegree(key) ?? 0
                );
            
            _solfege = _cymatic
                .Join(Db.Cells.Key, (c, key) =>
                    c?.EnharmonicSolfege(key) ?? Solfege.Do
                );

            _prefix = _cymatic
                .Join(_enharmonic, _degree, _solfege, MapPrefix);

            // This index is used to choose an entry in both _layoutItems and _cymaticImages, so
            // both lists must have an entry at every index it can return.
            _buttonIndex = _enharmonic
                .Map(Data.IndexOfCommonEquivalent);

            _title = _prefix.Join(_expression, MapTitle);

            _color = Db.Cells.ActiveTheme
                .Join(_buttonIndex, _expression, MapColor);

            // Moves the layout item and reassigns pointer handlers whenever either the rotation or
            // the button index changes.
            _rotationChanged = CellExtensions.SubscribeAll(ButtonIndexChanged, true, _cymaticRotation, _buttonIndex);

            _updateCymaticButton = CellExtensions.SubscribeAll(
                UpdateCymaticButton,
                true,
                new IStream[]
                {
                    PDb.Cells.BankEditMode,
                    _buttonIndex,
                    _expression,
                    _title,
                    _color,
                    Audio.Cells.State
                });

            _cymatic.Subscribe(OnCymaticChanged, true);
            PDb.Cells.LastSelectedCymatic.Subscribe(LastSelectedCymaticChanged, true);
            
            // The vibing state is seeded here only when audio is already playing this cymatic.
            // Later changes come through UpdateCymaticButton.
            AudioState audioState = Audio.Cells.State.Value;
            if (audioState.Playing && 
                CymaticId.Equals(audioState.LastPlayedCymatic?.CymaticId))
            {
                _cymaticImages[_buttonIndex.Value].Vibing = true;
            }
        }

        /// <summary>
        /// The subscription streams are disposed first, then the derived cells, and the source
        /// _cymatic cell last.
        /// </summary>
        protected override void ReleaseResources()
        {
            _rotationChanged.Dispose();
            _cymaticRotation.Dispose();
            _updateCymaticButton.Dispose();
            _color.Dispose();
            _title.Dispose();
            _buttonIndex.Dispose();
            _prefix.Dispose();
            _degree.Dispose();
            _solfege.Dispose();
            _enharmonic.Dispose();
            _expression.Dispose();
            _nextExpression.Dispose();
            _cymaticIndex.Dispose();
            _cymatic.Dispose();
            
            PDb.Cells.LastSelectedCymatic.Unsubscribe(LastSelectedCymaticChanged);
        }

        /// <summary>
        /// The title text is switched to Overflow only once a cymatic exists, so a missing record
        /// leaves the mode as it was.
        /// </summary>
        void OnCymaticChanged()
        {
            if (_cymatic.Value == null)
            {
                return;
            }

            Title.title.overflowMode = TextOverflowModes.Overflow;
        }

        /// <summary>
        /// The button is selected only when the cymatic exists and its CymaticId matches the last
        /// selected one. A null selection clears the flag.
        /// </summary>
        void LastSelectedCymaticChanged()
        {
            _cymaticImages[_buttonIndex.Value].Selected =
                _cymatic.Value != null && _cymatic.Value.CymaticId.Equals(PDb.Cells.LastSelectedCymatic.Value?.CymaticId);
        }

        /// <summary>
        /// A StopAction is dispatched only while audio is playing, so releasing the pointer when
        /// idle does nothing.
        /// </summary>
        static void Stop()
        {
            if (DbUtils.Audio.AudioState.Playing)
            {
                Audio.Cells.ActionToDispatch.Update(new StopAction());
            }
        }

        /// <summary>
        /// The null-forgiving operator assumes the cymatic has been loaded by the time the pointer
        /// goes down.
        /// </summary>
        void Play()
        {
            CymaticActions.Instance.Play(_cymatic.Value!);
        }

        /// <summary>
        /// Reads _expression.Value for the blank check. A null expression compares unequal to
        /// blank, so it still gets the theme color at the button index, while a blank scale gets
        /// gray.
        /// </summary>
        private Color MapColor(
            Theme theme,
            int index,
            Expression? expression)
        {
            return _expression.Value?.Scale != Scale.blank ? theme[index].ToColor() : Color.gray;
        }

        /// <summary>
        /// The chord-prefix setting chooses the letter name, the numeral name or the solfege name.
        /// A null cymatic or any other setting gives an empty string.
        /// </summary>
        private static string MapPrefix(
            Cymatic? cymatic,
            Letter enharmonic,
            Degree degree,
            Solfege solfege
        )
        {
            return cymatic?.Setting.ChordPrefix.Value switch
            {
                ChordPrefix.Letter => enharmonic.Name(),
                ChordPrefix.Numeral => degree.Name(),
                ChordPrefix.Solfege => solfege.Name(),
                _ => string.Empty
            };
        }

        /// <summary>
        /// A null or blank expression gives an empty title. Otherwise the title is the prefix
        /// followed by the quality name derived from the scale, chord and avoid settings.
        /// </summary>
        private static string MapTitle(string prefix, Expression? expression)
        {
            if (expression == null || expression.Scale == Scale.blank)
            {
                return "";
            }
            
            Quality quality = VoicingConverter.ToChordQuality(
                expression.Scale,
                expression.Setting.Chord,
                expression.Setting.SmartChord.Value.Avoid);
            return prefix + quality.Name();
        }
        
        /// <summary>
        /// A blank button stays visible only in bank edit mode. Vibing is on only while audio plays
        /// and the last played cymatic has this cymatic's Id.
        /// </summary>
        void UpdateCymaticButton()
        {
            AudioState audioState = Audio.Cells.State.Value;
            bool blank = _expression.Value?.Scale == Scale.blank;
            bool bankEditMode = PDb.Cells.BankEditMode.Value;

            ICymaticImage button = _cymaticImages[_buttonIndex.Value];
            Title.title.text = _title.Value;
            button.Color = _color.Value;
            button.CymaticId = CymaticId;
            button.Blank = blank;
            button.Visible = !blank || bankEditMode;

            // Equals on the two Ids treats two nulls as equal, so with no cymatic and nothing
            // played the button is not different. It only vibes if Playing is also true.
            bool isDifferent = !Equals(_cymatic.Value?.Id, audioState.LastPlayedCymatic?.Id);
            if (isDifferent || audioState.Playing == false)
            {
                button.Vibing = false;
            }
            else if (audioState.Playing)
            {
                button.Vibing = true;
            }
        }
        
        /// <summary>
        /// The sibling index is offset by two from the rotation, so rotation 0 places the item at
        /// index 2. The title layout is moved to the same index as the item.
        /// </summary>
        private void ButtonIndexChanged()
        {
            Transform item = _layoutItems[_buttonIndex.Value];
            ICymaticImage image = _cymaticImages[_buttonIndex.Value];
            
            item.SetSiblingIndex(_cymaticRotation.Value + 2);
            Title.layout.SetSiblingIndex(_cymaticRotation.Value + 2);

            // Pressing the image starts playback and releasing it stops playback. The handlers are
            // replaced each time the button index changes.
            image.PointerDown = Play;
            image.PointerUp = Stop;
        }
    }
}
