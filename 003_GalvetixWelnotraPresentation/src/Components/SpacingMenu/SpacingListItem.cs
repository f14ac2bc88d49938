/*
 * One row in the spacing template list; it shows a spacing and highlights itself when that spacing
 * matches the selected one. Create instantiates the prefab, sets its spacing, button-group id and
 * title, and subscribes it to the selected spacing cell; OnDestroy removes that subscription.
 * DeleteSpacingItem removes the row's spacing from the account's templates.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Michsky.UI.Shift;
using Galvetix.Welnotra.Presentation.Window;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Galvetix.Welnotra.Presentation.Components.SpacingMenu
{
    public class SpacingListItem : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text title;
        [SerializeField] public SpacingButtonGroupItem buttonGroupItem;
        [SerializeField] public Button deleteButton;
        [SerializeField] private UIManagerImage background;

        /// <summary>
        /// Set only in Create; while it is null, DeleteSpacingItem does nothing.
        /// </summary>
        private Domain.Repository.Values.Spacing Spacing { get; set; }

        private void OnDestroy()
        {
            App.Cells.PDb.Cells.SelectedSpacing.Unsubscribe(SelectedSpacingChanged);
        }

        public static SpacingListItem Create(GameObject prefab, Transform parent, int id, Domain.Repository.Values.Spacing spacing)
        {
            var instance = Instantiate(prefab, parent);
            var item = instance.GetComponent<SpacingListItem>();
            item.Spacing = spacing;
            item.buttonGroupItem.id = id;
            item.UpdateUI();

            App.Cells.PDb.Cells.SelectedSpacing.Subscribe(item.SelectedSpacingChanged);

            return item;
        }

        public void DeleteSpacingItem()
        {
            if (Spacing == null)
                return;

            App.DbUtils.UpdateDb(rep => rep.Account.SpacingTemplates.Remove(Spacing));
        }

        private void SelectedSpacingChanged()
        {
            // Unwraps two levels. If either level is missing, the result is null and the highlight
            // stays unchanged.
            var newSpacing = App.Cells.PDb.Cells.SelectedSpacing.Value?.Value;

            if (newSpacing == null || background == null)
                return;

            // Compares with Equals, so whether the row matches follows Spacing's own equality.
            background.colorType = newSpacing.Equals(Spacing) ? UIManagerImage.ColorType.IconActive : UIManagerImage.ColorType.Default;
        }

        private void UpdateUI()
        {
            title.text = Spacing?.ToString();
        }
    }
}
