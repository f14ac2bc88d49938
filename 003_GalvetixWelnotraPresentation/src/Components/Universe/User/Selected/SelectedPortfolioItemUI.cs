/*
 * Base for the detail panel that shows one selected portfolio item. LoadData copies the item from
 * a PortfolioItemUI and refreshes the description, vibes, tags and cloud button from it. Start
 * wires three actions to the server singleton: the cloud button shares an item or subscribes to
 * it, a vibe button posts a vibe and reloads the selected user's items, and a submitted
 * description is saved to the server, the local database, or both. Start must run before any of
 * these handlers fire, because it looks up the server.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Utils.Serialization;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using UnityEngine;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Selected
{
    public abstract class SelectedPortfolioItemUI : Animated
    {
        [SerializeField] private TMPro.TMP_Text title;
        [SerializeField] private EditableField description;
        [SerializeField] private Transform tagList;
        [SerializeField] private GameObject tagPrefab;
        [SerializeField] private GameObject vibeContainer;
        [SerializeField] private VibeUI[] vibes;
        [SerializeField] private Sprite downloadIcon;
        [SerializeField] private Sprite uploadIcon;
        [SerializeField] private Button cloudButton;
        
        /// <summary>
        /// Tag objects made for the current item. They are destroyed on the next UpdateTags so tags
        /// never pile up.
        /// </summary>
        private readonly List<Tag> _tags = new List<Tag>();
        private bool _readOnly;
        private SharedItemWithLocal _selectedItem;
        private CymasphereServer _server;
        
        private void Start()
        {
            _server = PersistentGameObjectSingleton<CymasphereServer>.Instance;
            _server.ShouldNotBeNull();
            
            // Cloud button sets up base functionality for all Portfolio item types that need DownloadOrShare functionality
            cloudButton.onClick.AddListener(OnCloudButtonPressed);
            
            // Each vibe button's position in the array is used as its icon index, and UpdateVibes
            // uses the same order for the counts.
            for (int i = 0; i < vibes.Length; i++)
            {
                var vibe = vibes[i];
                vibe.SetIcon(i);
                vibe.onClick.AddListener(VibeClicked);
            }
            
            description.onSubmitted.AddListener(OnDescriptionSubmitted);
        }

        /// <summary>
        /// Every Update method reads _selectedItem, so it is assigned before them.
        /// </summary>
        public virtual void LoadData(PortfolioItemUI item)
        {
            _selectedItem = item.Data;
            
            UpdateDescription();
            UpdateVibes();
            UpdateTags();
            UpdateCloudButton();
        }

        private void OnCloudButtonPressed()
        {
            if (_selectedItem == null) return;
            
            // Upload shares the local data with an empty tag list. The button stays disabled after
            // success and is enabled again only if sharing fails.
            if (_selectedItem.Upload)
            {
                cloudButton.interactable = false;
                _server.ShareItem(
                    _selectedItem.Title,
                    _selectedItem.Description,
                    new List<string>(),
                    true,
                    dataType: _selectedItem.DataType,
                    _selectedItem.LocalData
                    ).Catch(e =>
                {
                    Debug.LogWarning(e);
                    cloudButton.interactable = true;
                });
            }
            else if (_selectedItem.Download)
            {
                cloudButton.interactable = false;
                // A download posts the special vibe value -1 with subscribed set to true, then
                // refreshes subscriptions. Failures are only logged, and the button stays
                // disabled.
                _server.PostVibe(
                        _selectedItem.RemoteData, 
                        (Vibe) (-1),
                        subscribed: true
                    ).Then(_ => _server.UpdateSubscriptions()).Catch(Debug.LogWarning);
            }
        }
        
        private void OnDescriptionSubmitted(string newDescription)
        {
            var remote = _selectedItem.RemoteData;
            var local = _selectedItem.LocalData;
            // An owned remote item is re-serialized and uploaded, and its local copy is changed
            // only after the server accepts it. A remote item without a ShareableEntry is left
            // alone. A local-only item is changed in the database directly.
            if (remote?.ShareableEntry != null)
            {
                remote.description = newDescription;
                remote.ShareableEntry.Description = newDescription;
                remote.data = Serializer.SerializeServer(remote.ShareableEntry);
                _server.UpdateSharedItem(remote)
                    .ThenOnMainThread(() =>
                    {
                        if (local != null)
                        {
                            // The database write happens in the main-thread continuation, and the
                            // current universe user is refreshed only after that step.
                            DbUtils.UpdateDb(rep => rep.Find<IShareableEntry>(local.ShareableId).Description = newDescription, false);
                        }
                    })
                    .Then(_server.UpdateCurrentUniverseUser)
                    .Catch(Debug.LogWarning);
            }
            else if (remote == null && local != null)
            {
                DbUtils.UpdateDb(rep => rep.Find<IShareableEntry>(local.ShareableId).Description = newDescription, false);
            }
        }
        
        private void SetVibesInteractable(bool interactable)
        {
            foreach (var vibe in vibes)
            {
                vibe.SetInteractable(interactable);
            }
        }

        private void UpdateCloudButton()
        {
            cloudButton.image.sprite = _selectedItem.Upload ? uploadIcon : downloadIcon;
            // The button only works when the item can be uploaded or downloaded. Otherwise it
            // shows the download icon, disabled.
            cloudButton.interactable = _selectedItem.Upload || _selectedItem.Download;
        }

        private void UpdateDescription()
        {
            title.text = _selectedItem.Title;
            description.input.text = _selectedItem.Description;
            // Only the owner can edit the description.
            description.input.readOnly = !_selectedItem.Owned;
        }

        private void UpdateTags()
        {
            foreach (var tag in _tags)
            {
                Destroy(tag.gameObject);
            }
            
            _tags.Clear();
            if (_selectedItem.IsRemote)
            {
                foreach (var tagDTO in _selectedItem.RemoteData.tags)
                {
                    _tags.Add(Tag.Create(tagList, tagPrefab, tagDTO));
                }
            }
        }

        private void UpdateVibes()
        {
            vibeContainer.SetActive(_selectedItem.IsRemote);
            // Owners cannot vibe their own items, and items still marked for download cannot be
            // vibed either.
            SetVibesInteractable(!_selectedItem.Owned && !_selectedItem.Download);

            foreach (var vibeUI in vibes)
            {
                // Counts are reset first so a local-only item shows no numbers from the item shown
                // before.
                vibeUI.SetCount(0);
            }
            
            if (_selectedItem.IsRemote)
            {
                var dto = _selectedItem.RemoteData;
                for (int i = 0; i < vibes.Length; i++)
                {
                    // Counts are copied by position, so dto.vibes must have at least as many
                    // entries as there are vibe buttons.
                    vibes[i].SetCount(dto.vibes[i]);
                }
            }
        }

        private void VibeClicked(VibeUI vibe)
        {
            // The buttons are disabled while the post is in progress and enabled again only on
            // failure, which stops duplicate vibes.
            SetVibesInteractable(false);
            var server = PersistentGameObjectSingleton<CymasphereServer>.Instance;
            server
                .PostVibe(_selectedItem.RemoteData, vibe.Vibe)
                .Then(_ => server.UpdateUniverseUser(Cells.PDb.Cells.UniverseSelectedUserSharedItems.Value.user._id))
                .CatchOnMainThread(e =>
                {
                    Debug.LogWarning(e);
                    SetVibesInteractable(true);
                });
        }
    }
}
