/*
 * Shows one tag from a TagDTO as a text label and keeps the RectTransform's width equal to the
 * text width plus padding. Create sets the text and sizes the tag at once. Update then measures it
 * again from time to time, also in the editor because of ExecuteAlways.
 */
using Galvetix.Welnotra.Domain.ServerDTOs;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    [ExecuteAlways]
    public class Tag : MonoBehaviour
    {
        // Inspector
        [SerializeField] private TMP_Text title;
        [SerializeField] private float padding = 5;

        // Fields
        private int _frames;

        // Properties
        public TagDTO Data { get; private set; }

        // MonoBehaviour

        private void Update()
        {
            // _frames starts at 0, so the first Update drops it to -1 and resizes at once. After
            // that a resize runs once every 11 frames (10 down to -1).
            _frames--;
            if (_frames < 0)
            {
                UpdateSize();
                _frames = 10;
            }
        }

        public static Tag Create(Transform parent, GameObject prefab, TagDTO dto)
        {
            var tag = Instantiate(prefab, parent).GetComponent<Tag>();
            tag.Data = dto;
            tag.title.text = dto.value;
            tag.UpdateSize();
            return tag;
        }

        private void UpdateSize()
        {
            // Checks that the component and its label still exist before measuring, since Update
            // can run on an object that is being torn down.
            if (this != null && title != null)
            {
                var size = title.textBounds.size;
                GetComponent<RectTransform>()?.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x + padding);
            }
        }
    }
}
