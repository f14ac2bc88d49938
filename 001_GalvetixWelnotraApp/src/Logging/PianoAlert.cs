/*
 * Shows a message on an alert object for one second, then hides it from Update. Instance points at
 * the last PianoAlert to run Awake and is cleared when that object is destroyed.
 */
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.App.Logging
{
	public class PianoAlert : MonoBehaviour
    {
        [SerializeField] private GameObject alertObject;
        [SerializeField] private TMP_Text text;
    
        public static PianoAlert Instance { get; private set; }
        /// <summary>
        /// Starting just above zero lets the first Update frames push it below zero and hide the
        /// alert, so the alert starts hidden until ShowAlert is called.
        /// </summary>
        private float _visibleTime = 0.01f;
    
        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (_visibleTime > 0f)
            {
                _visibleTime -= Time.deltaTime;
                if (_visibleTime < 0f)
                {
                    alertObject.SetActive(false);
                }
            }
        }

        private void OnDestroy()
        {
            Instance = null;
        }


        public void ShowAlert(string message)
        {
            alertObject.SetActive(true);
            text.text = message;
            _visibleTime = 1f;
        }
    }
}
