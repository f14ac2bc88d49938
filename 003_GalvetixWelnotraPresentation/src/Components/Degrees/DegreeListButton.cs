/*
 * Represents one degree button that shows its label as a numeral image, a letter or a solfège
 * syllable, and changes the palette key when pressed. The label follows the DegreePrefix and Key
 * cells. Pressing the button asks for confirmation through an interstitial window and writes the
 * new key only after the window resolves.
 */
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Utils.Assertions;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Degrees {
    [RequireComponent(typeof(Button))]
    public class DegreeListButton : MonoBehaviour {
        [SerializeField] private Button button;
        [SerializeField] private Image numeralImage;
        [SerializeField] private TMP_Text letterText;
        /// <summary>
        /// Set from DegreeList.OnValidate according to child order, not chosen freely per button.
        /// </summary>
        [SerializeField] public Degree degree;
        [SerializeField] public Transform layout;

        private void Awake() {
            button.ShouldNotBeNull();
            numeralImage.ShouldNotBeNull();
            letterText.ShouldNotBeNull();

            // Reacts on pointer down, not on click, so the key change starts as soon as the press
            // begins.
            button.OnPointerDownAsObservable().Subscribe(OnPointerDown);

            Cells.DegreePrefix.Subscribe(OnDegreePrefixChanged, true);
            Cells.Key.Subscribe(OnKeyChanged, true);
        }

        private void OnDestroy() {
            Cells.DegreePrefix.Unsubscribe(OnDegreePrefixChanged);
            Cells.Key.Unsubscribe(OnKeyChanged);
        }

        private void OnValidate() {
            if (button == null)
                button = GetComponent<Button>();

            button.WarnIfNull(gameObject);
        }

        private void OnDegreePrefixChanged() {
            var prefix = Cells.DegreePrefix.Value;

            // Numeral shows only the image, Letter or Solfege shows only the text, and None hides
            // both.
            numeralImage.gameObject.SetActive(prefix == ChordPrefix.Numeral);
            letterText.gameObject.SetActive(prefix == ChordPrefix.Letter || prefix == ChordPrefix.Solfege);

            // The text content depends on the prefix as well as the key, so a prefix change must
            // also rebuild the text.
            OnKeyChanged();
        }

        private void OnKeyChanged() {
            var key = Cells.Key.Value;
            // Solfège text depends only on the degree; letter text is the current key shifted by
            // the degree.
            letterText.text = Cells.DegreePrefix.Value == ChordPrefix.Solfege
                ? Data.HarmonicSolfege[Data.DegreeValue[degree]].Name()
                : Data.ShiftByDegree(key, degree).Letter.Name();
        }

        private void OnPointerDown(PointerEventData data) {
            UpdateKey();
        }

        private void UpdateKey() {
            // Reads the key from the active palette's setting, then reduces the key the degree
            // leads to to its common equivalent.
            var key = Cells.ActivePalette.Value.APSetting.Key.Value;
            var newKey = Data.ToCommonEquivalent(VoicingConverter.GetVoicingPrefix(key, degree));

            InterstitialWindow.ShowDegreeChange(newKey, degree)
                .Then(() => {
                    // The write happens only when the window's promise resolves; a rejection is
                    // swallowed and leaves the key unchanged.
                    App.DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Key.Value = newKey);
                })
                .Catch(_ => { });
        }
    }
}
