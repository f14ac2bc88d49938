using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Window;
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
    public class DashboardTests : DataFolderTest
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
            var sprite = new Sprite();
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

        private static T Item<T>(string name, params object[] fields) where T : DashboardItem
        {
            var go = Obj(name);
            var available = (SettingAvailable)go.AddComponent(typeof(T).GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().First().m_Type0);
            return Item<T>(go, available, fields);
        }

        private static GenericArrowDashboardItem Arrows(ArrowDashboardItem item, out Button right)
        {
            right = Button("Right", item.gameObject);
            var arrows = Item<GenericArrowDashboardItem>(item.gameObject, item.available, "dashboardItem", item, "left", Button("Left", item.gameObject), "right", right);
            right.onClick.AddListener(arrows.RightPressed);
            return arrows;
        }

        [Fact]
        public void ItemsShowTheSelectedCymaticTogglesAndArrowsStepItsSettingsAndMenusOpen()
        {
            var windows = Load();
            var sprite = new Sprite();
            var key = Item<KeyDashboardItem>("Key", "button", Button("Open"));
            var scale = Item<ScaleDashboardItem>("Scale", "button", Button("Open"));
            var inversionLine = Add<Image>("Line", Obj("InversionLine"));
            var quality = Item<ChordQualityDashboardItem>("Quality", "button", Button("Open"), "inversionLine", inversionLine, "inversionText", Text("Inversion"));
            var inversion = Item<InversionDashboardItem>("Inversion", "button", Button("Open"));
            var prefixToggle = Button("Toggle");
            var prefix = Item<ChordPrefixDashboardItem>("Prefix", "toggle", prefixToggle);
            var enharmonic = Item<EnharmonicSpellingDashboardItem>("Enharmonic", "button", Button("Toggle"));
            var voiceCount = Item<VoiceCountDashboardItem>("VoiceCount", "icon", Add<Image>("Icon"), "valueSprite", sprite, "anySprite", sprite);
            Arrows(voiceCount, out var voiceCountRight);
            var expression = Item<ExpressionArrowDashboardItem>("Expression");
            Arrows(expression, out var expressionRight);
            var spacing = Item<SpacingDashboardItem>("Spacing", "button", Button("Open"));
            var menu = Obj("SpacingMenu");
            Add<FullscreenWindow>(menu);
            var spacingMenu = Item<GenericMenuDashboardItem>(spacing.gameObject, spacing.available, "dashboardItem", spacing, "menu", menu, "button", spacing.button);
            var cymaticLayer = LayerItem(Layer.Cymatic);
            Activate();

            // Played, a pad is the last selected cymatic; free accounts edit the active palette.
            Palette Palette() => DbUtils.ActiveRepository.ActivePalette;
            var cymatic = Palette().Banks.First().Cymatics.First(c => c.CanTogglePrefix(Db.Cells.Key.Value));
            DbUtils.UpdateDb(r => r.Cymatics[cymatic.CymaticId].Scale = Scale.dorian);
            Cymatic Stored() => DbUtils.ActiveRepository.Cymatics[cymatic.CymaticId];
            CymaticActions.Instance.Play(Stored());
            Assert.Equal((Db.Cells.Key.Value.DisplayName(), Scale.dorian.Name(), Palette().Setting.Inversion.Value.Name()), (key.value.text, scale.value.text, inversion.value.text));
            Assert.NotEmpty(quality.value.text);
            Assert.False(expressionRight.interactable);
            Click(prefixToggle);
            Assert.Equal((ChordPrefix.Numeral, false), (Palette().Setting.ChordPrefix.Value, Palette().Setting.ChordPrefix.Follow));
            Assert.Equal(ChordPrefix.Numeral.Name(), prefix.value.text);
            var spelling = enharmonic.value.text;
            Assert.NotEmpty(spelling);
            Click(enharmonic.button);
            Assert.NotEqual(spelling, enharmonic.value.text);
            Click(voiceCountRight);
            Click(voiceCountRight);
            Assert.Equal((2, "2"), (Palette().Setting.VoiceCount.Value.Value, voiceCount.value.text));
            CymaticActions.Instance.Play(Stored());
            Assert.Equal(2, Audio.Cells.State.Value.Played.Count(v => !v.Bass));
            Click(spacing.button);
            Assert.Same(menu, windows.ActiveWindow);
            Assert.Same(spacingMenu.dashboardItem.Menu.gameObject, menu);

            // Expressions are stepped on the cymatic itself, which only pro accounts select.
            AddExpressions(cymatic.CymaticId, Scale.dorian, Scale.lydian);
            GrantPro();
            cymaticLayer.OnClick();
            Assert.Equal(cymatic.Id, PDb.Cells.SelectedEntry.Value.Id);
            Assert.True(expressionRight.interactable);
            var active = Stored().ActiveExpression;
            Click(expressionRight);
            Assert.Equal(((active + 1) % 3, ((active + 1) % 3 + 1).ToString()), (Stored().ActiveExpression, expression.value.text));
            Assert.Equal(Stored().Scale.Name(), scale.value.text);
            Done();
        }
    }
}
