/*
 * Lets a list item be reordered by dragging a handle along one axis, chosen by vertical.
 * OnPointerDown records the item's sibling index, parent list, resting position and any enclosing
 * ScrollRect, and locks that ScrollRect on the drag axis. OnDrag moves along the axis and swaps
 * the item with any sibling it comes within swapDistance of, while Update auto-scrolls when the
 * pointer leaves the viewport. OnPointerUp snaps the item into its last slot, reports old and new
 * indices through swap, and restores scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.DragAndDrop {
  public class DragHandle : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {
    [SerializeField] public RectTransform draggable;
    /// <summary>
    /// Compared against the world distance truncated to an int, so with 1 a sibling 1.7 units away
    /// still triggers a swap.
    /// </summary>
    [SerializeField] public int swapDistance = 1;
    [SerializeField] public bool followPointer = true;
    [SerializeField] public bool vertical = true;

    /// <summary>
    /// Invoked on release with the sibling index at pointer down and the final one; both are equal
    /// when nothing was swapped.
    /// </summary>
    public UnityEvent<int, int> swap;
    private Camera _camera;

    /// <summary>
    /// World position of the slot the dragged item returns to on release, moved to the vacated slot
    /// after every swap.
    /// </summary>
    private Vector3 _currentPos;
    private bool _dragging;
    private int _index;

    private Transform _list;
    private int _listItems;

    private Vector3 _pointerPos;
    private ScrollRect _scrollView;

    private void Update() {
      if (!_dragging || _scrollView == null) {
        return;
      }

      var corners = new Vector3[4];
      _scrollView.viewport.GetWorldCorners(corners);

      // Extent of the viewport along the drag axis; taking min and max over all four corners
      // avoids relying on corner order.
      var viewportMin = Mathf.Min(Get(corners[0]), Get(corners[1]), Get(corners[2]), Get(corners[3]));
      var viewportMax = Mathf.Max(Get(corners[0]), Get(corners[1]), Get(corners[2]), Get(corners[3]));
      var pointer = Get(_pointerPos);

      var current = _scrollView.normalizedPosition;

      // Past the low edge the normalized position drops by 0.01 per frame unless the item is
      // already last, past the high edge it rises unless the item is first.
      if (pointer < viewportMin && draggable.GetSiblingIndex() != _listItems - 1) {
        _scrollView.normalizedPosition -= vertical ? new Vector2(0f, 0.01f) : new Vector2(0.01f, 0f);
      } else if (pointer > viewportMax && draggable.GetSiblingIndex() != 0) {
        _scrollView.normalizedPosition += vertical ? new Vector2(0f, 0.01f) : new Vector2(0.01f, 0f);
      }

      var now = _scrollView.normalizedPosition;

      // If the scrollbar value is already outside 0 to 1 and this frame's step pushed it further
      // out, the step is undone.
      if (vertical) {
        if (_scrollView.verticalScrollbar.value < 0 && now.y < current.y ||
            _scrollView.verticalScrollbar.value > 1 && now.y > current.y) {
          _scrollView.normalizedPosition = current;
        }
      } else if (_scrollView.horizontalScrollbar.value < 0 && now.x < current.x ||
                 _scrollView.horizontalScrollbar.value > 1 && now.x > current.x) {
        _scrollView.normalizedPosition = current;
      }
    }

    public void OnDrag(PointerEventData eventData) {
      _pointerPos = CalculatePosition(eventData);

      // On a hit the pointer snaps to that sibling's axis coordinate, the sibling moves to the old
      // slot's coordinate, and the dragged item takes its sibling index.
      for (var i = 0; i < _listItems; i++) {
        if (i == draggable.GetSiblingIndex()) {
          continue;
        }

        var item = _list.GetChild(i);

        if ((int) Vector3.Distance(_pointerPos, item.position) <= swapDistance) {
          var current = item.position;

          _pointerPos = Set(_pointerPos, Get(current));
          current = Set(current, Get(_currentPos));
          item.position = current;
          draggable.SetSiblingIndex(item.GetSiblingIndex());
          _currentPos = _pointerPos;
        }
      }

      if (followPointer) {
        draggable.position = _pointerPos;
      }

      // Marks a drag in progress so Update begins auto-scrolling.
      _dragging = true;
    }

    public void OnPointerDown(PointerEventData eventData) {
      _pointerPos = CalculatePosition(eventData);
      _scrollView = GetComponentInParent<ScrollRect>();
      _index = draggable.GetSiblingIndex();
      _list = draggable.parent.transform;
      _listItems = _list.childCount;
      _currentPos = draggable.position;
      _camera = Camera.main;

      // Turning off scrolling on the drag axis keeps the ScrollRect from moving with the drag;
      // OnPointerUp turns it back on.
      if (_scrollView != null) {
        if (vertical) {
          _scrollView.vertical = false;
        } else {
          _scrollView.horizontal = false;
        }
      }
    }

    public void OnPointerUp(PointerEventData eventData) {
      // Snaps the item into its slot even when followPointer left it under the pointer.
      draggable.position = _currentPos;
      swap.Invoke(_index, draggable.GetSiblingIndex());
      _dragging = false;

      if (_scrollView != null) {
        if (vertical) {
          _scrollView.vertical = true;
        } else {
          _scrollView.horizontal = true;
        }
      }

      // The rebuild lets a parent layout group re-place children after the manual position
      // changes.
      var layout = GetComponentInParent<LayoutGroup>();

      if (layout != null) {
        LayoutRebuilder.MarkLayoutForRebuild(layout.GetComponent<RectTransform>());
      }
    }

    private Vector3 CalculatePosition(PointerEventData eventData) {
      RectTransformUtility.ScreenPointToWorldPointInRectangle(draggable, eventData.position, _camera, out var position);

      // The off-axis coordinate is copied from the item so it moves only along the drag axis.
      if (vertical) {
        position.x = draggable.position.x;
      } else {
        position.y = draggable.position.y;
      }
      
      return position;
    }

    /// <summary>
    /// Reads the drag-axis coordinate; Vector3 arguments convert implicitly, dropping z.
    /// </summary>
    private float Get(Vector2 vector) {
      return vertical ? vector.y : vector.x;
    }

    private Vector3 Set(Vector3 vector, float value) {
      if (vertical) {
        vector.y = value;
      } else {
        vector.x = value;
      }

      return vector;
    }
  }
}
