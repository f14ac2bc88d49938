/*
 * Shows a MIDI range on an on-screen keyboard. It collects the white and black key children into
 * one array in pitch order. Whenever the reactive Lower or Upper voice changes, it selects every
 * key inside the range and deselects the rest.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using UniRx;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.VoiceLead
{
    public class PianoRange : MonoBehaviour
    {
        [SerializeField] private GameObject whites;
        [SerializeField] private GameObject blacks;
        public PianoKeySelect[] pianoKeys;

        public ReactiveProperty<Voice> Lower { get; private set; }
        public ReactiveProperty<Voice> Upper { get; private set; }

        private void Awake()
        {
            // Keys must be collected before subscribing, because a UniRx ReactiveProperty sends
            // its current value at subscribe time and the handler walks pianoKeys.
            GetButtons();
            Lower = new ReactiveProperty<Voice>((Voice)"C1");
            Upper = new ReactiveProperty<Voice>((Voice)"C4");
            Lower.Subscribe(LowerOrUpperChanged);
            Upper.Subscribe(LowerOrUpperChanged);
        }

        private void OnDestroy()
        {
            Lower.Dispose();
            Upper.Dispose();
        }

        private void OnValidate()
        {
            GetButtons();
        }

        private void GetButtons()
        {
            var wk = whites.GetComponentsInChildren<PianoKeySelect>();
            var bk = blacks.GetComponentsInChildren<PianoKeySelect>();
            var list = new List<PianoKeySelect>();

            int wi = 0;
            int bi = 0;
            // Each full octave takes seven whites and five blacks in the order W B W B W W B W B W
            // B W. With 15 whites and 10 blacks this loops twice using whites 0..13, then adds
            // white 14 as a top key, giving 25 keys in all.
            for (int i = 0; i < (wk.Length + bk.Length) / 12; i++)
            {
                list.Add(wk[wi]);
                list.Add(bk[bi]);
                list.Add(wk[wi + 1]);
                list.Add(bk[bi + 1]);
                list.Add(wk[wi + 2]);
                list.Add(wk[wi + 3]);
                list.Add(bk[bi + 2]);
                list.Add(wk[wi + 4]);
                list.Add(bk[bi + 3]);
                list.Add(wk[wi + 5]);
                list.Add(bk[bi + 4]);
                list.Add(wk[wi + 6]);
                wi += 7;
                bi += 5;
            }

            list.Add(wk[wi]);
            pianoKeys = list.ToArray();
        }

        private void LowerOrUpperChanged(Voice _)
        {
            var l = Lower.Value.Midi;
            var u = Upper.Value.Midi;
            for (int i = 0; i < pianoKeys.Length; i++)
            {
                // Key i stands for MIDI note i+12, and both ends are inclusive: Lower 24 and Upper
                // 36 select keys 12 through 24.
                int m = i + 12;
                if (m >= l && m <= u)
                    pianoKeys[i].Select();
                else
                    pianoKeys[i].Deselect();
            }
        }
    }
}
