using System.Collections.Generic;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping
{
    /// <summary>
    /// Lists one item per stored MIDI mapping, item i showing mapping i, and shows the selected
    /// one in the settings panel.
    /// </summary>
    public class MidiMappingMenu : MonoBehaviour
    {
        [SerializeField] private GameObject midiMappingItemPrefab;
        [SerializeField] private Transform list;
        [SerializeField] private MidiMappingSelected selected;
        [SerializeField] private MidiInputHandler inputHandler;

        private readonly List<MidiMappingShiftItem> _items = new List<MidiMappingShiftItem>();

        private void Start()
        {
            selected.InputHandler = inputHandler;
            Cells.Db.Cells.MidiMappings.Subscribe(MidiMappingsChanged, true);
        }

        private void OnDestroy()
        {
            Cells.Db.Cells.MidiMappings.Unsubscribe(MidiMappingsChanged);
        }

        /// <summary>
        /// Highlights the item of this mapping, unhighlights the others, and opens the mapping in
        /// the settings panel.
        /// </summary>
        public void SetSelected(int index)
        {
            selected.MidiMappingIndex.Value = index;
            foreach (var item in _items)
            {
                item.groupItem.Highlight(item.MidiMappingIndex.Value == index);
            }
        }

        /// <summary>
        /// Items keep their index: new mappings get items at the end, and a shorter list drops
        /// the last items, so each item moves on to the mapping that took its place.
        /// </summary>
        private void MidiMappingsChanged()
        {
            var count = Cells.Db.Cells.MidiMappings.Value.Count;
            while (_items.Count < count)
            {
                _items.Add(MidiMappingShiftItem.Create(midiMappingItemPrefab, list, _items.Count, this));
            }

            while (_items.Count > count)
            {
                var last = _items[_items.Count - 1];
                _items.RemoveAt(_items.Count - 1);
                Destroy(last.gameObject);
            }

            // The selection moves to the last mapping when its own was removed.
            var index = selected.MidiMappingIndex.Value;
            SetSelected(count > 0 && index >= count ? count - 1 : index);
        }
    }
}
