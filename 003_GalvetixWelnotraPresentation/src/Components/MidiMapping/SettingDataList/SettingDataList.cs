using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using TMPro;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.SettingDataList
{
    /// <summary>
    /// Lets a mapping name what it acts on: the spacing template for a spacing mapping, the
    /// palette, bank or cymatic for a specific mapping, or the cymatic's place in the selected bank
    /// for an indexed one. Hidden for other mappings.
    /// </summary>
    public class SettingDataList : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown entries;

        private int _mappingIndex;

        /// <summary>
        /// The entry of each option of a specific mapping; empty for the other kinds, whose option
        /// number is the stored index.
        /// </summary>
        private readonly List<Id> _ids = new List<Id>();

        private void Awake()
        {
            entries.onValueChanged.AddListener(OnEntryChanged);
        }

        private void OnDestroy()
        {
            entries.onValueChanged.RemoveListener(OnEntryChanged);
        }

        public void UpdateMapping(int mappingIndex)
        {
            _mappingIndex = mappingIndex;
            var mapping = Cells.Db.Cells.MidiMappings.Value[mappingIndex];
            var rep = DbUtils.ActiveRepository;
            var names = new List<string>();
            _ids.Clear();

            if (mapping.SettingName == SettingName.Spacing)
            {
                names.AddRange(rep.Account.SpacingTemplates.Select((_, i) => (i + 1).ToString()));
            }
            else if (mapping.MidiSettingType == MidiSettingType.Specific)
            {
                switch (mapping.Layer)
                {
                    case Layer.Palette:
                        foreach (var palette in rep.Palettes.Values)
                        {
                            _ids.Add(palette.PaletteId);
                            names.Add(palette.Name);
                        }
                        break;
                    case Layer.Bank:
                        foreach (var bank in rep.ActivePalette.Banks)
                        {
                            _ids.Add(bank.BankId);
                            names.Add(bank.Name);
                        }
                        break;
                    case Layer.Cymatic:
                        foreach (var bank in rep.ActivePalette.Banks)
                        {
                            foreach (var (cymaticId, i) in bank.CymaticIds.Select((id, i) => (id, i)))
                            {
                                _ids.Add(cymaticId);
                                names.Add(bank.Name + " " + (i + 1));
                            }
                        }
                        break;
                }
            }
            else if (mapping.MidiSettingType == MidiSettingType.Index)
            {
                var bank = rep.Find<Domain.Repository.Models.Bank>(Cells.PDb.Cells.LastSelectedBank.Value?.BankId);
                if (bank != null)
                {
                    names.AddRange(bank.CymaticIds.Select((_, i) => (i + 1).ToString()));
                }
            }

            entries.gameObject.SetActive(names.Count > 0);
            entries.ClearOptions();
            entries.AddOptions(names);

            // A stored entry that is no longer listed leaves the first option shown.
            var selected = _ids.Count > 0 ? _ids.FindIndex(id => Equals(id, mapping.SettingId)) : mapping.SettingIndex;
            entries.SetValueWithoutNotify(selected >= 0 && selected < names.Count ? selected : 0);
            entries.RefreshShownValue();
        }

        private void OnEntryChanged(int option)
        {
            MidiMappingUtils.UpdateMapping(_mappingIndex, mapping =>
            {
                if (_ids.Count > 0)
                {
                    mapping.SettingId = _ids[option];
                }
                else
                {
                    mapping.SettingIndex = option;
                }
            });
        }
    }
}
