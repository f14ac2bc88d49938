using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Setup;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Threading;
using UnityEngine;
using SequencerSetting = Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Sequencer;

namespace Galvetix.Welnotra.Presentation.Components.Sequencer
{
    /// <summary>
    /// Sounds the played chord: the voicing as one (strummed) chord, or, with the sequencer on,
    /// one note of the sequencer's order on each metronome tick. A new chord or a stop releases
    /// what sounds, but for the common tones that the chord's setting sustains; the chord's bass
    /// is released sooner when its own sustain says so.
    /// </summary>
    public class ChordPlayer : PersistentGameObjectSingleton<ChordPlayer>
    {
        /// <summary>
        /// Guards the sounding notes and the sequence, which metronome ticks reach off the main
        /// thread.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Each sounding note with the number of its latest strike, so a timed release does not
        /// end a later strike of the same note.
        /// </summary>
        private readonly Dictionary<int, int> _sounding = new Dictionary<int, int>();

        private int _strikes;
        private Voicing _played;
        private Coroutine _strum;
        private SequencerSetting _sequencer;
        private List<int> _sequenceMidi;
        private IEnumerator<int> _sequence;

        private void Start()
        {
            App.Cells.Db.Cells.Sequencer.Subscribe(OnSequencerChanged, true);
            App.Cells.PDb.Cells.DAWSyncDevice.Subscribe(OnSequencerChanged);
            App.Cells.Audio.Cells.State.Subscribe(OnAudioStateChanged, true);
            Metronome.Instance.tick.AddListener(OnTick);
        }

        private void OnDestroy()
        {
            App.Cells.Db.Cells.Sequencer.Unsubscribe(OnSequencerChanged);
            App.Cells.PDb.Cells.DAWSyncDevice.Unsubscribe(OnSequencerChanged);
            App.Cells.Audio.Cells.State.Unsubscribe(OnAudioStateChanged);
            if (Metronome.Instance != null) Metronome.Instance.tick.RemoveListener(OnTick);
            ReleaseAll();
        }

        /// <summary>
        /// The metronome ticks at the sequencer's rate, from its own thread or from the DAW's
        /// clock, only while the sequencer is on.
        /// </summary>
        private void OnSequencerChanged()
        {
            var sequencer = _sequencer = App.Cells.Db.Cells.Sequencer.Value.Value;
            var metronome = Metronome.Instance;
            metronome.BPM = sequencer.BPM;
            metronome.Subdivisions = sequencer.SubdivisionValue;
            metronome.ClockPulsesPerBeat = sequencer.PulsesPerBeat;
            metronome.SwingRatio = sequencer.Swing / 100f;
            metronome.DeviationSeconds = sequencer.Deviation / 1000f;
            metronome.DawSyncDevice = App.Cells.PDb.Cells.DAWSyncDevice.Value;
            metronome.ContinuePlayingWhenNotReceivingClock = sequencer.Enabled && sequencer.ContinuePlaying;
            metronome.Enabled = sequencer.Enabled;
            metronome.UseTickerThread = sequencer.Enabled && !sequencer.DAWSync;
        }

        private void OnAudioStateChanged()
        {
            var state = App.Cells.Audio.Cells.State.Value;
            if (ReferenceEquals(state.Played, _played)) return;
            _played = state.Played;

            if (_strum != null) StopCoroutine(_strum);
            _strum = null;
            lock (_lock) _sequence = null;

            if (_played == null || _sequencer.Enabled)
            {
                ReleaseAll();
                if (_played == null) return;

                lock (_lock)
                {
                    _sequenceMidi = _played.Where(v => _sequencer.IncludeBass || !v.Bass).Select(v => v.Midi).ToList();
                    _sequence = _sequencer.Algorithm.GenerateSequence(_sequenceMidi, _sequencer.IncludeBass).GetEnumerator();
                }

                // The first note sounds at once, and the swell starts with the chord.
                Metronome.Instance.Reset();
                return;
            }

            // Common tones sustained by the new chord's setting sound on; the bass only when it
            // is included.
            var common = state.LastPlayedCymatic.Setting.SustainCommonTones.Value;
            List<int> kept;
            lock (_lock)
                kept = common.Enabled
                    ? _played.Where(v => (common.IncludeBass || !v.Bass) && _sounding.ContainsKey(v.Midi)).Select(v => v.Midi).ToList()
                    : new List<int>();
            ReleaseAll(kept);

            _strum = StartCoroutine(StrikeChord(_played.Select(v => v.Midi).Except(kept).ToList(),
                _played.Bass.Select(v => v.Midi).ToList(), state.LastPlayedCymatic.Setting.Bass.Value.Sustain));
        }

