/*
 * Shows a titled video link with its thumbnail. The title becomes a clickable rich-text link to
 * the stored video URL. A video id is extracted from that URL and used to download a thumbnail
 * from img.youtube.com into a RawImage. As with ArticleImage, Create sets the fields and calls
 * OnValidate itself to start the download.
 */
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    public class ArticleVideo : MonoBehaviour
    {
        [SerializeField] private TMP_Text textBox;
        [SerializeField] private RawImage image;
        [SerializeField] private string title;
        [SerializeField] private string youtubeURL;

        private static readonly Regex _videoIdRegex = new Regex(
            @"^.*(?:(?:youtu\.be\/|v\/|vi\/|u\/\w\/|embed\/|shorts\/)|(?:(?:watch)?\?v(?:i)?=|\&v(?:i)?=))([^#\&\?]*).*",
            RegexOptions.Compiled);

        private void OnValidate()
        {
            // Unlike ArticleImage, this also requires the component to be active and enabled,
            // because a coroutine cannot be started on an inactive object.
            if (isActiveAndEnabled && image && textBox && gameObject.scene.name != null)
            {
                StopAllCoroutines();
                StartCoroutine(FetchThumbnail());
            }
        }

        public static ArticleVideo Create(Transform parent, GameObject prefab, string title, string url)
        {
            var item = Instantiate(prefab, parent).GetComponent<ArticleVideo>();
            item.title = title;
            item.youtubeURL = url;

            item.OnValidate();

            return item;
        }

        private IEnumerator FetchThumbnail()
        {
            textBox.text = $"<link={youtubeURL}><color=\"lightblue\"><u>{title}</u></color></link>";

            // A URL the pattern does not match gives an empty id, which still ends up in the
            // thumbnail path.
            string videoId = ParseVideoId(youtubeURL);
            string url = $"https://img.youtube.com/vi/{videoId}/0.jpg";

            var handler = new DownloadHandlerTexture();
            var thumbnailRequest = UnityWebRequest.Get(url);
            thumbnailRequest.downloadHandler = handler;
            yield return thumbnailRequest.SendWebRequest();

            if (thumbnailRequest.result == UnityWebRequest.Result.Success)
            {
                image.texture = handler.texture;
            }
            else
            {
                Debug.LogWarning($"Unable to fetch thumbnail: {thumbnailRequest.error}");
            }
        }

        public void OpenUrl()
        {
            Debug.Log(youtubeURL);
            Application.OpenURL(youtubeURL);
        }

        /// <summary>
        /// Returns group 1 of the id pattern, or an empty string when the URL does not match.
        /// </summary>
        private string ParseVideoId(string url)
        {
            var match = _videoIdRegex.Match(url);
            if (!match.Success)
            {
                return string.Empty;
            }

            return match.Groups[1].Value;
        }
    }
}
