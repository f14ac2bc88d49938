/*
 * Tap-tempo control. Each OnTap records the real time, restarts the next circle in a ring of tap
 * animations and sets the sequencer BPM from the average gap between the most recent taps. Update
 * clears the tap history once 2.5 seconds pass without a tap. FixedUpdate grows and fades each
 * circle for tapTime seconds after it was tapped, then hides it.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Utils.MathE;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI
{
    public class SequencerTap : MonoBehaviour
    {
        [SerializeField] RectTransform[] tapCircles;

        [SerializeField] float tapTime = 1.0f;

        [SerializeField] float scaleMult = 1f;

        float _resetTime;

        Image[] _tapCircleImages;
        int _tapIndex;
        Queue<float> _taps;

        /// <summary>
        /// Seconds since each circle was last started, one slot per circle; float.MaxValue marks a
        /// circle as idle, so it stays at zero scale.
        /// </summary>
        float[] _timeSinceTap;

        void Awake()
        {
            _tapCircleImages = tapCircles.Select(t => t.GetComponent<Image>()).ToArray();

            _taps = new Queue<float>();

            _timeSinceTap = new float[tapCircles.Length];
            for (var i = 0; i < _timeSinceTap.Length; i++)
                _timeSinceTap[i] = float.MaxValue;
        }

        void Update()
        {
            var dt = Time.deltaTime;

            if (_resetTime > 0)
            {
                _resetTime -= dt;
                if (_resetTime <= 0) _taps.Clear();
            }
        }

        void FixedUpdate()
        {
            var dt = Time.fixedDeltaTime;

            for (var i = 0; i < _timeSinceTap.Length; i++)
            {
                if (_timeSinceTap[i] < tapTime)
                {
                    // Example: with tapTime 1 and 0.25 s elapsed, alpha is 0.75 and the scale is
                    // 0.25 times scaleMult, so the circle grows while it fades.
                    var strength = MathE.Clamp(1 - _timeSinceTap[i] / tapTime, 0, 1);
                    tapCircles[i].localScale = _timeSinceTap[i] * scaleMult * Vector3.one;
                    _tapCircleImages[i].color = _tapCircleImages[i].color.SetA(strength);
                    _timeSinceTap[i] += dt;
                }
                else
                {
                    tapCircles[i].localScale = Vector3.zero;
                }
            }
        }

        public void OnTap()
        {
            // Guards the modulo below, which would divide by zero when no circles are assigned.
            if (_timeSinceTap.Length > 0)
            {
                _timeSinceTap[_tapIndex] = 0;
                _tapIndex = (_tapIndex + 1) % _timeSinceTap.Length;
            }

            // With four taps already queued, the oldest is dropped first, so at most four taps
            // (three gaps) are averaged.
            if (_taps.Count > 3) _taps.Dequeue();

            _taps.Enqueue(Time.realtimeSinceStartup);

            // Restarts the countdown that Update uses to forget old taps.
            _resetTime = 2.5f;

            UpdateBPM();
        }

        void UpdateBPM()
        {
            if (_taps.Count < 2) return;

            // Example: taps at 10.0, 10.5 and 11.0 give gaps of 0.5 and 0.5, so 60 / 0.5 = 120
            // BPM, which is then clamped to the sequencer's MinBPM..MaxBPM.
            var newBPM = MathE.Clamp(
                Mathf.RoundToInt(60f / _taps.Zip(_taps.Skip(1), (a, b) => b - a).Average()), Domain.Repository.Values.Sequencer.Sequencer.MinBPM, Domain.Repository.Values.Sequencer.Sequencer.MaxBPM
            );

            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Sequencer.Value.BPM = newBPM);
        }
    }
}
