/*
 * Tints chosen material slots of this object's Renderer with a color derived from the selected
 * entry and the active theme, fading over one second on each change. CColor joins two cells and is
 * subscribed in Start. It is disposed in OnDestroy together with the running tweens.
 */
using DG.Tweening;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Utils.Enumerable;
using Galvetix.Welnotra.Presentation.Animation;
using Commons.Music.Midi;
using System;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Background {
    public class Background : Animated {
        /// <summary>
        /// Alpha is on a 0–255 scale, so the default 21 becomes 21/255, which is about 0.082.
        /// </summary>
        [SerializeField] private float alpha = 21;
        /// <summary>
        /// Indices into the renderer's materials array; only these slots are tinted.
        /// </summary>
        [SerializeField] private int[] materials = new int[1];
        private Renderer _renderer;
        public Cell<Color> CColor { get; private set; }

        // Start is called before the first frame update
        private void Start() {
            _renderer = GetComponent<Renderer>();

            CColor = App.Cells.PDb.Cells.SelectedEntry.Join(
                App.Cells.Db.Cells.ActiveTheme,
                (entry, active) => {
                    if (entry == null || active == null) {
                        // Falls back to gray until both an entry and a theme exist.
                        return Color.gray;
                    }

                    // if this is a cymatic, use the selected theme color
                    int index = entry is Cymatic cymatic
                        ? cymatic.Parent.Cymatics.FindIndex(c => c.Id.Equals(cymatic.Id))
                        : 0;

                    return App.ColorUtils.SetA(App.ColorUtils.ToColor(active[index]), alpha / 255f);
                });
            CColor.Subscribe(ColorChanged, true);
        }

        private void OnDestroy() {
            // clean up concurrent animations
            base.OnDestroy();

            // clean up subscription
            CColor.Dispose();
        }

        private void ColorChanged() {
            var color = CColor.Value;
            // fade color
            foreach (var m in materials) {
                // Each change starts new color tweens through Animate, so they are killed when the
                // object is destroyed.
                Animate(_renderer.materials[m].DOColor(color, 1f));
            }
        }
    }
}
