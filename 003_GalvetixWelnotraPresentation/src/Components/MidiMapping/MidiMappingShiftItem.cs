using System.Linq;
using DG.Tweening;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Michsky.UI.ModernUIPack;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping
{
    /// <summary>
    /// A component of MidiMappingItem for making it into a shift item
    /// </summary>
    public class MidiMappingShiftItem : Animated
    {
        [SerializeField] private SwitchManager enabledSwitch = default;
        [SerializeField] public MidiMappingShiftGroupItem groupItem = default;
        public ReactiveProperty<int> MidiMappingIndex { get; } = new ReactiveProperty<int>(0);
        private MidiMappingMenu _menu;

        /// <summary>
        /// Items pop in by scaling from zero to full size over half a second.
        /// </summary>
        void Start()
        {
            transform.localScale = Vector3.zero;
            Animate(transform.DOScale(Vector3.one, 0.5f));
        }
        
        private void OnDestroy()
        {
            // Listeners added in Create are removed here so the shared mappings cell does not keep
            // calling a destroyed item.
            base.OnDestroy();
            enabledSwitch.OnEvents.RemoveListener(OnEnabledChanged);
            enabledSwitch.OffEvents.RemoveListener(OnEnabledChanged);
            groupItem.nameChanged.RemoveListener(OnTitleChanged);
            Cells.Db.Cells.MidiMappings.Unsubscribe(MidiMappingsChanged);
        }

        /// <summary>
        /// The index is the item's position in the account's mapping list, and all reads and writes
        /// go through it. It must stay in step when the list shrinks.
        /// </summary>
        public static MidiMappingShiftItem Create(GameObject prefab, Transform parent, int mappingIndex,
            MidiMappingMenu menu)
        {
            var config = Object.Instantiate(prefab, parent);
            var item = config.GetComponent<MidiMappingShiftItem>();
            item.MidiMappingIndex.Value = mappingIndex;
            item._menu = menu;
            // This tag is later replaced in UpdateEnabled by the index property's string form.
            item.enabledSwitch.switchTag = "Midi Mapping: " + mappingIndex;
            item.enabledSwitch.OnEvents.AddListener(item.OnEnabledChanged);
            item.enabledSwitch.OffEvents.AddListener(item.OnEnabledChanged);
            item.groupItem.selected.AddListener(item.OnSelected);
            item.groupItem.nameChanged.AddListener(item.OnTitleChanged);
            // The flag passed as true presumably makes the subscriber run at once. The index
            // subscription below also refreshes the view whenever the index is changed.
            Cells.Db.Cells.MidiMappings.Subscribe(item.MidiMappingsChanged, true);
            item.MidiMappingIndex.Subscribe(_ =>
            {
                item.MidiMappingsChanged();
            });
            return item;
        }

        public void DeleteItem()
        {
            // Later items shift down by one after the removal. Their items see stale indices until
            // those indices are set again.
            DbUtils.UpdateDb(rep =>
            {
                var mappings = rep.Account.MidiMappings;
                mappings.RemoveAt(MidiMappingIndex.Value);
            });
        }

        /// <summary>
        /// Must have already checked if this new midi mapping is the same as the one that is set.
        /// MIGHT be able to handle this here, but probably easier and cleaner to do it before invoking stream
        /// </summary>
        private void MidiMappingsChanged()
        {
            var mappings = Cells.Db.Cells.MidiMappings.Value;
            // An index past the end, for example just after a delete, leaves the display unchanged
            // instead of throwing.
            if (MidiMappingIndex.Value >= mappings.Count) return;
            var mapping = mappings[MidiMappingIndex.Value];
            UpdateEnabled(mapping);
            UpdateTitle(mapping);
        }

        /// <summary>
        /// Updates the mapping enabled state
        /// </summary>
        private void OnEnabledChanged()
        {
            // Toggles the stored value instead of reading the switch, so the On and Off events
            // both map to the same handler.
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value, m => { m.Enabled = !m.Enabled; });
        }

        /// <summary>
        /// Selected mapping
        /// </summary>
        private void OnSelected(int a)
        {
            // deselect all other group items
            _menu.SetSelected(MidiMappingIndex.Value);
        }

        /// <summary>
        /// Updates the mapping title state
        /// </summary>
        private void OnTitleChanged(string value)
        {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value, m => m.Title = value);
        }
        
        /// <summary>
        /// Called from <see cref="MidiMappingsChanged"/> to update enabled display
        /// </summary>
        private void UpdateEnabled(Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            enabledSwitch.switchTag = MidiMappingIndex.ToString();
            enabledSwitch.isOn = mapping.Enabled;
        }
        
        /// <summary>
        /// Called from <see cref="MidiMappingsChanged"/> to update title display
        /// </summary>
        private void UpdateTitle(Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            groupItem.SetTitle(mapping.Title);
        }
    }
}
