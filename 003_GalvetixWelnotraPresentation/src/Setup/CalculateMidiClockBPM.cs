using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Galvetix.Welnotra.Presentation.Setup {
/// <summary>
/// Measures the tempo of an incoming MIDI clock, which sends 24 pulses per quarter note, from the
/// average gap over the last quarter note of pulses.
/// </summary>
public static class CalculateMidiClockBPM {
  private const int PulsesPerQuarterNote = 24;

  /// <summary>
  /// Stopwatch ticks between the latest pulses, oldest first; also the lock for all state.
  /// </summary>
  private static readonly Queue<long> _gaps = new Queue<long>();
  private static long _lastPulse = -1;
  private static int _bpm = Metronome.DefaultBPM;

  /// <summary>
  /// Forgets the pulses so far, e.g. after the clock stopped; the last tempo is kept until a new
  /// gap is measured.
  /// </summary>
  public static void Reset() {
    lock (_gaps) {
      _gaps.Clear();
      _lastPulse = -1;
    }
  }

  /// <summary>
  /// Records a pulse and returns the tempo in BPM; the first pulse after a reset returns the last
  /// tempo.
  /// </summary>
  public static int OnMidiClockMessageReceived() {
    var now = Stopwatch.GetTimestamp();
    lock (_gaps) {
      if (_lastPulse >= 0) {
        _gaps.Enqueue(now - _lastPulse);
        if (_gaps.Count > PulsesPerQuarterNote) _gaps.Dequeue();
        var secondsPerPulse = _gaps.Average() / Stopwatch.Frequency;
        // Gaps that average 0 ticks give no tempo, so the last one is kept.
        if (secondsPerPulse > 0) _bpm = (int) Math.Round(60 / (secondsPerPulse * PulsesPerQuarterNote));
      }

      _lastPulse = now;
      return _bpm;
    }
  }
}
}
