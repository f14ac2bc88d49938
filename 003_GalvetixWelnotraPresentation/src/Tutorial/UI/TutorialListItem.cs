/*
 * One entry in the tutorials list. It shows its tutorial's title and colours its completion image
 * by whether the account's completed list contains the tutorial's id. It forwards clicks through
 * tutorialItemClicked, passing itself, and Selected toggles its highlight object.
 */
using Galvetix.Welnotra.App;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.UI {
    public class TutorialListItem : MonoBehaviour {
        [SerializeField] private Tutorials.Tutorial tutorial;
        [SerializeField] private TMP_Text title;
        [SerializeField] private Image completed;
        [SerializeField] private GameObject highlight;

        public UnityEvent<TutorialListItem> tutorialItemClicked;

        private bool _selected = false;

        public Tutorials.Tutorial Tutorial => tutorial;

        public bool Selected {
            get => _selected;
            set {
                _selected = value;
                highlight.SetActive(_selected);
            }
        }

        private void Start() {
            title.text = tutorial.title;
            App.Cells.Db.Cells.AccountData.Subscribe(OnAccountDataChanged, true);
            
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Keeps the title in step while editing in the inspector; the null checks skip partly
        /// assigned components.
        /// </summary>
        private void OnValidate() {
            if (tutorial != null && title != null) {
                title.text = tutorial.title;
            }
        }

        void OnAccountDataChanged() {
            // The id is cast to int for the lookup, and the colour is recomputed whenever
            // AccountData changes.
            bool hasCompleted = App.Cells.Db.Cells.AccountData.Value.TutorialsCompleted.Contains((int)tutorial.tutorialId);
            completed.color = hasCompleted ? ColorUtils.ToColor("28D909FF") : ColorUtils.ToColor("C5C5C5FF");
        }

        void OnClick()
        {
            tutorialItemClicked.Invoke(this);
        }
    }
}
