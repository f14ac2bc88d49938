/*
 * One entry in a list of scales. Create instantiates the prefab and fills in its scale and name. A
 * click writes that scale into the selected cymatic, and the text turns white when the last
 * selected cymatic uses this scale, gray otherwise.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Scales {
    public class ScaleListItem : MonoBehaviour {
        [SerializeField] private TMP_Text text;
        public UnityEvent<Scale> clicked = new ();
        public Scale Scale { get; private set; }

        private void Start() {
            App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(SelectedCymaticChanged, true);
        }

        private void OnDestroy() {
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(SelectedCymaticChanged);
        }

        /// <summary>
        /// Scale is assigned right after Instantiate, before Start runs, so the first color update
        /// in Start already compares against the right scale.
        /// </summary>
        public static ScaleListItem Create(GameObject prefab, Transform parent, Scale scale) {
            var item = Instantiate(prefab, parent).GetComponent<ScaleListItem>();
            item.Scale = scale;
            item.text.text = scale.Name();
            return item;
        }

        /// <summary>
        /// Does nothing unless the selected entry is a cymatic; clicked fires before the database
        /// write is queued.
        /// </summary>
        public void OnClick() {
            if (App.Cells.PDb.Cells.SelectedEntry.Value?.Id is not CymaticId id) {
                return;
            }

            clicked.Invoke(Scale);
            App.DbUtils.UpdateDb(rep => {
                rep.Cymatics[id].Scale = Scale;
            });
        }

        private void SelectedCymaticChanged() {
            if (App.Cells.PDb.Cells.LastSelectedCymatic.Value is not { } cymatic) {
                return;
            }
            
            var scale = cymatic.Scale;
            var newValue = scale == Scale;
            // With no cymatic selected the color keeps its previous value.
            text.color = newValue ? Color.white : Color.gray;
        }
    }
}
