/*
 * Extends ButtonGroupItem so that highlighting also switches the Shift UIManagerImage components
 * on this object and its children between accented and normal colour.
 */
using System;
using Michsky.UI.Shift;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.ButtonGroup {
    public class ShiftButtonGroupItem : ButtonGroupItem {
        private UIManagerImage[] _images = Array.Empty<UIManagerImage>();

        /// <summary>
        /// Images are gathered before base.Start runs; until then the empty array means Highlight
        /// only applies the base behaviour.
        /// </summary>
        protected new void Start() {
            _images = GetComponentsInChildren<UIManagerImage>();
            base.Start();
        }

        public override void Highlight(bool highlighted) {
            base.Highlight(highlighted);
            
            foreach (UIManagerImage image in _images) {
                image.colorType = highlighted
                    ? UIManagerImage.ColorType.AccentedItem
                    : UIManagerImage.ColorType.Normal;
            }
        }
    }
}
