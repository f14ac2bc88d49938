/*
 * Shows the sprite for the last selected cymatic's scale. The first entry in scaleImages whose
 * scale matches wins; when no entry matches, the image is hidden, and with no cymatic the image is
 * left as it was.
 */
using System;
using Michsky.UI.Shift;
using Galvetix.Welnotra.App;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Scales {
    public class ScaleImageManager : MonoBehaviour {
        [SerializeField] private Image image;
        [SerializeField] private ScaleSprite[] scaleImages;

        private void Start() {
            App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(OnSelectedCymaticChanged, true);
        }

        private void OnDestroy() {
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(OnSelectedCymaticChanged);
        }

        private void OnSelectedCymaticChanged() {
            if (App.Cells.PDb.Cells.LastSelectedCymatic.Value is not {} cymatic) {
                return;
            }
            
            // The linear scan stops at the first match, so duplicate scales in scaleImages after
            // it are never used.
            foreach (var scaleSprite in scaleImages) {
                if (scaleSprite.scale == cymatic.Scale) {
                    image.gameObject.SetActive(true);
                    image.sprite = scaleSprite.sprite;
                    return;
                }
            }
            
            image.gameObject.SetActive(false);
        }
    }
}
