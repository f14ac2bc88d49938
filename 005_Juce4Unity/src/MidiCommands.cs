/*
 * Numeric MIDI message constants: controller numbers, channel-voice status bytes and system timing
 * status bytes.
 */
namespace Juce4Unity
{
    /// <summary>
    /// Controller numbers 0–127 carried in a control change message.
    /// </summary>
    public enum MidiControl
    {
        BankSelect = 0,
        Modulation = 1,
        BreathController = 2,
        Undefined1 = 3,
        FootController = 4,
        PortamentoTime = 5,
        DataEntry = 6,
        MainVolume = 7,
        Balance = 8,
        Undefined2 = 9,
        Pan = 10,
        ExpressionController = 11,
        EffectControl1 = 12,
        EffectControl2 = 13,
        Undefined3 = 14,
        Undefined4 = 15,
        GeneralPurposeController1 = 16,
        GeneralPurposeController2 = 17,
        GeneralPurposeController3 = 18,
        GeneralPurposeController4 = 19,
        Undefined5 = 20,
        Undefined6 = 21,
        Undefined7 = 22,
        Undefined8 = 23,
        Undefined9 = 24,
        Undefined10 = 25,
        Undefined11 = 26,
        Undefined12 = 27,
        Undefined13 = 28,
        Undefined14 = 29,
        Undefined15 = 30,
        Undefined16 = 31,
        /// <summary>
        /// Controllers 32–63 are the low-resolution bytes paired with 0–31 by adding 32. For
        /// example, MainVolume 7 pairs with MainVolumeLSB 39.
        /// </summary>
        BankSelectLSB = 32,
        ModulationLSB = 33,
        BreathControllerLSB = 34,
        Undefined17 = 35,
        FootControllerLSB = 36,
        PortamentoTimeLSB = 37,
        DataEntryLSB = 38,
        MainVolumeLSB = 39,
        BalanceLSB = 40,
        Controller = 41,
        PanLSB = 42,
        ExpressionControllerLSB = 43,
        EffectControl1LSB = 44,
        EffectControl2LSB = 45,
        Controller1 = 46,
        Controller2 = 47,
        Controller3 = 48,
        Controller4 = 49,
        Controller5 = 50,
        Controller6 = 51,
        Controller7 = 52,
        Controller8 = 53,
        Controller9 = 54,
        Controller10 = 55,
        Controller11 = 56,
        Controller12 = 57,
        Controller13 = 58,
        Controller14 = 59,
        Controller15 = 60,
        Controller16 = 61,
        Controller17 = 62,
        Controller18 = 63,
        /// <summary>
        /// Controllers 64–69 act as on/off switches: a value of 64 or more means on.
        /// </summary>
        DamperPedal = 64,
        Portamento = 65,
        Sostenuto = 66,
        SoftPedal = 67,
        LegatoFootswitch = 68,
        Hold2 = 69,
        SoundController1 = 70,
        SoundController2 = 71,
        SoundController3 = 72,
        SoundController4 = 73,
        SoundController5 = 74,
        SoundController6 = 75,
        SoundController7 = 76,
        SoundController8 = 77,
        SoundController9 = 78,
        SoundController10 = 79,
        GeneralPurposeController5 = 80,
        GeneralPurposeController6 = 81,
        GeneralPurposeController7 = 82,
        GeneralPurposeController8 = 83,
        PortamentoControl = 84,
        Undefined18 = 85,
        Undefined19 = 86,
        Undefined20 = 87,
        HighResolutionVelocityPrefix = 88,
        Undefined21 = 89,
        Undefined22 = 90,
        Effects1Depth = 91,
        Effects2Depth = 92,
        Effects3Depth = 93,
        Effects4Depth = 94,
        Effects5Depth = 95,
        DataIncrement = 96,
        DataDecrement = 97,
        NonRegisteredParameterLSB = 98,
        NonRegisteredParameterMSB = 99,
        RegisteredParameterLSB = 100,
        RegisteredParameterMSB = 101,
        Undefined23 = 102,
        Undefined24 = 103,
        Undefined25 = 104,
        Undefined26 = 105,
        Undefined27 = 106,
        Undefined28 = 107,
        Undefined29 = 108,
        Undefined30 = 109,
        Undefined31 = 110,
        Undefined32 = 111,
        Undefined33 = 112,
        Undefined34 = 113,
        Undefined35 = 114,
        Undefined36 = 115,
        Undefined37 = 116,
        Undefined38 = 117,
        Undefined39 = 118,
        Undefined40 = 119,
        /// <summary>
        /// Values 120–127 are channel mode messages rather than sound parameters.
        /// </summary>
        AllSoundOff = 120,
        ResetControllers = 121,
        Local = 122,
        AllNotesOff = 123,
        OmniModeOff = 124,
        OmniModeOn = 125,
        MonoOn = 126,
        PolyOn = 127,
    }

    /// <summary>
    /// Status bytes with the channel number in the low four bits. For example, 0x93 is a note-on
    /// for the fourth channel, so mask with 0xF0 before comparing against these values.
    /// </summary>
    public enum MidiCommand
    {
        MidiNoteOff = 0x80,
        /// <summary>
        /// By MIDI convention, a note-on with velocity 0 is treated as a note-off.
        /// </summary>
        MidiNoteOn = 0x90,
        MidiPolyAftertouch = 0xA0,
        MidiControlChange = 0xB0,
        MidiProgramChange = 0xC0,
        MidiAftertouch = 0xD0,
        /// <summary>
        /// The two data bytes form a 14-bit value, with 8192 meaning no bend.
        /// </summary>
        MidiPitchBend = 0xE0,
    }

    /// <summary>
    /// System messages that carry no channel number.
    /// </summary>
    public enum MidiTimingCommand
    {
        MidiTimeCode = 0xF1,
        MidiSongPosPointer = 0xF2,
        MidiSongSelect = 0xF3,
        MidiTuneRequest = 0xF6,
        /// <summary>
        /// Clock pulses are sent 24 times per quarter note.
        /// </summary>
        MidiTimeClock = 0xF8,
        MidiStart = 0xFA,
        MidiContinue = 0xFB,
        MidiStop = 0xFC,
    }
}
