/*
 * Shows one entry of the selected spacing, with index choosing which element of the spacing is
 * printed. Awake subscribes to the selected spacing cell and draws once immediately; OnDestroy
 * unsubscribes.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.FunctionalExtensions;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SpacingMenu
{
    public class SpacingText : MonoBehaviour
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] public int index;

        private void Awake()
        {
            App.Cells.PDb.Cells.SelectedSpacing.Subscribe(StateChanged);
            StateChanged();
        }

        private void OnDestroy()
        {
            App.Cells.PDb.Cells.SelectedSpacing.Unsubscribe(StateChanged);
        }

        private void StateChanged()
        {
            var spacing = App.Cells.PDb.Cells.SelectedSpacing.Value?.Value;
            
            // With no selected spacing, the text keeps its previous content.
            if (spacing == null)
                return;

            text.text = spacing[index].ToString();
        }
    }
}
