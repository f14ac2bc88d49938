/*
 * Base for sidebar buttons. RequireComponent keeps an IconButton on the object and OnValidate
 * assigns it when empty. Awake asserts that its inner Button exists and routes clicks to the
 * subclass's OnClick, so subclass Awake methods must call base.Awake.
 */
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Sidebar.Abstract
{
    [RequireComponent(typeof(IconButton))]
    public abstract class SidebarButton : Animated
    {
        [SerializeField] public IconButton iconButton;

        protected abstract void OnClick();

        protected void Awake()
        {
            iconButton.button.ShouldNotBeNull();
            iconButton.button.onClick.AddListener(OnClick);
        }

        protected void OnValidate()
        {
            if (iconButton == null)
            {
                iconButton = GetComponent<IconButton>();
            }
        }
    }
}
