/*
 * Drives one cymatic tile drawn as a single image. The tile fades in and out, spins while
 * selected, shakes and flashes in time with the metronome while vibing, and shows a pulsing plus
 * icon when blank. The property setters store state that Update reads each frame; Vibing and Color
 * also rebuild DOTween tweens through UpdateVibe and UpdateBPMFlashing. Start subscribes to the
 * metronome's BPM changes and OnDestroy unsubscribes, so the flash tween is rebuilt whenever the
 * tempo changes. Pointer events are ignored while the tile is hidden.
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

    public class CymaticImage : ICymaticImage
    {
        [SerializeField] private Image cymaticImage;
        [SerializeField] private Button cymaticButton;
        [SerializeField] private Fadeable fadeable;
        [SerializeField] private Sprite cymaticSprite;
        [SerializeField] private GameObject plusIcon;

        private const float FadeOutDuration = 0.3f;
        private const float FadeInDuration = 0.6f;

        private bool _blank;
        private Tweener? _bpmVibe;
        private Color _color;
        private bool _selected;
        private float _selectedTime;
        private Tweener? _vibe;
        private bool _vibing;
        private bool _visible;
        private float _time;
        private bool _up;

        public override bool Selected
        {
            get => _selected;
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    // The timer restarts only on a real change, so the ease back to zero rotation
                    // in Update begins fresh each time the tile is deselected.
                    _selectedTime = 0;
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
                // Keeps the image's current alpha, so changing colour does not undo a fade in
                // progress.
                cymaticImage.color = value.SetA(cymaticImage.color.a);
                UpdateBPMFlashing(Metronome.Instance.BPMInUse);
            }
        }

        public override bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                plusIcon.SetActive(_visible && _blank);
                // The image fades to full only when the tile is visible and not blank. A blank
                // tile shows just the plus icon.
                Fade(_visible, _blank);
            }
        }

        public override bool Blank
        {
            get => _blank;
            set
            {
                _blank = value;
                plusIcon.SetActive(_visible && _blank);
            }
        }

        protected void Awake()
        {
            cymaticImage.ShouldNotBeNull();
            cymaticButton.ShouldNotBeNull();
            fadeable.ShouldNotBeNull();
            cymaticSprite.ShouldNotBeNull();

            // The tile starts out in view before any Visible assignment fades it.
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

            // The blank branch resets the spin to zero and returns early, so a blank tile never
            // rotates.
            var euler = cymaticImage.transform.localEulerAngles;
            if (_blank)
            {
                cymaticImage.transform.localEulerAngles = new Vector3(euler.x, euler.y, 0);
                var image = plusIcon.GetComponent<Image>();
                if (_selected)
                {
                    _time += Time.deltaTime;
                    // The plus icon's alpha moves between 0.02 and 0.05 over one second, then
                    // reverses direction. _time wraps at 1, so a full pulse takes two seconds.
                    var start = _up ? 0.02f : 0.05f;
                    var end = _up ? 0.05f : 0.02f;
                    image.color = image.color.SetA(Mathf.Lerp(start, end, MathE.Clamp(_time, 0f, 1f)));
                    if (_time > 1)
                    {
                        _time = 0;
                        _up = !_up;
                    }
                }
                else
                {
                    image.color = image.color.SetA(0.02f);
                }

                return;
            }

            if (!_selected && !Mathf.Approximately(euler.z, 0))
            {
                // _selectedTime grows at twice real time, so the Lerp factor reaches 1 and the
                // angle settles at 0 about half a second after deselection.
                _selectedTime += Time.deltaTime * 2;
                var lerped = Mathf.LerpAngle(euler.z, 0, _selectedTime);
                cymaticImage.transform.localEulerAngles = new Vector3(euler.x, euler.y, lerped);
            }
            else if (_selected)
            {
                // Subtracting 360/16 degrees per second turns the image one full clockwise turn
                // every 16 seconds.
                var added = euler.z - 360 * Time.deltaTime / 16;
                cymaticImage.transform.localEulerAngles = new Vector3(euler.x, euler.y, added);
            }
        }

        protected void OnDestroy()
        {
            Metronome.Instance.bpmChanged.RemoveListener(UpdateBPMFlashing);
            // The Start subscription is removed first, so the metronome stops calling
            // UpdateBPMFlashing on a destroyed tile.
            base.OnDestroy();
        }

        protected void OnValidate()
        {
            // Runs in the editor when serialized values change, so the assigned sprite shows
            // without entering play mode.
            cymaticImage.sprite = cymaticSprite;
        }

        private void Fade(bool visible, bool blank)
        {
            // The flash tween is rebuilt first, so it starts or stops to match the new visibility
            // before the fade begins.
            UpdateBPMFlashing(Metronome.Instance.BPMInUse);
            fadeable.Fade(visible && !blank ? 1 : 0, visible && !blank ? FadeInDuration : FadeOutDuration);
        }

        private void OnPointerDown(PointerEventData e)
        {
            if (!_visible) return;

            switch (e.button)
            {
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
            // Only a left release ends the press. While the sustain cell is true, releasing keeps
            // the tile vibing.
            if (e.button != PointerEventData.InputButton.Left || sustain) return;
            PointerUp?.Invoke();
            Vibing = false;
        }

        private void UpdateBPMFlashing(int bpm)
        {
            if (_visible && _vibing)
            {
                // 30/bpm is half a beat, used as the length of one yoyo leg, so a full dark-light
                // cycle lasts one beat. For example, 120 bpm gives 0.25 and stays, while 240 bpm
                // gives 0.125 and is doubled to 0.25.
                var timeBetweenBeats = 30f / bpm;
                while (timeBetweenBeats < 0.25) timeBetweenBeats *= 2;
                // Delay waits out the time left to the next boundary so tiles pulse in phase.
                var time = timeBetweenBeats - Metronome.Instance.SecondsSinceStart % timeBetweenBeats;
                if (_bpmVibe != null)
                {
                    _bpmVibe.Kill();
                    _bpmVibe = null;
                }

                // The colour alternates between a 20% blend toward black and a 30% blend toward
                // white, easing in and out each leg.
                var vibeBlack = Color.Lerp(_color, Color.black, 0.2f);
                var vibeWhite = Color.Lerp(_color, Color.white, FadeOutDuration);
                cymaticImage.color = vibeWhite;
                _bpmVibe = Animate(cymaticImage.DOColor(vibeBlack, timeBetweenBeats)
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
            if (_vibing && !Animating)
            {
                // The shake starts only when the Animated base reports no animation running, and
                // the stop branch runs only when it does.
                _vibe = Animate(cymaticImage.rectTransform.DOShakeScale(1f, 0.02f, 10, fadeOut: false).SetLoops(-1, LoopType.Incremental));
                UpdateBPMFlashing(Metronome.Instance.BPMInUse);
            }
            else if (!_vibing && Animating)
            {
                _vibe?.Kill();
                _bpmVibe?.Kill();
                cymaticImage.rectTransform.localScale = Vector3.one;
                // Reassigning Color restores the base colour and reruns UpdateBPMFlashing, which
                // with _vibing false clears the flash tween.
                Color = _color;
            }
        }
    }
}
