/*
 * Maps MIDI controller numbers to display names and tests whether a data byte can be a controller
 * number. Names holds 128 entries, one per listed MidiControl member. Name returns the table's
 * label as written, falling back to "Unknown" and the numeric value for anything outside it.
 * IsControl checks only the byte's range and never consults the table, so the two answer separate
 * questions: a byte can pass IsControl, then be cast to MidiControl and passed to Name.
 */
using System.Collections.Generic;

namespace Juce4Unity
{
    public static class MidiControlExtensions
    {
        /// <summary>
        /// Labels are returned exactly as written, including entries without spaces such as
        /// "Effects1Depth". The numbers in the "Undefined n" and "Controller n" labels count those
        /// entries in table order.
        /// </summary>
        public static readonly IReadOnlyDictionary<MidiControl, string> Names = new Dictionary<MidiControl, string>()
        {
            { MidiControl.BankSelect, "Bank Select" },
            { MidiControl.Modulation, "Modulation" },
            { MidiControl.BreathController, "Breath Controller" },
            { MidiControl.Undefined1, "Undefined 1" },
            { MidiControl.FootController, "Foot Controller" },
            { MidiControl.PortamentoTime, "Portamento Time" },
            { MidiControl.DataEntry, "Data Entry" },
            { MidiControl.MainVolume, "Main Volume" },
            { MidiControl.Balance, "Balance" },
            { MidiControl.Undefined2, "Undefined 2" },
            { MidiControl.Pan, "Pan" },
            { MidiControl.ExpressionController, "Expression Controller" },
            { MidiControl.EffectControl1, "Effect Control 1" },
            { MidiControl.EffectControl2, "Effect Control 2" },
            { MidiControl.Undefined3, "Undefined 3" },
            { MidiControl.Undefined4, "Undefined 4" },
            { MidiControl.GeneralPurposeController1, "General Purpose Controller 1" },
            { MidiControl.GeneralPurposeController2, "General Purpose Controller 2" },
            { MidiControl.GeneralPurposeController3, "General Purpose Controller 3" },
            { MidiControl.GeneralPurposeController4, "General PurposeController 4" },
            { MidiControl.Undefined5, "Undefined 5" },
            { MidiControl.Undefined6, "Undefined 6" },
            { MidiControl.Undefined7, "Undefined 7" },
            { MidiControl.Undefined8, "Undefined 8" },
            { MidiControl.Undefined9, "Undefined 9" },
            { MidiControl.Undefined10, "Undefined 10" },
            { MidiControl.Undefined11, "Undefined 11" },
            { MidiControl.Undefined12, "Undefined 12" },
            { MidiControl.Undefined13, "Undefined 13" },
            { MidiControl.Undefined14, "Undefined 14" },
            { MidiControl.Undefined15, "Undefined 15" },
            { MidiControl.Undefined16, "Undefined 16" },
            { MidiControl.BankSelectLSB, "Bank Select LSB" },
            { MidiControl.ModulationLSB, "Modulation LSB" },
            { MidiControl.BreathControllerLSB, "Breath Controller LSB" },
            { MidiControl.Undefined17, "Undefined 17" },
            { MidiControl.FootControllerLSB, "Foot Controller LSB" },
            { MidiControl.PortamentoTimeLSB, "Portamento Time LSB" },
            { MidiControl.DataEntryLSB, "Data Entry LSB" },
            { MidiControl.MainVolumeLSB, "Main Volume LSB" },
            { MidiControl.BalanceLSB, "Balance LSB" },
            { MidiControl.Controller, "Controller" },
            { MidiControl.PanLSB, "Pan LSB" },
            { MidiControl.ExpressionControllerLSB, "Expression Controller LSB" },
            { MidiControl.EffectControl1LSB, "Effect Control 1 LSB" },
            { MidiControl.EffectControl2LSB, "Effect Control 2 LSB" },
            { MidiControl.Controller1, "Controller 1" },
            { MidiControl.Controller2, "Controller 2" },
            { MidiControl.Controller3, "Controller 3" },
            { MidiControl.Controller4, "Controller 4" },
            { MidiControl.Controller5, "Controller 5" },
            { MidiControl.Controller6, "Controller 6" },
            { MidiControl.Controller7, "Controller 7" },
            { MidiControl.Controller8, "Controller 8" },
            { MidiControl.Controller9, "Controller 9" },
            { MidiControl.Controller10, "Controller 10" },
            { MidiControl.Controller11, "Controller 11" },
            { MidiControl.Controller12, "Controller 12" },
            { MidiControl.Controller13, "Controller 13" },
            { MidiControl.Controller14, "Controller 14" },
            { MidiControl.Controller15, "Controller 15" },
            { MidiControl.Controller16, "Controller 16" },
            { MidiControl.Controller17, "Controller 17" },
            { MidiControl.Controller18, "Controller 18" },
            { MidiControl.DamperPedal, "Damper Pedal" },
            { MidiControl.Portamento, "Portamento" },
            { MidiControl.Sostenuto, "Sostenuto" },
            { MidiControl.SoftPedal, "Soft Pedal" },
            { MidiControl.LegatoFootswitch, "Legato Footswitch" },
            { MidiControl.Hold2, "Hold 2" },
            { MidiControl.SoundController1, "Sound Controller 1" },
            { MidiControl.SoundController2, "Sound Controller 2" },
            { MidiControl.SoundController3, "Sound Controller 3" },
            { MidiControl.SoundController4, "Sound Controller 4" },
            { MidiControl.SoundController5, "Sound Controller 5" },
            { MidiControl.SoundController6, "Sound Controller 6" },
            { MidiControl.SoundController7, "Sound Controller 7" },
            { MidiControl.SoundController8, "Sound Controller 8" },
            { MidiControl.SoundController9, "Sound Controller 9" },
            { MidiControl.SoundController10, "Sound Controller 10" },
            { MidiControl.GeneralPurposeController5, "General Purpose Controller 5" },
            { MidiControl.GeneralPurposeController6, "General Purpose Controller 6" },
            { MidiControl.GeneralPurposeController7, "General Purpose Controller 7" },
            { MidiControl.GeneralPurposeController8, "General Purpose Controller 8" },
            { MidiControl.PortamentoControl, "Portamento Control" },
            { MidiControl.Undefined18, "Undefined 18" },
            { MidiControl.Undefined19, "Undefined 19" },
            { MidiControl.HighResolutionVelocityPrefix, "High Resolution Velocity Prefix" },
            { MidiControl.Undefined20, "Undefined 20" },
            { MidiControl.Undefined21, "Undefined 21" },
            { MidiControl.Effects1Depth, "Effects1Depth" },
            { MidiControl.Effects2Depth, "Effects2Depth" },
            { MidiControl.Effects3Depth, "Effects3Depth" },
            { MidiControl.Effects4Depth, "Effects4Depth" },
            { MidiControl.Effects5Depth, "Effects5Depth" },
            { MidiControl.DataIncrement, "Data Increment" },
            { MidiControl.DataDecrement, "Data Decrement" },
            { MidiControl.NonRegisteredParameterLSB, "Non Registered Parameter LSB" },
            { MidiControl.NonRegisteredParameterMSB, "Non Registered Parameter MSB" },
            { MidiControl.RegisteredParameterLSB, "Registered Parameter LSB" },
            { MidiControl.RegisteredParameterMSB, "Registered Parameter MSB" },
            { MidiControl.Undefined22, "Undefined 22" },
            { MidiControl.Undefined23, "Undefined 23" },
            { MidiControl.Undefined24, "Undefined 24" },
            { MidiControl.Undefined25, "Undefined 25" },
            { MidiControl.Undefined26, "Undefined 26" },
            { MidiControl.Undefined27, "Undefined 27" },
            { MidiControl.Undefined28, "Undefined 28" },
            { MidiControl.Undefined29, "Undefined 29" },
            { MidiControl.Undefined30, "Undefined 30" },
            { MidiControl.Undefined31, "Undefined 31" },
            { MidiControl.Undefined32, "Undefined 32" },
            { MidiControl.Undefined33, "Undefined 33" },
            { MidiControl.Undefined34, "Undefined 34" },
            { MidiControl.Undefined35, "Undefined 35" },
            { MidiControl.Undefined36, "Undefined 36" },
            { MidiControl.Undefined37, "Undefined 37" },
            { MidiControl.Undefined38, "Undefined 38" },
            { MidiControl.Undefined39, "Undefined 39" },
            { MidiControl.Undefined40, "Undefined 40" },
            { MidiControl.AllSoundOff, "All Sound Off" },
            { MidiControl.ResetControllers, "Reset Controllers" },
            { MidiControl.Local, "Local" },
            { MidiControl.AllNotesOff, "All Notes Off" },
            { MidiControl.OmniModeOff, "Omni Mode Off" },
            { MidiControl.OmniModeOn, "Omni Mode On" },
            { MidiControl.MonoOn, "Mono On" },
            { MidiControl.PolyOn, "Poly On" },
        };
        
        /// <summary>
        /// Every data byte from 0 (BankSelect) to 127 (PolyOn) is a controller.
        /// </summary>
        public static bool IsControl(this byte control)
        {
            // A byte is unsigned, so 0 to 127 return true and 128 to 255 return false; for example
            // 0x7F passes and 0x80 fails. In MIDI the top bit marks a status byte rather than
            // data, which is why the cutoff sits there.
            return control <= 127;
        }
        
        /// <summary>
        /// Membership is checked first, so an unlisted value such as (MidiControl)200 yields
        /// "Unknown 200" rather than a KeyNotFoundException; a listed value costs two dictionary
        /// lookups.
        /// </summary>
        public static string Name(this MidiControl control)
        {
            if (!Names.ContainsKey(control))
            {
                return $"Unknown {(int)control}";
            }
            return Names[control];
        }
    }
}
