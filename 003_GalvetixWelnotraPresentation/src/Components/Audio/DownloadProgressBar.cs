/*
 * A progress bar whose Progress sets the mask's fill amount and whose Text reads and writes a TMP
 * label. StartProgress saves the current colors of the image and the mask, then starts two endless
 * color tweens through the Animated base. EndProgress stops those tweens, restores the saved
 * colors and resets the fill to zero. The _progressing flag turns a repeated StartProgress or
 * EndProgress into a no-op, so the colors are captured once for each start and end pair.
 */
using Galvetix.Welnotra.Presentation.Animation;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Audio
{
    public class DownloadProgressBar : Animated
    {
        [SerializeField]
        private Image downloadImage;

        [SerializeField]
        private Image downloadMask;

        [SerializeField]
        private TMP_Text downloadText;

        private float _progress;
        
        private bool _progressing;
        /// <summary>
        /// These colors are saved in StartProgress and restored in EndProgress, so they hold
        /// meaningful values only while _progressing is true.
        /// </summary>
        private Color ogImageColor;
        private Color ogMaskColor;

        public float Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                downloadMask.fillAmount = value;
            }
        }

        public string Text
        {
            get => downloadText.text;
            set => downloadText.text = value;
        }

        public void EndProgress()
        {
            if (!_progressing)
            {
                return;
            }

            StopAnimating();
            downloadImage.color = ogImageColor;
            downloadMask.color = ogMaskColor;
            // Goes through the property, so the mask's fill amount also drops back to 0.
            Progress = 0;
            _progressing = false;
        }

        public void StartProgress()
        {
            if (_progressing)
            {
                return;
            }

            _progressing = true;
            downloadMask.enabled = true;
            ogImageColor = downloadImage.color;
            ogMaskColor = downloadMask.color;
            // A loop count of -1 repeats forever and Yoyo swings back and forth between the saved
            // color and the target, so only StopAnimating in EndProgress ends these tweens.
            Animate(downloadImage.DOColor(new Color(0.8f, 0.8f, 0.8f),
                    1.5f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InOutQuad));
            Animate(downloadMask.DOColor(new Color(0.5f, 0.7f, 1),
                    0.9f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InOutQuad));
        }
    }
}
