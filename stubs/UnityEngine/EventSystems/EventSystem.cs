// Stands in for UnityEngine.EventSystems' EventSystem and UIBehaviour, and the handler interfaces beyond
// the pointer ones: the event system keeps the selected object and tells it when it is selected and
// deselected. There is no input module: a test or the player sends pointer events to the handlers.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerMoveHandler : IEventSystemHandler
    {
        void OnPointerMove(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    /// <summary>The base of the UI components; its messages are virtual for them to extend.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        /// <summary>
        /// The scene's event system. Scenes are not built here, so one is made (and kept across scene
        /// loads) the first time it is asked for and none is enabled.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    _current = go.AddComponent<EventSystem>();
                }

                return _current;
            }
        }

        public GameObject currentSelectedGameObject => _selected;

        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            if (_current == null) _current = this;
        }

        protected override void OnDisable()
        {
            if (_current == this) _current = null;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == _selected) return;
            alreadySelecting = true;
            try
            {
                var previous = _selected;
                _selected = selected;
                if (previous != null)
                    foreach (var handler in previous.GetComponents<IDeselectHandler>())
                        handler.OnDeselect(pointer);
                if (selected != null)
                    foreach (var handler in selected.GetComponents<ISelectHandler>())
                        handler.OnSelect(pointer);
            }
            finally
            {
                alreadySelecting = false;
            }
        }
    }
}
