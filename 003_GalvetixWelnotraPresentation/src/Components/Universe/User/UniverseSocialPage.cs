/*
 * Edits the selected universe user's social links, stored as one comma-separated string and split
 * across the SocialInput fields. A subscription to the selected-user cell fills the fields again
 * whenever the cell changes. Closing joins the fields back into one string, posts it, refreshes
 * the current user, and then switches back to the user page.
 */
using Galvetix.Welnotra.Presentation.Server;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Logging;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User
{
    public class UniverseSocialPage : MonoBehaviour
    {
        [SerializeField]
        private Button close;
        
        [SerializeField]
        private GameObject userPage;

        [SerializeField]
        private SocialInput[] inputs;

        // MonoBehaviour

        private void Start()
        {
            close.onClick.AddListener(Close);

            Cells.PDb.Cells.UniverseSelectedUserSharedItems.Subscribe(UniverseUserChanged, true);
        }

        private void OnDestroy()
        {
            // Removing the subscription keeps the cell from calling into a destroyed page.
            Cells.PDb.Cells.UniverseSelectedUserSharedItems.Unsubscribe(UniverseUserChanged);
        }

        // Observers

        private void UniverseUserChanged()
        {
            var socials = Cells.PDb.Cells.UniverseSelectedUserSharedItems.Value?.user.socials ?? string.Empty;
            // For example, "a,b" with three inputs fills a and b and clears the third. An empty
            // value splits into one empty entry.
            var split = socials.Split(',');
            // Surplus entries are ignored; inputs beyond the stored entries get an empty string.
            var limit = Math.Min(split.Length, inputs.Length);
            for (var i = 0; i < limit; i++)
                inputs[i].input.text = split[i];
            for (var i = limit; i < inputs.Length; i++)
                inputs[i].input.text = string.Empty;
        }

        // UI Callbacks

        private void Close()
        {
            // The button stays disabled until the chain settles, which prevents duplicate posts.
            // Finally enables it again after success or failure.
            close.interactable = false;
            // The join keeps input order, so each position matches the split done in
            // UniverseUserChanged.
            var input = string.Join(',', inputs.Select(s => s.input.text));
            // If posting or refreshing fails, the page stays open and only a warning is logged.
            PersistentGameObjectSingleton<CymasphereServer>.Instance.PostSocials(input)
                .Then(PersistentGameObjectSingleton<CymasphereServer>.Instance.UpdateCurrentUniverseUser)
                .ThenOnMainThread(() =>
                {
                    userPage.SetActive(true); 
                    gameObject.SetActive(false);
                })
                .CatchOnMainThread(e => PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(e))
                .Finally(() => close.interactable = true);
        }
    }
}
