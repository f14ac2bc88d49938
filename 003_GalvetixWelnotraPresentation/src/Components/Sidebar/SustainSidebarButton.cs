/*
 * Sidebar button that toggles sustain. A click flips the repository's Sustain flag through
 * App.DbUtils.UpdateDb, and the subscription on the Db Sustain cell recolors the icon: white when
 * on, gray when off. The subscription lasts from Awake to OnDestroy.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.Sidebar.Abstract;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Sidebar
{
    public class SustainSidebarButton : SidebarButton
    {
        protected void Awake()
        {
            base.Awake();
            App.Cells.Db.Cells.Sustain.Subscribe(OnSustainChanged);
        }

        protected void OnDestroy()
        {
            App.Cells.Db.Cells.Sustain.Unsubscribe(OnSustainChanged);
            base.OnDestroy();
        }

        protected override void OnClick()
        {
            App.DbUtils.UpdateDb(rep => rep.Sustain = !rep.Sustain);
        }

        private void OnSustainChanged()
        {
            iconButton.iconImage.color = App.Cells.Db.Cells.Sustain.Value ? Color.white : Color.gray;
        }
    }
}
