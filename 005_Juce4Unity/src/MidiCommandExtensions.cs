/*
 * Names MIDI channel and timing commands for display and tests raw status bytes against those
 * commands. Two read-only tables map each listed enum value to a label. The Name overloads fall
 * back to "Unknown" plus the number for anything missing, and the byte tests compare against each
 * enum value in turn.
 */
using System.Collections.Generic;

namespace Juce4Unity
{
    public static class MidiCommandExtensions
    {
        /// <summary>
        /// Seven channel commands; the MidiCommand Name overload reads this table.
        /// </summary>
        public static readonly IReadOnlyDictionary<MidiCommand, string> Names = new Dictionary<MidiCommand, string>
        {
            { MidiCommand.MidiNoteOff, "Note Off" },
            { MidiCommand.MidiNoteOn, "Note ON" },
            { MidiCommand.MidiPolyAftertouch, "Poly Aftertouch" },
            { MidiCommand.MidiControlChange, "Control Change" },
            { MidiCommand.MidiProgramChange, "Program Change" },
            { MidiCommand.MidiAftertouch, "Aftertouch" },
            { MidiCommand.MidiPitchBend, "Pitch Bend" },
        };

        /// <summary>
        /// Eight timing commands, read by the MidiTimingCommand Name overload.
        /// </summary>
        public static readonly IReadOnlyDictionary<MidiTimingCommand, string> TimingNames = new Dictionary<MidiTimingCommand, string>
        {
            { MidiTimingCommand.MidiTimeCode, "Time Code" },
            { MidiTimingCommand.MidiSongPosPointer, "Song Pos Pointer" },
            { MidiTimingCommand.MidiSongSelect, "Song Select" },
            { MidiTimingCommand.MidiTuneRequest, "Tune Request" },
            { MidiTimingCommand.MidiTimeClock, "Time Clock" },
            { MidiTimingCommand.MidiStart, "Start" },
            { MidiTimingCommand.MidiContinue, "Continue" },
            { MidiTimingCommand.MidiStop, "Stop" },
        };
        
        /// <summary>
        /// Matches the whole byte against each value, so a byte counts as a timing command only
        /// when it equals one of the eight exactly.
        /// </summary>
        public static bool IsTimingCommand(this byte command)
        {
            return command == (byte) MidiTimingCommand.MidiTimeCode ||
                   command == (byte) MidiTimingCommand.MidiSongPosPointer ||
                   command == (byte) MidiTimingCommand.MidiSongSelect ||
                   command == (byte) MidiTimingCommand.MidiTuneRequest ||
                   command == (byte) MidiTimingCommand.MidiTimeClock ||
                   command == (byte) MidiTimingCommand.MidiStart ||
                   command == (byte) MidiTimingCommand.MidiContinue ||
                   command == (byte) MidiTimingCommand.MidiStop;
        }
        
        /// <summary>
        /// Uses the same exact comparison over the seven channel commands; a byte matching none of
        /// them returns false.
        /// </summary>
        public static bool IsCommand(this byte command)
        {
            return command == (byte) MidiCommand.MidiNoteOff ||
                   command == (byte) MidiCommand.MidiNoteOn ||
                   command == (byte) MidiCommand.MidiPolyAftertouch ||
                   command == (byte) MidiCommand.MidiControlChange ||
                   command == (byte) MidiCommand.MidiProgramChange ||
                   command == (byte) MidiCommand.MidiAftertouch ||
                   command == (byte) MidiCommand.MidiPitchBend;
        }
        
        /// <summary>
        /// An unlisted value returns a fallback label instead of throwing; (MidiCommand)5, when
        /// absent from the table, gives "Unknown 5".
        /// </summary>
        public static string Name(this MidiCommand command)
        {
            if (!Names.ContainsKey(command))
            {
                return $"Unknown {(int)command}";
            }
            return Names[command];
        }

        /// <summary>
        /// Uses the same fallback for timing commands, reading TimingNames instead.
        /// </summary>
        public static string Name(this MidiTimingCommand command)
        {
            if (!TimingNames.ContainsKey(command))
            {
                return $"Unknown {(int)command}";
            }
            return TimingNames[command];
        }
    }
}
