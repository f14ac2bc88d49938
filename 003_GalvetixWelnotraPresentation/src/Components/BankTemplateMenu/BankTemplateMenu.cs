/*
 * Lists every bank template with an add toggle and adds the checked ones to the active palette.
 * Awake registers the item factory, Start subscribes to the template cell so the list is rebuilt
 * on each change, and OnDestroy unsubscribes. Each rebuild puts default templates first, in the
 * order DefaultBanks.Generate yields them, then user templates sorted by ordinal name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.Repository.Defaults;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using Galvetix.Welnotra.App;

namespace Galvetix.Welnotra.Presentation.Components.BankTemplateMenu
{

    public class BankTemplateMenu : EntryGameObjectList.EntryGameObjectList
    {
        /// <summary>
        /// Built once per type and used only to find each default template's position by name.
        /// </summary>
        private static readonly List<BankTemplate> _defaultBanks = DefaultBanks.Generate().ToList();
        
        [SerializeField] private GameObject bankTemplateItemPrefab;

        private void Awake()
        {
            Initialize(BankTemplateItemFactory);
        }

        private void Start()
        {
            bankTemplateItemPrefab.ShouldNotBeNull();
            list.ShouldNotBeNull();
            Cells.BankTemplates.Subscribe(BankTemplatesChanged, true);
        }

        private void OnDestroy()
        {
            Cells.BankTemplates.Unsubscribe(BankTemplatesChanged);
            base.OnDestroy();
        }

        public void AddSelectedBanks()
        {
            DbUtils.UpdateDb((rep) =>
            {
                var palette = rep.ActivePalette;
                // Entries are cast to BankTemplateItem, the type the factory creates.
                var items = Entries.Select(e => e.ShouldBeA<BankTemplateItem>()).ToList();
                // The selection is captured before the loop below clears every toggle, so the
                // cleared state cannot empty it.
                var selected = items.Where(ti => ti.addToggle.isOn).ToList();
                foreach (var item in items)
                {
                    item.addToggle.isOn = false;
                }

                if (selected.Any())
                {
                    // Each checked row's template is fetched from the repository by id and built
                    // into a bank for the active palette. For example, three checked rows build
                    // three banks, in list order.
                    selected.ForEach(ti => rep.BuildBankFromTemplate(palette, rep.BankTemplates[ti.Id]));
                }
            });
            
            // The window closes even when nothing was selected.
            CWindowManager.Instance.CloseWindow();
        }

        private EntryGameObject BankTemplateItemFactory(IEntry entry)
        {
            var bankTemplate = entry.ShouldBeA<BankTemplate>();
            return BankTemplateItem.Create(bankTemplateItemPrefab, list, bankTemplate);
        }

        private void BankTemplatesChanged()
        {
            var entries = Cells.BankTemplates.Value.Values.ToList();
            entries.Sort((a, b) =>
            {
                if (a.Default && !b.Default)
                {
                    return -1;
                }
                if (!a.Default && b.Default)
                {
                    return 1;
                }
                if (a.Default && b.Default)
                {
                    // Keep the order of the default banks
                    var aIndex = _defaultBanks.FindIndex(x => x.Name == a.Name);
                    var bIndex = _defaultBanks.FindIndex(x => x.Name == b.Name);
                    // Two defaults with the same index compare equal, and a name absent
                    // from the generated list gets index -1 and sorts first.
                    if (aIndex < bIndex)
                    {
                        return -1;
                    }
                    return aIndex == bIndex ? 0 : 1;
                }
                // Ordinal comparison puts uppercase before lowercase, so "Zeta" sorts ahead of
                // "alpha".
                return String.Compare(a.Name, b.Name, StringComparison.Ordinal);
            });
            
            SetData(entries);
        }
    }
}
