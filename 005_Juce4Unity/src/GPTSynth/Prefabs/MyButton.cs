/*
 * UI button that forwards pointer down and pointer up to two inspector events, so a held button
 * can sustain a note until it is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Juce4Unity.GPTSynth.Prefabs {
    public class MyButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
        public UnityEvent pressed;
        public UnityEvent released;
        public void OnPointerDown(PointerEventData eventData) {
            pressed.Invoke();
        }
        public void OnPointerUp(PointerEventData eventData) {
            released.Invoke();
        }
    }
}
