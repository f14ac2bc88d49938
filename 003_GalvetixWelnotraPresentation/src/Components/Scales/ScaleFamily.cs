/*
 * Lays out scale buttons and degree labels around a circle, one pair per degree of the current
 * scale group, and joins their inner points with a LineRenderer. Draw runs every frame, in the
 * editor too because of ExecuteAlways: it hides all twelve labels and buttons, then shows and
 * places those whose degree value occurs in scaleDegrees. A button click maps its index back
 * through the degree value to a scale, raises clicked and writes that scale into the selected
 * cymatic. Changes to LastSelectedCymatic recolor the button texts so the cymatic's current scale
 * stands out.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using static Galvetix.Welnotra.Domain.DataStructs.Data;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Galvetix.Welnotra.Presentation.Components.Scales {
    [ExecuteAlways]
    public class ScaleFamily : MonoBehaviour {
        [SerializeField] private LineRenderer line;
        public RectTransform[] degreeLabels;
        public RectTransform[] scaleButtons;
        
        /// <summary>
        /// Default group, replaced wholesale by UpdateScaleDegrees; each entry ties a degree to the
        /// scale its button shows.
        /// </summary>
        [SerializeField] private ScaleGroupItem[] scaleDegrees =
        {
            new (Degree.I, Scale.ionian),
            new (Degree.IV, Scale.lydian),
            new (Degree.VII, Scale.locrian),
        };

        /// <summary>
        /// Cached components indexed by degree value 0–11, the same index used for scaleButtons and
        /// degreeLabels.
        /// </summary>
        private readonly Button[] _scaleButton = new Button[12];
        private readonly TMP_Text[] _scaleButtonText = new TMP_Text[12];
        public UnityEvent<Scale> clicked;

        /// <summary>
        /// Percent of the radius by which line points and labels are pulled inward;
        /// textOffsetPercent is the extra gap between circle and buttons.
        /// </summary>
        public int radiusOffsetPercent = 15;
        public int textOffsetPercent = 10;

        private void Awake() {
            Initialize();
            line.enabled = true;
            for (var i = 0; i < 12; i++) {
                // Copy of the loop variable so each listener captures its own index rather than
                // the final value of i.
                var index = i;
                _scaleButton[i].onClick.AddListener(() => OnClick(index));
            }
            
            // Paired with the Unsubscribe in OnDestroy so the cell stops calling into a destroyed
            // component.
            App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(SelectedCymaticChanged, true);
        }

        private void Update() {
            Draw();
        }

        private void OnDestroy() {
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(SelectedCymaticChanged);
        }

        /// <summary>
        /// Refreshes the component caches whenever the arrays are edited in the inspector.
        /// </summary>
        private void OnValidate() {
            Initialize();
        }

        /// <summary>
        /// The index is a degree value, so First finds the group entry on that position; buttons
        /// for degrees outside the group are hidden by Draw and cannot be clicked. Nothing happens
        /// unless the selected entry is a cymatic.
        /// </summary>
        public void OnClick(int index) {
            if (App.Cells.PDb.Cells.SelectedEntry.Value?.Id is not CymaticId id) {
                return;
            }
            
            var scale = scaleDegrees.First(x => Data.DegreeValue[x.degree] == index).scale;
            clicked.Invoke(scale);
            App.DbUtils.UpdateDb(rep => {
                rep.Cymatics[id].Scale = scale;
            });
        }

        /// <summary>
        /// Only the colors are refreshed here; positions and texts follow on the next Draw.
        /// </summary>
        public void UpdateScaleDegrees(ScaleGroup scaleGroup) {
            scaleDegrees = Data.ScaleGroups[scaleGroup];
            SelectedCymaticChanged();
        }

        private void Draw() {
            var rect = GetComponent<RectTransform>().rect;
            // Radius is half the smaller side: a 400×300 rect gives 150, so 15% makes radiusOffset
            // 22.5 and 10% makes textOffset 15.
            var radius = Mathf.Min(rect.width, rect.height) / 2;
            var radiusOffset = radius * (radiusOffsetPercent / 100f);
            var textOffset = radius * (textOffsetPercent / 100f);
            
            foreach (var label in degreeLabels) {
                label.gameObject.SetActive(false);
            }
            
            foreach (var scaleButton in scaleButtons) {
                scaleButton.gameObject.SetActive(false);
            }
            
            line.positionCount = scaleDegrees.Length;
            for (int i = 0; i < scaleDegrees.Length; i++) {
                var degree = Data.DegreeValue[scaleDegrees[i].degree];
                // A degree value of 0 sits at 90° (top), and each step turns 30° clockwise: value
                // 3 gives 0° (right), value 6 gives −90° (bottom).
                var angle = Mathf.Deg2Rad * (90 - degree * 30);
                var cos = Mathf.Cos(angle);
                var sin = Mathf.Sin(angle);
                var outX = radius * cos;
                var outY = radius * sin;
                var inX = (radius - radiusOffset) * cos;
                var inY = (radius - radiusOffset) * sin;
                
                // Line points use the inner radius, so the polygon sits inside the ring of
                // buttons.
                line.SetPosition(i, new Vector3(inX, inY));
                
                var label = degreeLabels[degree];
                label.gameObject.SetActive(true);
                var labelRect = label.rect;
                // The label moves further inward by its own width and height along the same
                // direction, which keeps it inside the line.
                label.localPosition = new Vector3(inX - labelRect.width * cos, inY - labelRect.height * sin);

                var button = scaleButtons[degree];
                button.gameObject.SetActive(true);
                var buttonWidth = LayoutUtility.GetPreferredWidth(button) / 2;
                var buttonHeight = LayoutUtility.GetPreferredHeight(button) / 2;
                // Half the preferred size plus textOffset pushes the button's centre outward, so
                // its edge clears the circle.
                button.localPosition = new Vector3(outX + (buttonWidth + textOffset) * cos, outY + (buttonHeight + textOffset) * sin);
                _scaleButtonText[degree].text = scaleDegrees[i].scale.Name();
            }
        }

        /// <summary>
        /// Returns early, leaving the caches unchanged, when the line is unassigned or fewer than
        /// twelve labels or buttons are set. Each scale button must carry both a Button and a
        /// TMP_Text on the same object.
        /// </summary>
        private void Initialize() {
            if (line == null) {
                return;
            }
            
            if (degreeLabels.Length < 12) {
                return;
            }

            if (scaleButtons.Length < 12) {
                return;
            }

            for (var i = 0; i < 12; i++) {
                _scaleButton[i] = scaleButtons[i].GetComponent<Button>();
                _scaleButtonText[i] = scaleButtons[i].GetComponent<TMP_Text>();
            }
        }

        private void SelectedCymaticChanged() {
            if (App.Cells.PDb.Cells.LastSelectedCymatic.Value is not { } cymatic) {
                return;
            }
            
            // Fills the caches on demand when they are still empty.
            if (_scaleButtonText[0] == null) {
                Initialize();
            }

            // Only buttons in the current group are recolored: white for the cymatic's scale, gray
            // for the others.
            for (var i = 0; i < scaleDegrees.Length; i++) {
                var index = Data.DegreeValue[scaleDegrees[i].degree];
                _scaleButtonText[index].color = scaleDegrees[i].scale == cymatic.Scale ? Color.white : Color.gray;
            }
        }
    }
}
