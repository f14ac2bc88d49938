/*
 * Wraps an optional input port and an optional output port as one named device. Either side may be
 * null, and the name falls back from input to output to "UNKNOWN". Note messages go only to the
 * output, and with no output they are silently skipped.
 */
using System;
using Commons.Music.Midi;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public class ManagedMidiDevice : Device
    {
        private readonly IMidiInput _input;
        private readonly IMidiOutput _output;
        
        public override string InputId => _input?.Details.Id;

        public override string OutputId => _output?.Details.Id;

        public override string Name => _input?.Details.Name ?? _output?.Details.Name ?? "UNKNOWN";

        public override bool IsInput => _input != null;

        public override bool IsOutput => _output != null;

        public ManagedMidiDevice(IMidiInput input, IMidiOutput output)
        {
            _input = input;
            _output = output;
        }

        public override void NoteOn(int note, int velocity, int channel)
        {
            try
            {
                // The status byte ORs the channel into 144 (0x90), so channel 2 sends 146, which
                // expects a channel from 0 to 15; send failures are only logged.
                _output?.Send(new[] {(byte) (144 | channel), (byte) note, (byte) velocity}, 0, 3, 0);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        public override void NoteOff(int note, int channel)
        {
            try
            {
                // A note-off is sent with status 128 ORed with the channel and a velocity of 0.
                _output?.Send(new byte[] {(byte) (128 | channel), (byte) note, 0}, 0, 3, 0);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }
    }
}
