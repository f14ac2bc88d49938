using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Components.Dashboard;
using Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract;
using Galvetix.Welnotra.Presentation.Components.SelectionMode;
using Galvetix.Welnotra.Presentation.Components.Settings;
using Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.MainScene.Scene;

namespace Welnotra.Tests.MainScene
{
    public class DashboardTests
    {
        private static T Item<T>(GameObject go, SettingAvailable available, params object[] fields) where T : DashboardItem
        {
            var follow = Add<FollowButton>(Button("Follow", go).gameObject, "available", available);
            return Add<T>(go, fields.Concat(new object[] { "available", available, "followButton", follow, "title", Text("Title", go), "value", Text("Value", go) }).ToArray());
        }

        private static LayerSelectItemComponent LayerItem(Layer layer) =>
            Add<LayerSelectItemComponent>(layer.ToString(), "background", Add<Image>("Background"), "icon", Add<Image>("Icon"), "layer", layer);

        [Fact]
        public void ItemsChangeTheSettingOnThePickedLayerTheNextPlayUsesItAndProMayFollowAgain()
        {
            Load();
            var cymaticLayer = LayerItem(Layer.Cymatic);
            var paletteLayer = LayerItem(Layer.Palette);
            var octaveGo = Obj("Octave");
            var octaveAvailable = Add<OctaveAvailable>(octaveGo);
            var octave = Item<OctaveDashboardItem>(octaveGo, octaveAvailable);
            Button left = Button("Left", octaveGo), right = Button("Right", octaveGo);
            var arrows = Item<GenericArrowDashboardItem>(octaveGo, octaveAvailable, "dashboardItem", octave, "left", left, "right", right);
            right.onClick.AddListener(arrows.RightPressed);
            var voiceLeadGo = Obj("VoiceLead");
            var sprite = Sprite.Create(null, default, default);
            var voiceLeadButton = Button("Toggle", voiceLeadGo);
            Item<VoiceLeadDashboardItem>(voiceLeadGo, Add<VoiceLeadAvailable>(voiceLeadGo), "button", voiceLeadButton, "bestChoice", sprite,
                "similarUp", sprite, "similarDown", sprite, "obliqueUp", sprite, "obliqueDown", sprite);
            Activate();

            // Free accounts set the active palette's settings.
            var cymatic = DbUtils.ActiveRepository.ActivePalette.Banks.First().Cymatics.First(c => c.Scale != Scale.blank);
            CymaticActions.Instance.Play(cymatic);
            var before = Audio.Cells.State.Value.Played.MidiValues;
            cymaticLayer.OnClick();
            Palette Palette() => DbUtils.ActiveRepository.ActivePalette;
            Cymatic Stored() => DbUtils.ActiveRepository.Cymatics[cymatic.CymaticId];
            Assert.Equal(Palette().Id, PDb.Cells.SelectedEntry.Value.Id);
            var start = Palette().Setting.Octave.Value;
            Assert.Equal(start.ToString(), octave.value.text);
            Assert.True(left.interactable && right.interactable);
            Click(right);
            Assert.Equal((start + 1, start + 1), (Palette().Setting.Octave.Value, Stored().Setting.Octave.Value));
            Assert.Equal((start + 1).ToString(), octave.value.text);
            CymaticActions.Instance.Play(Stored());
            Assert.Equal(before.Select(m => m + 12), Audio.Cells.State.Value.Played.MidiValues);
            var voiceLead = Palette().Setting.VoiceLeadEnabled.Value;
            Click(voiceLeadButton);
            Assert.Equal(!voiceLead, Palette().Setting.VoiceLeadEnabled.Value);

            // Picking another layer and following the layer above again are for pro accounts,
            // as the server reports them.
            Assert.False(octave.followButton.gameObject.activeSelf);
            GrantPro();
            Assert.True(octave.followButton.gameObject.activeSelf);
            cymaticLayer.OnClick();
            Assert.Equal(cymatic.Id, PDb.Cells.SelectedEntry.Value.Id);
            Click(right);
            Assert.Equal((start + 2, false), (Stored().Setting.Octave.Value, Stored().Setting.Octave.Follow));
            Click(octave.followButton);
            Assert.Equal((start + 1, true), (Stored().Setting.Octave.Value, Stored().Setting.Octave.Follow));
            paletteLayer.OnClick();
            Assert.Equal(Palette().Id, PDb.Cells.SelectedEntry.Value.Id);
            Done();
        }
    }
}
