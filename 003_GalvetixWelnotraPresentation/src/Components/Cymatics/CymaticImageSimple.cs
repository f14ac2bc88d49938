/*
 * Drives a cymatic tile built from layered images: an outline, a vibe overlay, a background, and
 * separate blank and non-blank objects. Selection swaps the outline sprite and runs a one-second
 * glow pulse on it. Vibing flashes the overlay's alpha in time with the metronome, and blank tiles
 * pulse a placeholder image in Update. The setters call each other (Visible sets Color and Fade,
 * and Fade sets Selected), so each assignment re-derives the outline and overlay state from the
 * stored fields.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Presentation.Setup;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Cymatics
{
    public class CymaticImageSimple : ICymaticImage
    {
        [SerializeField] private Button cymaticButton;
        [SerializeField] private Fadeable fadeable;
        [SerializeField] private Image outline;
        [SerializeField] private Image vibeImage;
        [SerializeField] private Image background;
        [SerializeField] private GameObject blank;
        [SerializeField] private GameObject notBlank;
        [SerializeField] private Sprite outlineNormal;
        [SerializeField] private Sprite outlineSelected;

        private const float FadeOutDuration = 0.3f;
        private const float FadeInDuration = 0.6f;

        private bool _blank;
        private Tweener? _bpmVibe;
        private Color _color;
        private Tweener? _glowVibe;
        private bool _selected;
        private bool _vibing;
        private bool _visible;
        private float _selectedTime;
        private bool _up;

        public override bool Selected
        {
            get => _selected;
            set
            {
                // There is no change check, so assigning the same value still rebuilds the glow.
                // Fade relies on this.
                _selected = value;
                _selectedTime = 0;
                outline.sprite = _selected ? outlineSelected : outlineNormal;
                // Reapplying Color sets the outline's alpha to match visibility before the glow
                // tween overrides it.
                Color = _color;

                if (_selected)
                {
                    if (_glowVibe != null)
                    {
                        _glowVibe.Kill();
                        _glowVibe = null;
                    }

                    if (Visible)
                    {
                        // The glow goes from a 30% blend toward white down to a 20% blend toward
                        // black at half alpha, in one-second yoyo legs.
                        var vibeBlack = Color.Lerp(_color, Color.black, 0.2f).SetA(0.5f);
                        var vibeWhite = Color.Lerp(_color, Color.white, FadeOutDuration);
                        outline.color = vibeWhite;
                        _glowVibe = Animate(outline.DOColor(vibeBlack, 1)
                            .SetLoops(-1, LoopType.Yoyo)
                            .SetEase(Ease.InOutCubic));
                    }
                    else
                    {
                        // A hidden selected tile clears both the outline and the overlay to fully
                        // transparent.
                        outline.color = _color.SetA(0);
                        vibeImage.color = outline.color;
                    }
                }
                else
                {
                    if (_glowVibe != null)
                    {
                        _glowVibe.Kill();
                        _glowVibe = null;
                    }
                }
            }
        }

        public override bool Vibing
        {
            get => _vibing;
            set
            {
                _vibing = value;
                UpdateVibe();
            }
        }

        public override Color Color
        {
            get => _color;
            set
            {
                _color = value;
                // The outline is fully opaque while visible and fully transparent while hidden,
                // whatever alpha the assigned colour carries.
                outline.color = value.SetA(Visible ? 1 : 0);
                UpdateBPMFlashing(Metronome.Instance.BPMInUse);
            }
        }

        public override bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                // Color is reapplied before Fade so the outline's alpha already matches the new
                // visibility.
                Color = _color;
                Fade(_visible);

                // The blank placeholder shows only when the tile is both visible and blank.
                blank.SetActive(_visible && _blank);
            }
        }

        public override bool Blank
        {
            get => _blank;
            set
            {
                _blank = value;
                // Unlike the Visible setter, this toggles the blank object without checking
                // visibility.
                blank.SetActive(_blank);
                notBlank.SetActive(!_blank);
            }
        }

        protected void Awake()
        {
            outline.ShouldNotBeNull();
            cymaticButton.ShouldNotBeNull();
            fadeable.ShouldNotBeNull();
            background.ShouldNotBeNull();

            fadeable.InView = true;
            cymaticButton.OnPointerDownAsObservable().Subscribe(OnPointerDown);
            cymaticButton.OnPointerUpAsObservable().Subscribe(OnPointerUp);
        }

        void Start()
        {
            Metronome.Instance.bpmChanged.AddListener(UpdateBPMFlashing);
        }

        void Update()
        {
            if (!_visible) return;

            if (_blank)
            {
                var image = blank.GetComponent<Image>();
                if (_selected)
                {
                    // This reuses _selectedTime, which the Selected setter resets, so each new
                    // selection restarts the pulse from its start value. Alpha runs between 0.02
                    // and 0.05, reversing each second.
                    _selectedTime += Time.deltaTime;
                    var start = _up ? 0.02f : 0.05f;
                    var end = _up ? 0.05f : 0.02f;
                    image.color = image.color.SetA(Mathf.Lerp(start, end, MathE.Clamp(_selectedTime, 0f, 1f)));
                    if (_selectedTime > 1)
                    {
                        _selectedTime = 0;
                        _up = !_up;
                    }
                }
                else
                {
                    image.color = image.color.SetA(0.02f);
                }
            }
        }

        protected void OnDestroy()
        {
            Metronome.Instance.bpmChanged.RemoveListener(UpdateBPMFlashing);
            base.OnDestroy();
        }

        public void SetSquare(bool square)
        {
            // Applied to all three images together so the background, outline and overlay keep the
            // same shape.
            background.preserveAspect = square;
            outline.preserveAspect = square;
            vibeImage.preserveAspect = square;
        }

        private void Fade(bool visible)
        {
            UpdateBPMFlashing(Metronome.Instance.BPMInUse);
            fadeable.Fade(visible ? 1 : 0, visible ? FadeInDuration : FadeOutDuration);
            // Re-running the Selected setter rebuilds or clears the glow tween and outline colour
            // for the new visibility.
            Selected = Selected; // To fire events
        }

        private void OnPointerDown(PointerEventData e)
        {
            if (!_visible) return;

            switch (e.button)
            {
                // Left and right buttons both fire PointerDown; other buttons only dispatch the
                // click event.
                case PointerEventData.InputButton.Left:
                    PointerDown?.Invoke();
                    break;
                case PointerEventData.InputButton.Right:
                    PointerDown?.Invoke();
                    break;
            }

            App.Events.CymaticClickedEvent.Dispatch(CymaticId);
        }

        private void OnPointerUp(PointerEventData e)
        {
            if (!_visible) return;

            var sustain = Cells.Db.Cells.Sustain.Value;
            // Only a left release ends the press, and not while the sustain cell is set.
            if (e.button != PointerEventData.InputButton.Left || sustain) return;
            PointerUp?.Invoke();
            Vibing = false;
        }

        private void UpdateBPMFlashing(int bpm)
        {
            if (_visible && _vibing)
            {
                // Each yoyo leg is half a beat, doubled until it is at least 0.25 seconds. For
                // example, 300 bpm gives 0.1, then 0.2, then 0.4.
                var timeBetweenBeats = 30f / bpm;
                while (timeBetweenBeats < 0.25) timeBetweenBeats *= 2;
                if (_bpmVibe != null)
                {
                    _bpmVibe.Kill();
                    _bpmVibe = null;
                }

                // Delays the tween to the next leg boundary. For example, with a 0.5-second leg
                // and 3.2 seconds since start, 3.2 % 0.5 is 0.2, so the delay is 0.3.
                var time = timeBetweenBeats - Metronome.Instance.SecondsSinceStart % timeBetweenBeats;
                // Only the overlay's alpha changes, between 0.2 and 0.01, so the hue stays the
                // tile's colour.
                var vibeBlack = _color.SetA(0.01f);
                var vibeWhite = _color.SetA(0.2f);
                vibeImage.color = vibeWhite;
                _bpmVibe = Animate(vibeImage.DOColor(vibeBlack, timeBetweenBeats)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutCubic)
                    .SetDelay(time));
            }
            else
            {
                if (_bpmVibe != null)
                {
                    _bpmVibe.Kill();
                    _bpmVibe = null;
                }
            }
        }

        private void UpdateVibe()
        {
            if (_vibing)
            {
                // This variant has no shake, so vibing only starts the overlay flash.
                UpdateBPMFlashing(Metronome.Instance.BPMInUse);
            }
            else
            {
                _bpmVibe?.Kill();
                // After vibing stops, a visible selected tile keeps a faint 0.05-alpha overlay;
                // otherwise the overlay is cleared.
                vibeImage.color = _color.SetA(Visible && Selected ? 0.05f : 0);
                Color = _color;
            }
        }
    }
}
