/*
 * Shows a titled image link: the title becomes a clickable rich-text link, and the texture is
 * downloaded from the same URL into a RawImage. OnValidate starts the download whenever inspector
 * values change, and Create sets the fields and calls it directly so the download also runs for
 * copies made at runtime.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    public class ArticleImage : MonoBehaviour
    {
        [SerializeField] private TMP_Text textBox;
        [SerializeField] private RawImage image;
        [SerializeField] private string title;
        [SerializeField] private string imageUrl;
        
        private void OnValidate()
        {
            // The scene check limits the download to objects placed in a scene, so a prefab asset
            // being edited does not trigger it.
            if (image && textBox && gameObject.scene.name != null)
            {
                StopAllCoroutines();
                StartCoroutine(FetchThumbnail());
            }
        }
        
        public static ArticleImage Create(Transform parent, GameObject prefab, string title, string url)
        {
            var item = Instantiate(prefab, parent).GetComponent<ArticleImage>();
            item.title = title;
            item.imageUrl = url;

            // The fields are set after Instantiate, so the fetch is started here explicitly to use
            // them.
            item.OnValidate();

            return item;
        }
        
        private IEnumerator FetchThumbnail()
        {
            // The link tag carries the URL, and the color and underline tags make the title look
            // like a hyperlink.
            textBox.text = $"<link={imageUrl}><color=\"lightblue\"><u>{title}</u></color></link>";

            var handler = new DownloadHandlerTexture();
            var imageRequest = UnityWebRequest.Get(imageUrl);
            imageRequest.downloadHandler = handler;
            yield return imageRequest.SendWebRequest();

            if (imageRequest.result == UnityWebRequest.Result.Success) {
                image.texture = handler.texture;
            } else {
                // On failure the text link stays in place and the image keeps whatever texture it
                // had.
                Debug.LogWarning($"Unable to fetch image: {imageRequest.error}");
            }
        }
        
        public void OpenUrl()
        {
            Application.OpenURL(imageUrl);
        }
    }
}