        private IEnumerator StrikeChord(List<int> notes, List<int> bass, int bassSustain)
        {
            var strum = App.Cells.Db.Cells.Strum.Value.Value;
            foreach (var midi in notes)
            {
                var strike = Strike(midi);
                if (bass.Contains(midi)) ReleaseAfter(midi, strike, bassSustain);
                if (strum.Enabled) yield return new WaitForSeconds(strum.StrumSpeedMS / 1000f);
            }

            _strum = null;
        }

        /// <summary>
        /// Sounds the next note of the sequence; at its end the sequence starts again when it
        /// loops. A rest sounds nothing, and a note sounds for the sequencer's sustain.
        /// </summary>
        private void OnTick()
        {
            lock (_lock)
            {
                if (_sequence == null) return;
                var sequencer = _sequencer;
                if (!_sequence.MoveNext())
                {
                    _sequence = sequencer.Loop
                        ? sequencer.Algorithm.GenerateSequence(_sequenceMidi, sequencer.IncludeBass).GetEnumerator()
                        : null;
                    if (_sequence == null || !_sequence.MoveNext())
                    {
                        _sequence = null;
                        return;
                    }
                }

                var midi = _sequence.Current;
                if (midi == SequencerSetting.BlankMidi) return;
                ReleaseAfter(midi, Strike(midi), sequencer.Sustain);
            }
        }

        /// <summary>
        /// A sustain (the sequencer's or the bass's, as their windows show it) is a percentage of
        /// a tick; 0 is infinite, and the note sounds until the chord ends.
        /// </summary>
        private void ReleaseAfter(int midi, int strike, int sustain)
        {
            if (sustain <= 0) return;
            var ms = (int)(Metronome.Instance.MillisecondsBetweenNotes() * sustain / 100f);
            Task.Delay(ms).ContinueWith(_ => Release(midi, strike));
        }

        private int Strike(int midi)
        {
            lock (_lock)
            {
                if (_sounding.ContainsKey(midi)) Midi.NoteOff(midi);
                _sounding[midi] = ++_strikes;
                Midi.NoteOn(midi, Velocity());
                return _strikes;
            }
        }

        private void Release(int midi, int strike)
        {
            lock (_lock)
            {
                if (!_sounding.TryGetValue(midi, out var latest) || latest != strike) return;
                _sounding.Remove(midi);
                Midi.NoteOff(midi);
            }
        }

        private void ReleaseAll(ICollection<int> except = null)
        {
            lock (_lock)
            {
                foreach (var midi in _sounding.Keys.ToList())
                {
                    if (except != null && except.Contains(midi)) continue;
                    _sounding.Remove(midi);
                    Midi.NoteOff(midi);
                }
            }
        }

        /// <summary>
        /// The dynamics' velocity, moved along the swell's sine wave (Depth over Length beats from
        /// Position degrees, as the dynamics menu draws it) and by a random deviation.
        /// </summary>
        private static int Velocity()
        {
            var dynamics = App.Cells.Db.Cells.Dynamics.Value.Value;
            float velocity = dynamics.Velocity;
            if (dynamics.SwellEnabled)
            {
                var duration = 60f / App.Cells.Db.Cells.SequencerBPM.Value * dynamics.Length;
                var offset = Metronome.Instance.SecondsSinceStart % duration / duration;
                velocity += dynamics.Depth * Mathf.Sin(2f * Mathf.PI * (offset + dynamics.Position / 360f));
            }

            velocity += ThreadSafeRandom.Next(-dynamics.Deviation, dynamics.Deviation + 1);
            return MathE.Clamp(Mathf.RoundToInt(velocity), 1, 127);
        }
    }
}
