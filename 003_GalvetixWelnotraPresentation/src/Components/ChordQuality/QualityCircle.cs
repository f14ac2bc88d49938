/*
 * Lays out a scale or chord quality on a twelve-position circle, one position per semitone class,
 * like a clock face. Each interval's semitone class picks one of twelve preset letter and name
 * labels, which are moved onto the circle, and a LineRenderer joins the positions in ascending
 * semitone order. Because of [ExecuteAlways], Initialize runs from Start and OnValidate even in
 * the editor, and Draw repeats every Update once the line and both twelve-label arrays are
 * present. Without a chord it shows the scale's intervals; with one it shows the chord quality
 * from VoicingConverter. It records the results as DisplayedValue and HighlightedValue, with
 * letters ordered by semitone class.
 */
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Utils.ReadOnly;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Galvetix.Welnotra.Presentation.Components.ChordQuality {
    [ExecuteAlways]
    public class QualityCircle : MonoBehaviour {
        /// <summary>
        /// Pulls line vertices and letter labels inward by this percent of the radius; at radius
        /// 100 the default of 15 puts them at 85.
        /// </summary>
        public int radiusOffsetPercent = 15;

        /// <summary>
        /// Extra outward gap, as a percent of the radius, between the circle edge and each name
        /// label.
        /// </summary>
        public int textOffsetPercent = 10;

        [SerializeField] private LineRenderer line;

        public Scale scale;
        public AvoidType avoid;

        public Letter key;

        [FormerlySerializedAs("degreeLabels")]
        public RectTransform[] intervalIndexes;

        [FormerlySerializedAs("scaleButtons")]
        public RectTransform[] intervalNames;

        public Chord HighlightedChord { get; set; }

        public ReadOnlyList<Letter> DisplayedValue { get; private set; }

        public ReadOnlyList<Letter> HighlightedValue { get; private set; }

        private bool _initialized;

        private RectTransform _transform;

        /// <summary>
        /// Text components taken from the two label arrays at the same index by Initialize.
        /// </summary>
        private readonly TMP_Text[] _intervalIndexTexts = new TMP_Text[12];
        private readonly TMP_Text[] _intervalNameTexts = new TMP_Text[12];

        public Chord chord;

        public Cymatic Cymatic { get; set; }

        private void Start() {
            Initialize();
            line.enabled = true;
        }

        private void Update() {
            Draw();
        }

        private void OnValidate() {
            Initialize();
        }

        public void Draw() {
            if (!_initialized) {
                return;
            }

            Rect rect = _transform.rect;
            // Uses the smaller side, so the circle fits inside a non-square rect.
            float radius = Mathf.Min(rect.width, rect.height) / 2f;
            var radiusOffset = radius * (radiusOffsetPercent / 100f);
            var textOffset = radius * (textOffsetPercent / 100f);

            // Clear
            foreach (var degreeText in intervalIndexes) degreeText.gameObject.SetActive(false);

            foreach (var scaleText in intervalNames) scaleText.gameObject.SetActive(false);

            // A blank scale leaves every label hidden and returns before the line is updated.
            if (scale == Scale.blank) {
                return;
            }

            Interval[] intervalToDisplay;

            if (chord == null) {
                // Each scale entry is invoked with true to get its interval. A scale with 14
                // entries keeps the entries at indices 0, 2, …, 12 (seven intervals); any other
                // scale keeps only intervals that lie below P15 in semitones.
                var intervals = Data.Scales[scale].Select(f => f(true).Interval).ToArray();

                intervalToDisplay =
                    Data.Scales[scale].Length == 14
                        ? new[] { intervals[0], intervals[2], intervals[4], intervals[6], intervals[8], intervals[10], intervals[12] }
                        : intervals
                            .Where(i => Data.Intervals[i] < Data.Intervals[Interval.P15])
                            .ToArray();
            } else {
                intervalToDisplay = VoicingConverter.ToChordQuality(scale, chord, avoid).Value;
            }

            // Sorting by semitone modulo 12 fixes both the label slots and the order of the line
            // vertices; compound intervals fold onto the same position as their simple forms.
            var sorted = intervalToDisplay.OrderBy(x => Data.Intervals[x] % 12).ToArray();

            var displayed = new System.Collections.Generic.List<(int, Letter letter)>();
            line.positionCount = sorted.Length;
            for (var i = 0; i < sorted.Length; i++) {
                int intervalIndex = Data.Intervals[sorted[i]] % 12;
                // Angle is 90 + 360 − 30·index degrees, so index 0 sits at the top and each
                // semitone steps 30° clockwise; index 3 gives 360°, the right side.
                float angle = 360 - 30 * intervalIndex + 90;
                float angleRad = Mathf.Deg2Rad * angle;

                float rxReal = radius * Mathf.Cos(angleRad);
                float ryReal = radius * Mathf.Sin(angleRad);
                float rx = (radius - radiusOffset) * Mathf.Cos(angleRad);
                float ry = (radius - radiusOffset) * Mathf.Sin(angleRad);

                line.SetPosition(i, new Vector3(rx, ry));

                var indexText = intervalIndexes[intervalIndex];
                indexText.gameObject.SetActive(true);

                var indexTextRect = indexText.rect;

                // Moves the letter label further inward by its own width and height along the same
                // direction, so it stays inside the line.
                indexText.localPosition = new Vector3(
                    rx - indexTextRect.width * Mathf.Cos(angleRad),
                    ry - indexTextRect.height * Mathf.Sin(angleRad)
                );

                var degree = Data.KeyOf(Data.DegreeValue, degreeValue => degreeValue == intervalIndex).Value;

                if (Cymatic == null) {
                    var letter = VoicingConverter.GetVoicingPrefix(key, degree).ToCommonEquivalent();
                    displayed.Add((intervalIndex, letter));
                    _intervalIndexTexts[intervalIndex].text = letter.Name();
                }
                else {
                    var interval = sorted[i];
                    Letter keyLetter = Cymatic.EnharmonicPrefix(key);
                    // With a Cymatic set, the lowest semitone class takes the enharmonic key
                    // letter and every other interval is spelled from that letter.
                    var letter = i == 0 ? keyLetter : Spelling.Calculate(keyLetter, interval);
                    displayed.Add((intervalIndex, letter));
                    _intervalIndexTexts[intervalIndex].text = letter.Name();
                    // While a highlighted chord exists, every letter is first greyed, and the
                    // highlight pass below turns its members white again.
                    _intervalIndexTexts[intervalIndex].color = HighlightedChord == null ? Color.white : Color.gray;
                }

                var scaleButton = intervalNames[intervalIndex];
                scaleButton.gameObject.SetActive(true);

                float buttonWidth = LayoutUtility.GetPreferredWidth(scaleButton) / 2f;
                float buttonHeight = LayoutUtility.GetPreferredHeight(scaleButton) / 2f;

                // Places the name label beyond the true circle edge by half its preferred size
                // plus textOffset, so its near side clears the circle.
                scaleButton.localPosition = new Vector3(
                    rxReal + (buttonWidth + textOffset) * Mathf.Cos(angleRad),
                    ryReal + (buttonHeight + textOffset) * Mathf.Sin(angleRad)
                );

                _intervalNameTexts[intervalIndex].text = sorted[i].Name();
            }

            if (HighlightedChord != null) {
                var highlighted = new System.Collections.Generic.List<(int, Letter letter)>();
                var highlightedSorted = VoicingConverter.ToChordQuality(scale, HighlightedChord, avoid).Value.OrderBy(x => Data.Intervals[x] % 12).ToArray();
                for (var i = 0; i < highlightedSorted.Length; i++) {
                    int intervalIndex = Data.Intervals[highlightedSorted[i]] % 12;
                    // Letters come from this Draw's displayed list; if a class is absent there,
                    // Find yields the default tuple and its default letter.
                    highlighted.Add((intervalIndex, displayed.Find(x => x.Item1 == intervalIndex).letter));
                    _intervalIndexTexts[intervalIndex].color = Color.white;
                }

                HighlightedValue = new ReadOnlyList<Letter>(highlighted.OrderBy(x => x.Item1).Select(x => x.letter));
            }

            // Rebuilt on every Draw, while HighlightedValue changes only when HighlightedChord is
            // set, so it keeps its last value after the chord is cleared.
            DisplayedValue = new ReadOnlyList<Letter>(displayed.OrderBy(x => x.Item1).Select(x => x.letter));
        }

        /// <summary>
        /// Leaves _initialized false, so Draw returns at once, when the line is missing or either
        /// label array has fewer than twelve entries.
        /// </summary>
        private void Initialize() {
            if (line == null) {
                return;
            }

            if (_transform == null) {
                _transform = GetComponent<RectTransform>();
            }

            if (intervalIndexes.Length < 12) {
                return;
            }

            if (intervalNames.Length < 12) {
                return;
            }

            for (int i = 0; i < 12; i++) {
                _intervalIndexTexts[i] = intervalIndexes[i].GetComponent<TMP_Text>();
                _intervalNameTexts[i] = intervalNames[i].GetComponent<TMP_Text>();
            }

            _initialized = true;
        }
    }
}
