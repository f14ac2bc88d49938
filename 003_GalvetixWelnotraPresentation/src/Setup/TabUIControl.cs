/*
 * Provides keyboard navigation between UI selectables on non-mobile platforms, and destroys itself
 * on mobile. Each frame reads the currently selected element and moves the selection on a key
 * press. Tab picks a neighbour not yet visited in the current Tab walk, preferring right, then
 * left, then down, then up. Up and down arrows always move directly. Left and right arrows move
 * only when the selection is not a multiline text field.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Setup {
public class TabUIControl : PersistentGameObjectSingleton<TabUIControl> {
  private readonly List<Selectable> _tabHistory = new List<Selectable>();
  private Selectable _lastSelectedWithTab;

  private void Start() {
    if (Platform.Mobile) Destroy(gameObject);
  }

  private void Update() {
    if (Platform.Mobile) return;

    var go = EventSystem.current.currentSelectedGameObject;

    if (go == null) return;

    var sel = go.GetComponent<Selectable>();
    var inputField = sel as TMP_InputField;

    // A selection changed by anything other than this Tab handling, such as a click, starts a
    // fresh Tab walk.
    if (sel != _lastSelectedWithTab) _tabHistory.Clear();

    var inputIsMultiline = inputField != null && inputField.multiLine;

    Selectable next = null;

    if (Input.GetKeyDown(KeyCode.Tab)) {
      if (!_tabHistory.Contains(sel)) _tabHistory.Add(sel);
      var selectableLeft = sel.FindSelectableOnLeft();
      var selectableRight = sel.FindSelectableOnRight();
      var selectableUp = sel.FindSelectableOnUp();
      var selectableDown = sel.FindSelectableOnDown();

      // Two passes: if every neighbour is already in the history, the first pass clears it and the
      // second picks again. For example, A's right is B and B's left is A: Tab from B finds A
      // visited, clears the history, then returns to A.
      var i = 0;
      while (next == null && i < 2) {
        i++;
        if (selectableRight != null && !_tabHistory.Contains(selectableRight)) {
          _tabHistory.Add(selectableRight);
          next = selectableRight;
        }
        else if (selectableLeft != null && !_tabHistory.Contains(selectableLeft)) {
          _tabHistory.Add(selectableLeft);
          next = selectableLeft;
        }
        else if (selectableDown != null && !_tabHistory.Contains(selectableDown)) {
          _tabHistory.Add(selectableDown);
          next = selectableDown;
        }
        else if (selectableUp != null && !_tabHistory.Contains(selectableUp)) {
          _tabHistory.Add(selectableUp);
          next = selectableUp;
        }
        else {
          _tabHistory.Clear();
        }
      }

      _lastSelectedWithTab = next;
    }
    else if (Input.GetKeyDown(KeyCode.DownArrow)) {
      next = sel.FindSelectableOnDown();
    }
    else if (Input.GetKeyDown(KeyCode.UpArrow)) {
      next = sel.FindSelectableOnUp();
    }
    else if (!inputIsMultiline) {
      if (Input.GetKeyDown(KeyCode.LeftArrow))
        next = sel.FindSelectableOnLeft();
      else if (Input.GetKeyDown(KeyCode.RightArrow))
        next = sel.FindSelectableOnRight();
    }

    MoveNext(next);
  }

  /// <summary>
  /// A null target leaves the selection unchanged.
  /// </summary>
  private void MoveNext(Selectable next) {
    if (next != null)
      EventSystem.current.SetSelectedGameObject(next.gameObject, new BaseEventData(EventSystem.current));
  }
}
}
