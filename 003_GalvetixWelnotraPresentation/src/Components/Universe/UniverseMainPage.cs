/*
 * Runs the universe main page. It downloads an article text and passes it to the ArticleParser,
 * and it lists server users six per page, with search and pagination. Start wires the controls and
 * marks the page initialized, so OnEnable reloads articles and users each time the page is shown
 * again. Clicking the current-user button or a user row asks the server to update that user. It
 * then hides this page and shows the user page, with the loading screen covering the request.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Galvetix.Welnotra.Presentation.Server;
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI;
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Assertions;
using RSG;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class UniverseMainPage : MonoBehaviour
    {
        // Inspector

        [SerializeField] private UnityEngine.UI.Button currentUserButton;
        [SerializeField] private TMP_InputField search;

        [SerializeField] private Transform usersList;
        [SerializeField] private GameObject userItemPrefab;
        [SerializeField] private Pagination userPagination;

        [SerializeField] private ArticleParser parser;

        [SerializeField] private GameObject userPage;
        [SerializeField] private GameObject loadingScreen;

        // Fields

        private readonly List<UniverseUserItem> _userItems = new();
        private bool _initialized;

        private CymasphereServer _server;

        // MonoBehaviour

        private void Start()
        {
            _server = PersistentGameObjectSingleton<CymasphereServer>.Instance.ShouldNotBeNull();
            currentUserButton.onClick.AddListener(CurrentUserClicked);

            // 10 is only a starting value. The first RefreshUsers lowers it to the pages found to
            // have users, and every page change fetches the list again.
            userPagination.MaxPages = 10;
            userPagination.onPageChanged.AddListener((_) => RefreshUsers());

            search.onSubmit.AddListener(Search);

            // This flag is set only here, so the OnEnable call that Unity makes before Start is
            // skipped while _server is still unset. The first load then happens once, from Start.
            _initialized = true;
            StartCoroutine(FetchArticles());
            RefreshUsers();
        }

        private void OnEnable()
        {
            if (!_initialized)
                return;
            StartCoroutine(FetchArticles());
            RefreshUsers();
        }

        // UI Callbacks

        private void CurrentUserClicked()
        {
            loadingScreen.SetActive(true);
            // The last step follows Catch, so the loading screen is hidden whether the update
            // succeeded or failed.
            _server.UpdateCurrentUniverseUser()
                .ThenOnMainThread(ShowUserPage)
                .Catch(Debug.LogWarning)
                .ThenOnMainThread(() => loadingScreen.SetActive(false));
        }

        // Actions

        private IEnumerator FetchArticles()
        {
            loadingScreen.SetActive(true);
            var request = UnityWebRequest.Get("https://content.example:4223/articles.txt");
            yield return request.SendWebRequest();

            // Articles are parsed only after a successful request. A failed one still hides the
            // loading screen and creates no articles.
            if (request.result == UnityWebRequest.Result.Success)
            {
                // Waits for the parser to finish building articles before the loading screen is
                // hidden.
                yield return parser.CreateArticles(request.downloadHandler.text);
            }
            loadingScreen.SetActive(false);
        }
        
        private void RefreshUsers()
        {
            // clear old users
            foreach (var item in _userItems)
                Destroy(item.gameObject);
            // Old rows are removed before the request starts, so the list stays empty while the
            // server answers.
            _userItems.Clear();

            var tags = new List<TagDTO>();

            // Three requests run one after another, each for six users with the search text and an
            // empty tag list. A failure in any of them skips the rest and is only logged as a
            // warning.
            _server.GetUniverseUsers(userPagination.Page, 6, search.text, tags)
                .Then(users =>
                {
                    // MaxPages first drops to the current page, then rises by up to two pages if
                    // those pages have users. For example, on page 3 with users on page 4 but none
                    // on page 5, it ends at 4.
                    userPagination.MaxPages = userPagination.Page;
                    foreach (var userDTO in users)
                    {
                        var item = UniverseUserItem.Create(usersList, userItemPrefab, userDTO);
                        item.onClicked.AddListener(UserItemClicked);
                        _userItems.Add(item);
                    }
                })
                .Then(() => _server.GetUniverseUsers(userPagination.Page + 1, 6, search.text, tags))
                .Then(nextPage =>
                {
                    if (nextPage.Count > 0) userPagination.MaxPages = userPagination.Page + 1;
                })
                .Then(() => _server.GetUniverseUsers(userPagination.Page + 2, 6, search.text, tags))
                .Then(finalPage =>
                {
                    if (finalPage.Count > 0) userPagination.MaxPages = userPagination.Page + 2;
                })
                .Catch(Debug.LogWarning);
        }
        
        private void Search(string input)
        {
            // A new query goes back to page 1 so its first results are shown.
            userPagination.Page = 1;
            RefreshUsers();
        }

        private void ShowUserPage()
        {
            loadingScreen.SetActive(false);
            userPage.SetActive(true);
            // Deactivating this object hands control to the user page. OnEnable loads fresh data
            // when the page comes back.
            gameObject.SetActive(false);
        }
        
        private void UserItemClicked(UniverseUserDTO userDTO)
        {
            loadingScreen.SetActive(true);
            // Same flow as CurrentUserClicked, but it updates the clicked user by id.
            _server.UpdateUniverseUser(userDTO._id)
                .ThenOnMainThread(ShowUserPage)
                .Catch(Debug.LogWarning)
                .ThenOnMainThread(() => loadingScreen.SetActive(false));
        }
    }
}
