/*
 * Shows a user's universe profile page: name, description, social link buttons and a portfolio of
 * shared items. Start builds a derived cell that joins the selected user's shared items with the
 * local repository, subscriptions and uploads. Whenever the raw or joined data changes, the
 * header, socials and portfolio are rebuilt and the previously clicked item is selected again.
 * Edits to the description go to the server, which then reloads the current user. Subscriptions
 * made in Start are released in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.StateManagement.CellStructure.Interface;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Utils.ReadOnly;
using Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio;
using Galvetix.Welnotra.Presentation.Components.Universe.User.Selected;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User
{
    public class UniverseUserPage : MonoBehaviour
    {
        [SerializeField] private Image profile;
        [SerializeField] private TMP_Text userDisplayName, username;
        [SerializeField] private Button[] socials;
        [SerializeField] private PortfolioGroupUI[] portfolio;
        [SerializeField] private SharedPaletteUI paletteUI;
        [SerializeField] private SharedBankUI bankUI;
        [SerializeField] private SharedThemeUI themeUI;
        [SerializeField] private SharedPatternUI patternUI;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject sharedItemUIPrefab, mainPage, socialPage;
        [SerializeField] private Button editSocials;
        [SerializeField] private EditableField description;

        /// <summary>
        /// One URL template per social button, matched by index; the "&lt;id&gt;" placeholder is
        /// replaced with the user's handle in UpdateSocials.
        /// </summary>
        private readonly string[] _baseSocialUrls =
        {
            "https://open.spotify.com/artist/<id>",
            "https://music.apple.com/us/artist/<id>",
            "https://<id>.bandcamp.com",
            "https://www.youtube.com/<id>",
            "https://www.instagram.com/<id>",
            "https://www.tiktok.com/<id>",
            "https://twitter.com/<id>",
            "https://www.facebook.com/<id>",
            "https://www.linkedin.com/in/<id>"
        };

        private readonly List<PortfolioItemUI> _portfolioItems = new List<PortfolioItemUI>();
        /// <summary>
        /// Resolved URLs, one per social button. An entry is overwritten only when the user's
        /// social list reaches that index, so it can keep a value from an earlier user.
        /// </summary>
        private readonly string[] _socialUrls = { "", "", "", "", "", "", "", "", "" };
        private int _activePortfolioId;
        private Cell<ReadOnlyList<SharedItemWithLocal>> _cSharedItemsWithLocalData;
        private string _lastItemClicked;
        private bool _loadingUser;
        private CymasphereServer _server;
        private Stream _sSharedItemsWithLocalDataChanged;

        private void Start()
        {
            _server = PersistentGameObjectSingleton<CymasphereServer>.Instance.ShouldNotBeNull();

            closeButton.onClick.AddListener(Close);
            // Each shared item takes its local data from uploads first, owned only if the page is
            // owned; otherwise from subscriptions, never owned; otherwise it has no local data. A
            // null source yields an empty list.
            _cSharedItemsWithLocalData = App.Cells.PDb.Cells.UniverseSelectedUserSharedItems.Join(
                App.Cells.Db.Cells.Repository, App.Cells.PDb.Cells.Subscriptions, App.Cells.PDb.Cells.Uploaded,
                (sharedItems, rep, subscriptions, uploads) =>
                {
                    var snapshots = rep.Snapshots;
                    var bankTemplates = rep.BankTemplates;
                    var themes = rep.Themes;

                    if (sharedItems == null) return ReadOnlyList<SharedItemWithLocal>.Empty;

                    var protoList = new List<SharedItemWithLocal>(sharedItems.items.Count);

                    foreach (var i in sharedItems.items)
                    {
                        var id = i.ShareableEntry?.ShareableId;

                        if (uploads.Contains(id))
                            protoList.Add(new SharedItemWithLocal(i, uploads[id], sharedItems.owned));
                        else if (subscriptions.Contains(id))
                            protoList.Add(new SharedItemWithLocal(i, subscriptions[id], false));
                        else
                            protoList.Add(new SharedItemWithLocal(i, null, sharedItems.owned));
                    }

                    // Add any local ShareableEntry not shared
                    if (sharedItems.owned)
                        foreach (var localItem in snapshots.Cast<IShareableEntry>()
                                     .Concat(bankTemplates.Where(t => !t.Default))
                                     .Concat(themes.Where(t => !t.Default)))
                            if (!protoList.Any(l => localItem.Equals(l.LocalData)))
                                protoList.Add(new SharedItemWithLocal(null, localItem, true));

                    return protoList;
                }
            );

            // Update uploaded list local entries
            App.Cells.PDb.Cells.Uploaded.Subscribe(Refresh, true);

            // Listens to both the raw shared items and the joined cell, so a header change with
            // identical items still refreshes the page.
            _sSharedItemsWithLocalDataChanged = CellExtensions.SubscribeAll(SharedItemsWithLocalDataChanged, true,
                new IStream[]
                {
                    App.Cells.PDb.Cells.UniverseSelectedUserSharedItems, _cSharedItemsWithLocalData
                });

            for (var i = 0; i < socials.Length; i++)
            {
                // Copies the loop counter, because a lambda that captured i directly would share
                // one variable and every button would open index socials.Length.
                var i1 = i;
                socials[i].onClick.AddListener(() => SocialClicked(i1));
            }

            editSocials.onClick.AddListener(EditSocials);
            description.onSubmitted.AddListener(OnDescriptionSubmitted);
        }

        private void OnDestroy()
        {
            _sSharedItemsWithLocalDataChanged.Dispose();
            _cSharedItemsWithLocalData.Dispose();
            App.Cells.PDb.Cells.Uploaded.Unsubscribe(Refresh);
        }

        /// <summary>
        /// Does nothing when the id is already active; _activePortfolioId starts at 0, so a first
        /// call with 0 opens no group.
        /// </summary>
        public void ShowPortfolioItem(int id)
        {
            if (id != _activePortfolioId)
            {
                _activePortfolioId = id;

                foreach (var g in portfolio) g.SetOpen(id == g.id);
            }
        }

        private void Close()
        {
            gameObject.SetActive(false);
            mainPage.SetActive(true);
        }

        private void EditSocials()
        {
            socialPage.SetActive(true);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The current user is reloaded only after the post succeeds; a failure at either step is
        /// only logged as a warning.
        /// </summary>
        private void OnDescriptionSubmitted(string newDescription)
        {
            _server.PostUserDescription(newDescription)
                .Then(_server.UpdateCurrentUniverseUser)
                .Catch(Debug.LogWarning);
        }

        /// <summary>
        /// Remembers the item's local ShareableId, falling back to its remote _id, so
        /// UpdateSelectedItems can find it again after a rebuild.
        /// </summary>
        private void PortfolioItemClicked(PortfolioItemUI item)
        {
            _lastItemClicked = item.Data.LocalData?.ShareableId ?? item.Data.RemoteData?._id;

            paletteUI.gameObject.SetActive(false);
            bankUI.gameObject.SetActive(false);
            themeUI.gameObject.SetActive(false);
            patternUI.gameObject.SetActive(false);

            // Only the clicked item stays marked as selected.
            foreach (var pi in _portfolioItems) pi.SetSelected(pi == item);

            var openPalette = item.Data.DataType == ShareDTO.SnapshotType;
            var openBank = item.Data.DataType == ShareDTO.BankType;
            var openTheme = item.Data.DataType == ShareDTO.ThemeType;
            var openPattern = false;

            // Assumes portfolio holds at least four groups, indexed palette, bank, theme, pattern;
            // openPattern is always false here.
            portfolio[0].SetOpen(openPalette);
            portfolio[1].SetOpen(openBank);
            portfolio[2].SetOpen(openTheme);
            portfolio[3].SetOpen(openPattern);

            // Only the palette panel is shown and loaded; bank and theme items just open their
            // group without a warning.
            if (openPalette)
            {
                paletteUI.gameObject.SetActive(true);
                paletteUI.LoadData(item);
            }
            else if (!openBank && !openTheme && !openPattern)
            {
                Debug.LogWarning("Unknown portfolio item type");
            }
        }

        private void Refresh()
        {
            _server.UpdateUniverseUser(null).Catch(Debug.LogWarning);
        }

        /// <summary>
        /// Order matters: UpdateSelectedItems searches _portfolioItems, so it must run after
        /// UpdatePortfolio has rebuilt them. A null value leaves the page unchanged.
        /// </summary>
        private void SharedItemsWithLocalDataChanged()
        {
            var shared = App.Cells.PDb.Cells.UniverseSelectedUserSharedItems.Value;
            var sharedItemWithLocals = _cSharedItemsWithLocalData.Value;

            if (shared == null) return;

            UpdateHeader(shared);
            UpdateSocials(shared);
            UpdatePortfolio(sharedItemWithLocals);
            UpdateSelectedItems();
        }

        private void SocialClicked(int i)
        {
            Application.OpenURL(_socialUrls[i]);
        }

        private void UpdateHeader(UserSharedItemsDTO shared)
        {
            userDisplayName.text = shared.user.name;
            username.text = "@" + shared.user.username;

            description.input.text = shared.user.description;
            description.input.readOnly = !shared.owned;
        }

        /// <summary>
        /// All existing item objects are destroyed and the list is cleared before recreating, so no
        /// stale entries or listeners remain.
        /// </summary>
        private void UpdatePortfolio(ReadOnlyList<SharedItemWithLocal> sharedItemWithLocals)
        {
            foreach (var pi in _portfolioItems) Destroy(pi.gameObject);

            _portfolioItems.Clear();

            foreach (var sil in sharedItemWithLocals)
            {
                var dataType = sil.DataType;

                // Types outside 0..3 are skipped with a warning; in-range types other than
                // snapshots match no case and get no entry.
                if (dataType == -1 || dataType > 3)
                {
                    Debug.LogWarning($"unknown shared item data type: {dataType}");
                    continue;
                }

                switch (dataType)
                {
                    case ShareDTO.SnapshotType:
                    {
                        var parent = portfolio[dataType].list;

                        // A group with no list container silently gets no items.
                        if (parent != null)
                        {
                            var item = PortfolioItemUI.CreateWithSharedData(parent, sharedItemUIPrefab, sil);
                            item.onClick.AddListener(PortfolioItemClicked);
                            _portfolioItems.Add(item);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reselects the item last clicked, else the first item; with no items, all four detail
        /// panels are hidden. For example, if the last click was removed, index is -1 and the first
        /// item is selected.
        /// </summary>
        private void UpdateSelectedItems()
        {
            // The local id is compared as a string, while the remote id is compared directly.
            var index = _portfolioItems.FindIndex(i => i.Data.LocalData?.ShareableId.ToString() == _lastItemClicked ||
                                                       i.Data.RemoteData?._id == _lastItemClicked);

            if (index > -1)
                PortfolioItemClicked(_portfolioItems[index]);
            else if (_portfolioItems.Count > 0)
                PortfolioItemClicked(_portfolioItems[0]);
            else
            {
                paletteUI.gameObject.SetActive(false);
                bankUI.gameObject.SetActive(false);
                themeUI.gameObject.SetActive(false);
                patternUI.gameObject.SetActive(false);
            }
        }

        private void UpdateSocials(UserSharedItemsDTO shared)
        {
            editSocials.gameObject.SetActive(shared.owned);

            // The socials string is comma-separated, one entry per button index; a null string
            // gives no entries.
            var slinks = shared.user.socials?.Split(',') ?? new string[0];

            for (var i = 0; i < socials.Length; i++)
            {
                // For "abc,,xyz", button 1 has a value but no text, so its URL gets an empty
                // handle, it shows only on the owner's page and it cannot be clicked. Button 3 and
                // later have no value and keep their old URL.
                var hasValue = slinks.Length > i;
                var hasText = hasValue && slinks[i].Length > 0;

                // Owners see every button so they can tell which are empty; other visitors see
                // only the buttons that have a handle.
                socials[i].gameObject.SetActive(shared.owned || hasText);
                socials[i].interactable = hasText;

                if (hasValue) _socialUrls[i] = _baseSocialUrls[i].Replace("<id>", slinks[i]);
            }
        }
    }
}
