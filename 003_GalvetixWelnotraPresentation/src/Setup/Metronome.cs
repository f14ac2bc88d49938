/*
 * Produces `tick` events at a steady, swung and slightly randomised rate, in one of two modes. The
 * first mode uses its own background thread timed by `Stopwatch`; the second follows MIDI clock
 * pulses from the input device named by `DawSyncDevice`. In thread mode, `CalculateNextTick`
 * places `NextTick` on a beat grid anchored at `StartedAtTick`, and `Ticker` sleeps until that
 * time, advances `SwingBeat`, recomputes and fires `tick` on its own thread. In clock mode,
 * `OnMidiInput` counts pulses, estimates `_clockBPM` and fires `tick` when a swing-dependent pulse
 * target is reached. `Update` starts the thread as a fallback when clock pulses stop and
 * `ContinuePlayingWhenNotReceivingClock` is set.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Commons.Music.Midi;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Utils.Threading;
using Juce4Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using MathE = Galvetix.Welnotra.Utils.MathE.MathE;

namespace Galvetix.Welnotra.Presentation.Setup {
public class Metronome : PersistentGameObjectSingleton<Metronome> {
  public const int DefaultBPM = 120;
  public const float DefaultSubdivisions = 3;
  public const float DefaultOffset = 0f;

  public UnityEvent tick = new UnityEvent();
  public UnityEvent<int> bpmChanged = new UnityEvent<int>();

  private int _bpm = DefaultBPM;
  private int _clockBPM = DefaultBPM;
  private int _clockCount;
  private int _clockPulsesPerBeat;
  private bool _deviationReset = true;
  private bool _enabled;
  private long _lastClockReceived;

  private long _prevBeatsSinceStart;
  private bool _reset;
  private bool _running;

  private float _subdivisions = DefaultSubdivisions;
  private float _swingRatio;
  private Thread _tickerThread;
  private bool _useTickerThread;

  /// <summary>
  /// Clamped to 0..1, where 0.5 gives even spacing; both the thread schedule and the clock pulse
  /// target read it.
  /// </summary>
  public float SwingRatio {
    get => _swingRatio;
    set => _swingRatio = MathE.Clamp(value, 0, 1);
  }

  public bool Enabled {
    get => _enabled;
    set {
      _enabled = value;
      if (!_enabled) StopTicking();
    }
  }

  /// <summary>
  /// Enabling first announces the tempo, because `BPMInUse` switches from `_clockBPM` to `_bpm`,
  /// and computes `NextTick` before the thread starts, so the first wait uses the current tempo.
  /// </summary>
  public bool UseTickerThread {
    get => _useTickerThread;
    set {
      _useTickerThread = value;
      if (value) {
        InvokeBPMChange();
        CalculateNextTick();
        StartTicking();
      }
      else {
        StopTicking();
      }
    }
  }

  public int BPMInUse => _useTickerThread ? _bpm : _clockBPM;

  /// <summary>
  /// The loop keeps `_clockCount` no larger than the new value, e.g. a count of 10 with a value of
  /// 4 becomes 6, then 2.
  /// </summary>
  public int ClockPulsesPerBeat {
    get => _clockPulsesPerBeat;
    set {
      _clockPulsesPerBeat = value;
      while (_clockCount > value) _clockCount -= value;
    }
  }

  public float SecondsSinceStart => (Stopwatch.GetTimestamp() - StartedAtTick) / (float) Stopwatch.Frequency;

  // Corresponds to the Beats Per Minute of the project
  public int BPM {
    get => _bpm;
    set {
      // The floor of 1 keeps the divisor in `TicksBetweenBeats` positive; a sleeping ticker picks
      // up the new `NextTick` when its current sleep ends and the wait loop checks again.
      _bpm = Math.Max(1, value);
      CalculateNextTick();
      InvokeBPMChange();
    }
  }

  // Corresponds to the subdivision value of the sequencer (3 = 8th note triplets)
  public float Subdivisions {
    get => _subdivisions;
    set {
      _subdivisions = Mathf.Max(0.000001f, value);
      CalculateNextTick();
    }
  }

  // Simulates "messiness" on beat
  public float DeviationSeconds { get; set; }

  /// <summary>
  /// True while the last accepted clock pulse arrived less than 0.16 s ago; this decides both the
  /// fallback in `Update` and the estimator reset in `OnMidiInput`.
  /// </summary>
  public bool ReceivingClock =>
    (Stopwatch.GetTimestamp() - _lastClockReceived) / (float) Stopwatch.Frequency < 0.16f;

  // Stopwatch ticks when we need to do our next beat
  private long StartedAtTick { get; set; } = Stopwatch.GetTimestamp();
  private long NextTick { get; set; }
  public bool ContinuePlayingWhenNotReceivingClock { get; set; }
  private int SwingBeat { get; set; }

  public string DawSyncDevice { get; set; } = "Cymasphere";

  /// <summary>
  /// Every MIDI input from `Devices` is routed here, and `OnMidiInput` filters it.
  /// </summary>
  private void Awake() {
    base.Awake();
    var sender = Devices.Instance;
    sender.MidiInputEvent += OnMidiInput;
  }

  /// <summary>
  /// Starts a new timeline; `_reset` makes `Ticker` leave its wait at once and fire without
  /// advancing `SwingBeat`, so the first tick of the new timeline keeps swing position 0.
  /// </summary>
  public void Reset() {
    SwingBeat = 0;
    StartedAtTick = Stopwatch.GetTimestamp();
    NextTick = StartedAtTick;
    _reset = true;
    if (_useTickerThread) {
      StopTicking();
      StartTicking();
    }
  }


  /// <summary>
  /// Runs only in clock mode: it starts the thread when pulses have stopped and fallback is
  /// allowed, and stops it again once pulses return or fallback is turned off.
  /// </summary>
  private void Update() {
    if (_useTickerThread) return;

    if (!ReceivingClock && !_running && ContinuePlayingWhenNotReceivingClock) {
      CalculateNextTick();
      StartTicking();
    }
    else if (_running && (ReceivingClock || !ContinuePlayingWhenNotReceivingClock)) StopTicking();
  }

  /// <summary>
  /// No interrupt is sent here, so `Join` waits until the ticker's current sleep ends and the loop
  /// sees `_running` false.
  /// </summary>
  private void OnDestroy() {
    _running = false;
    _tickerThread?.Join();
    _tickerThread = null;
  }

  /// <summary>
  /// Multiplies by 1000, so the result is in milliseconds.
  /// </summary>
  public float MillisecondsBetweenNotes() =>
    (float) TicksBetweenBeats() / Stopwatch.Frequency * 1000;

  /// <summary>
  /// Rounds elapsed time to the nearest beat index: with a 1000-tick interval, 2400 ticks elapsed
  /// gives 2 and 2600 gives 3.
  /// </summary>
  private long BeatsSinceStart() {
    return (long)
      Math.Round((Stopwatch.GetTimestamp() - StartedAtTick) / (float) TicksBetweenBeats());
  }

  private void CalculateNextTick() {
    // Calculate a random amount to play early or late
    var randDeviation =
      (long) (ThreadSafeRandom.Next(-DeviationSeconds, DeviationSeconds) * Stopwatch.Frequency);
    var beats = BeatsSinceStart();
    // With a `SwingRatio` of 0.6, the next tick moves 0.1 interval later when `SwingBeat` is even
    // and 0.1 earlier when it is odd; a ratio of 0.5 gives no shift.
    var swingOffset = SwingBeat % 2 == 0 ? SwingRatio - 0.5f : 0.5f - SwingRatio;
    var swingTicks = (long) (TicksBetweenBeats() * swingOffset);

    // Keeps the beat index strictly increasing, so a call within the same rounded beat schedules
    // the following one (previous 5, rounded 5 gives 6) instead of repeating a beat.
    if (_prevBeatsSinceStart >= beats) beats++;
    _prevBeatsSinceStart = beats;

    NextTick = StartedAtTick + TicksBetweenBeats() * beats + randDeviation + swingTicks;
  }

  private void InvokeBPMChange() {
    // Listeners run on the main thread whichever thread changed the tempo.
    Juce4Unity.ThreadManager.RunOnMainThread(() => { bpmChanged.Invoke(BPMInUse); });
  }

  private void OnMidiInput(IDevice input, byte[] data, int channel) {
    if (UseTickerThread || !Enabled) return;
    if (!data[0].IsTimingCommand() || input.Name != DawSyncDevice) return;
    var command = (MidiTimingCommand) data[0];

    switch (command) {
      // MIDI Clock pulse
      case MidiTimingCommand.MidiTimeClock: {
        // Reset our count if we haven't received one in a while
        if (!ReceivingClock) {
          // After a gap, the BPM estimator and pulse count start over so that the old timing does
          // not carry into the new run of pulses.
          CalculateMidiClockBPM.Reset();
          _clockCount = 0;
        }

        _lastClockReceived = Stopwatch.GetTimestamp();

        var newBpm = MathE.Clamp(CalculateMidiClockBPM.OnMidiClockMessageReceived(), 1, 1000);

        // Only changes of more than 1 BPM update `_clockBPM` and notify listeners, so small
        // estimator jitter does not fire `bpmChanged`.
        if (Mathf.Abs(newBpm - _clockBPM) > 1) {
          _clockBPM = newBpm;
          InvokeBPMChange();
        }

        _clockCount++;

        // Pulses until next "Note On"
        var pulses =
          Math.Max(1, (int) Math.Round(ClockPulsesPerBeat * 2 * (SwingBeat % 2 == 0 ? SwingRatio : 1 - SwingRatio)));

        // On the first beat of every swing do a random amount from 0 to t-value
        if (_deviationReset) {
          // The random jitter lets the tick fire up to that many pulses before the target;
          // `_deviationReset` allows only one tick per pulse cycle.
          var pulsesJitter = (int)(Db.Cells.Sequencer.Value.Value.PulsesPerDeviation(_clockBPM) *
                                   ThreadSafeRandom.Next());
          if (_clockCount + pulsesJitter >= pulses) {
            _deviationReset = false;
            SwingBeat++;
            tick.Invoke();
          }
        }

        // Rearms the jitter check and keeps any remainder, e.g. a target of 8 with a count of 8
        // gives 0.
        if (_clockCount >= pulses) {
          _deviationReset = true;
          while (_clockCount >= pulses) _clockCount -= pulses;
        }
      }
        break;

      // MIDI Clock Start
      case MidiTimingCommand.MidiStart: {
        // Clock start restarts the timeline and counters and fires the first tick immediately.
        StartedAtTick = Stopwatch.GetTimestamp();
        CalculateMidiClockBPM.Reset();
        _clockCount = 0;
        SwingBeat = 0;
        tick.Invoke();
      }
        break;
    }
  }

  private void StartTicking() {
    if (_running) return;

    _running = true;
    _tickerThread = new Thread(Ticker);
    _tickerThread.Start();
  }

  /// <summary>
  /// `Interrupt` wakes a sleeping ticker, and `Join` makes sure it has exited before the reference
  /// is dropped.
  /// </summary>
  private void StopTicking() {
    if (!_running) return;

    _running = false;
    _tickerThread?.Interrupt();
    _tickerThread?.Join();
    _tickerThread = null;
  }

  private void Ticker() {
    while (_running)
      try {
        // The sleep is the remaining time rounded up to whole milliseconds (12.3 ms gives 13); the
        // loop checks again after each sleep because `NextTick`, `_reset` or `_running` may change
        // meanwhile.
        while (Stopwatch.GetTimestamp() < NextTick && !_reset && _running)
          Thread.Sleep(
            Mathf.CeilToInt((NextTick - Stopwatch.GetTimestamp()) /
                            (float) Stopwatch.Frequency * 1000)
          );

        if (_running) {
          if (!_reset) SwingBeat++;
          _reset = false;

          CalculateNextTick();
          tick.Invoke();
        }
      }
      catch (ThreadInterruptedException) {
        // A stop wakes the sleep; the loop then checks the running flag and exits on its own.
      }
  }

  private long TicksBetweenBeats() {
    // Computes 60 × Subdivisions / BPMInUse seconds converted to stopwatch ticks and rounded to
    // the nearest tick: 120 BPM with 3 subdivisions gives 1.5 s.
    return (long) (60 / (BPMInUse / Subdivisions) * Stopwatch.Frequency + 0.5);
  }
}
}
