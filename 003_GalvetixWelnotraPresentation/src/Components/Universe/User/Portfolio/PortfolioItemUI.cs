/*
 * One clickable entry in the portfolio list, built from a SharedItemWithLocal.
 * CreateWithSharedData instantiates the prefab, fills in the title, vibe count, most-vibed icon
 * and the shared and downloaded badges, and wires the button so a click raises onClick with this
 * item. SetSelected switches the background color for the entry that is selected.
 */
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.MathE;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio
{
    public class PortfolioItemUI : MonoBehaviour
    {
        [SerializeField] private UIManagerImage background;
        [SerializeField] private TMPro.TMP_Text title;
        [SerializeField] private TMPro.TMP_Text vibes;
        [SerializeField] private Image mostVibed;
        [SerializeField] private GameObject shared;
        [SerializeField] private GameObject downloaded;
        [SerializeField] private Sprite[] vibeSprites;
        [SerializeField] private Button button;

        /// <summary>
        /// The item this entry was built from. SelectedPortfolioItemUI reads it in LoadData.
        /// </summary>
        public SharedItemWithLocal Data { get; private set; }
        
        public UnityEvent<PortfolioItemUI> onClick = new UnityEvent<PortfolioItemUI>();

        public static PortfolioItemUI CreateWithSharedData(Transform parent, GameObject prefab, SharedItemWithLocal data)
        {
            var item = Create(parent, prefab);
            item.Data = data;
            item.title.text = data.Title;
            
            // Vibe info is hidden for local-only items and for remote items with no vibes.
            if (!data.IsRemote || data.RemoteData.totalVibes == 0)
            {
                item.vibes.gameObject.SetActive(false);
                item.mostVibed.gameObject.SetActive(false);
            }
            else if (data.IsRemote)
            {
                item.vibes.text = data.RemoteData.totalVibes.ToAbbreviated();
                // Finds the position of the largest vibe count, and on a tie the first one wins.
                // For example, vibes [2, 5, 5] gives index 1, so vibeSprites needs an entry for
                // every vibe position.
                var max = data.RemoteData.vibes.IndexOf(data.RemoteData.vibes.Max());
                item.mostVibed.sprite = item.vibeSprites[max];
            }

            // The shared badge marks items that are owned and remote. The downloaded badge marks
            // items that are not owned, are remote and have a local copy, so at most one of the
            // two badges is shown.
            var sharedVisual = data.Owned && data.IsRemote;
            item.shared.SetActive(sharedVisual); 
            item.downloaded.SetActive(!sharedVisual && !data.Owned && data.IsRemote && data.HasLocal);
            
            item.button.onClick.AddListener(item.Clicked);
            
            return item;
        }
        
        public void SetSelected(bool selected)
        {
            // Primary color marks the selected entry and Tertiary marks the rest.
            background.colorType = selected ? UIManagerImage.ColorType.Primary : UIManagerImage.ColorType.Tertiary;
        }
        
        private void Clicked()
        {
            onClick.Invoke(this);
        }

        private static PortfolioItemUI Create(Transform parent, GameObject prefab)
        {
            return Instantiate(prefab, parent).GetComponent<PortfolioItemUI>();
        }
    }
}
