/*
 * Drives a pager made of previous/next buttons and three numbered buttons that show three
 * consecutive pages around the current one. Page and MaxPages hold the state, and every assignment
 * to Page refreshes button states and labels through UpdatePages. The click handlers move the page
 * by the gap between the current page and the number the clicked button shows. onPageChanged
 * reports new page numbers to listeners.
 */
using System;
using Galvetix.Welnotra.Utils.MathE;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class Pagination : MonoBehaviour
    {
        [SerializeField]
        private Button left;
        [SerializeField] 
        private Button right;
        [SerializeField] 
        private Button first;
        [SerializeField] 
        private Button second;
        [SerializeField] 
        private Button third;

        public UnityEvent<int> onPageChanged;

        private int _maxPages = 1;

        private int _page = 1;

        public int MaxPages
        {
            get => _maxPages;
            set
            {
                _maxPages = Math.Max(1, value);
                // Shrinking MaxPages pulls Page back into range and, through the Page setter,
                // redraws the buttons.
                Page = Page.Clamp(1, _maxPages);
            }
        }

        public int Page
        {
            get => _page;
            set
            {
                // Only the lower bound is enforced here; the upper bound comes from the MaxPages
                // setter and from IncrementPage.
                var v = Math.Max(1, value);
                if (_page != v)
                {
                    _page = v;
                    onPageChanged.Invoke(_page);
                }
                // Runs even when the page is unchanged, so reassigning Page redraws the buttons.
                UpdatePages();
            }
        }

        private void Start()
        {
            left.onClick.AddListener(() => IncrementPage(-1));
            right.onClick.AddListener(() => IncrementPage(+1));
            first.onClick.AddListener(() =>
            {
                // Moves to the page the first button shows. On the last page that label is Page-2:
                // MaxPages 5 and Page 5 give labels 3, 4, 5 and a jump to 3. Elsewhere the label
                // is Page-1.
                if (Page > 1)
                    IncrementPage(Page == MaxPages ? -2 : -1);
            });
            second.onClick.AddListener(() =>
            {
                if (Page == 1)
                    IncrementPage(+1);
                else if(Page == MaxPages)
                    IncrementPage(-1);
            });
            third.onClick.AddListener(() =>
            {
                if (Page == 1)
                    IncrementPage(+2);
                else if(Page != MaxPages)
                    IncrementPage(+1);
            });
        }

        private void IncrementPage(int amount)
        {
            // Clamped to 1..MaxPages, so the arrows do nothing at either end.
            var v = (Page + amount).Clamp(1, MaxPages);
            if (Page != v)
            {
                Page = v;
                onPageChanged.Invoke(Page);
            }
        }

        private void UpdatePages()
        {
            left.interactable = Page > 1;
            right.interactable = Page < MaxPages;
            second.gameObject.SetActive(MaxPages > 1);
            third.gameObject.SetActive(MaxPages > 2);
            var fp = first.GetComponent<TMP_Text>();
            var sp = second.GetComponent<TMP_Text>();
            var tp = third.GetComponent<TMP_Text>();
            // Page 1 shows labels 1, 2, 3. The last page (when MaxPages > 2) shows Page-2 through
            // Page, and any other page shows Page-1 through Page+1. The current page's label is
            // white and the rest are gray.
            if (Page == 1)
            {
                fp.text = "1";
                sp.text = "2";
                tp.text = "3";
                
                fp.color = Color.white;
                sp.color = Color.gray;
                tp.color = Color.gray;
            }
            else if(MaxPages > 2 && Page == MaxPages)
            {
                fp.text = (Page - 2).ToString();
                sp.text = (Page - 1).ToString();
                tp.text = (Page).ToString();
                
                fp.color = Color.gray;
                sp.color = Color.gray;
                tp.color = Color.white;
            }
            else
            {
                fp.text = (Page - 1).ToString();
                sp.text = (Page).ToString();
                tp.text = (Page + 1).ToString();
                
                fp.color = Color.gray;
                sp.color = Color.white;
                tp.color = Color.gray;
            }
        }
    }
}
