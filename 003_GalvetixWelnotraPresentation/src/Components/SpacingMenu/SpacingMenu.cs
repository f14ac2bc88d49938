/*
 * Collapsible panel for spacing templates. The Expand property swaps the arrow sprite and animates
 * the panel height between 300 when collapsed and 600 when expanded. ToggleExpansion flips it, and
 * disabling the panel collapses it. AddSpacingTemplate expands the panel and stores the selected
 * setting's spacing as the new first template, unless the list already contains it.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Assertions;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Galvetix.Welnotra.FunctionalExtensions;

namespace Galvetix.Welnotra.Presentation.Components.SpacingMenu
{
    public class SpacingMenu : Animated
    {
        [SerializeField] private Sprite upArrow;
        [SerializeField] private Sprite downArrow;
        [SerializeField] private Image expandIcon;
        
        /// <summary>
        /// Backing field; change it through Expand so the icon and height stay in step.
        /// </summary>
        private bool _expand;
        private bool Expand
        {
            get => _expand;
            set
            {
                _expand = value;
                UpdateUI();
            }
        }

        private void Awake()
        {
            // This is to ensure that the layout and content don't shift during the expansion animation.
            RectTransform rTrans = GetComponent<RectTransform>();
            rTrans.sizeDelta = new Vector2(rTrans.sizeDelta.x, 300);
            
            UpdateUI();
        }

        private void OnDisable()
        {
            Expand = false;
        }

        public void AddSpacingTemplate()
        {
            Expand = true;
            UpdateUI();

            App.DbUtils.UpdateDb(rep =>
            {
                var acc = rep.Account;
                // Finds the selected setting in the repository by its SettingId and takes its
                // current spacing value.
                var spacing = rep.Settings[App.Cells.PDb.Cells.SelectedSetting.Value.SettingId].Spacing.Value;

                if (!acc.SpacingTemplates.Contains(spacing))
                {
                    // Inserts a new Spacing built from the setting's value at index 0, so the
                    // newest template appears first.
                    acc.SpacingTemplates.Insert(0, new Spacing(spacing));
                }
            });
        }

        public void ToggleExpansion()
        {
            Expand = !Expand;
        }

        private void UpdateUI()
        {
            expandIcon.sprite = Expand ? upArrow : downArrow;

            AnimateHeight(Expand ? 600 : 300);
        }
    }
}
