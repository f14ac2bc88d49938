/*
 * Base envelope that tracks press and release times for each of 128 note slots. Subclasses turn
 * those times into amplitude in GetAmplitude.
 */
using UnityEngine;

namespace Juce4Unity.UnitySynth.Envelope {
    public abstract class Envelope : MonoBehaviour {
        protected readonly Voice[] voices;

        /// <summary>
        ///     读取包络振幅
        /// </summary>
        /// <param name="time">目前时间</param>
        /// <param name="voice">哪个音符</param>
        /// <returns>音符此时输出的振幅大小</returns>
        public abstract double GetAmplitude(double time, int voice);

        public Envelope() {
            // There is one slot per MIDI note number 0–127. A note index outside this range
            // throws.
            voices = new Voice[128];

            for (var i = 0; i < 128; i++) voices[i] = new Voice();
        }

        public bool IsOn(int voice) {
            return voices[voice].noteOn;
        }

        public void NoteOn(double time, int voice) {
            var v = voices[voice];
            v.triggerOnTime = time;
            v.noteOn = true;
        }

        /// <summary>
        /// triggerOnTime is kept so that subclasses can compute the level reached at release.
        /// </summary>
        public void NoteOff(double time, int voice) {
            var v = voices[voice];
            v.triggerOffTime = time;
            v.noteOn = false;
        }
    }
}
