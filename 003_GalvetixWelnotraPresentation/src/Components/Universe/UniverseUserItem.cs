/*
 * Builds one row of the universe user list from a UniverseUserDTO. The row shows both names, the
 * vibe total in abbreviated form with the icon of the largest vibe count, and one Tag child per
 * tag. Clicking the row's button raises onClicked with the same DTO, and UniverseMainPage listens
 * to that event.
 */
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.MathE;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class UniverseUserItem : MonoBehaviour
    {
        // Inspector

        [SerializeField] private Button button;
        [SerializeField] private TMP_Text displayName;
        [SerializeField] private TMP_Text userName;
        [SerializeField] private TMP_Text vibeCount;
        [SerializeField] private Image vibeIcon;
        [SerializeField] private Transform tagList;
        [SerializeField] private GameObject tagPrefab;

        [SerializeField] private Sprite[] vibeIcons;

        // Events

        public UnityEvent<UniverseUserDTO> onClicked;

        public static UniverseUserItem Create(Transform parent, GameObject prefab, UniverseUserDTO userDTO)
        {
            var item = Instantiate(prefab, parent).GetComponent<UniverseUserItem>();
            var totalVibes = userDTO.totalVibes ?? 0;
            // Missing totals count as 0, and missing vibe counts default to five zeros.
            var vibes = userDTO.vibes ?? new List<int> { 0, 0, 0, 0, 0 };

            item.displayName.text = userDTO.name;
            item.userName.text = "@" + userDTO.username;
            // With no vibes at all, the count and the icon are hidden instead of showing zero.
            if (totalVibes == 0)
            {
                item.vibeCount.gameObject.SetActive(false);
                item.vibeIcon.gameObject.SetActive(false);
            }
            else
            {
                // The index of the largest count picks the icon. On a tie IndexOf returns the
                // first one, so {2,5,5,0,1} gives index 1.
                var max = vibes.IndexOf(vibes.Max());
                item.vibeCount.text = totalVibes.ToAbbreviated();
                item.vibeIcon.sprite = item.vibeIcons[max];
            }
            // A null tag list creates no Tag children.
            foreach (var tagDTO in userDTO.tags ?? Enumerable.Empty<TagDTO>())
            {
                _ = Tag.Create(item.tagList, item.tagPrefab, tagDTO);
            }
            // The lambda captures userDTO, so each row reports its own user.
            item.button.onClick.AddListener(() => item.onClicked.Invoke(userDTO));
            return item;
        }
    }
}
