/*
 * On Awake, rebuilds the window manager's window list from inspector pairs of a TabButton and a
 * window object, replacing whatever list the manager held. Pairs missing either side are skipped.
 * Each kept button gets the manager injected, and its text becomes the window name, so the same
 * string names the window and is passed to OpenPanel on click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Michsky.UI.ModernUIPack;

namespace Galvetix.Welnotra.Presentation.Components.MUIExtensions {
    [ExecuteAlways]
    public class WindowManagerExtensions : MonoBehaviour {

        [SerializeField] private WindowManager manager;
        [SerializeField] private List<WindowButtonItem> items = new List<WindowButtonItem>();

        private void Awake() {
            if (manager != null) {
                manager.windows.Clear();
                manager.windows = items
                    .Where(item => item.button != null && item.window != null)
                    .Select(item => {
                        // This side effect runs once per kept item because ToList evaluates the
                        // query immediately.
                        item.button.windowManager = manager;
                        return item.ToWindowItem();
                    }).ToList();
            }
        }

        [Serializable] private class WindowButtonItem {
            public TabButton button;
            public GameObject window;

            public WindowManager.WindowItem ToWindowItem() {
                // Only true nulls are caught here. From Awake the Where filter has already dropped
                // pairs that Unity reports as missing.
                if (ReferenceEquals(button, null) || ReferenceEquals(window, null))
                    throw new ApplicationException("button and window cannot be null");
                return new WindowManager.WindowItem {
                    buttonObject = button.gameObject,
                    windowObject = window,
                    windowName = button.text
                };
            }
        }
    }
}
