/*
 * Two main-scene tests of theme handling. The first builds the startup sequence with the
 * theme-selection, tutorial and upgrade windows and a pro cover. The second builds the theme menu
 * with default and custom name lists, a colour picker, duplicate and delete buttons and the
 * interface-type toggle. Each builds its objects under the inactive canvas, calls Activate, then
 * clicks and checks the window manager and database cells, first as a free account and again after
 * GrantPro.
 */
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.Pro;
using Galvetix.Welnotra.Presentation.Components.ThemeMenu;
using Galvetix.Welnotra.Presentation.Layout;
using Galvetix.Welnotra.Presentation.Setup;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.MainScene.Scene;

namespace Welnotra.Tests.MainScene
{
    public class ThemeTests : DataFolderTest
    {
        [Fact]
        public void StartupQueuesThemeChoiceThenTutorialAndTheProCoverOpensTheUpgradeWindowUntilProCloses()
        {
            var windows = Load();
            var selection = Obj("ThemeSelectionWindow");
            var simplified = Button("Simplified", selection);
            Add<FriendsPanelManager>(selection);
            Add<ThemeSelectionWindow>(selection, "cymaticSelection", Button("Cymatic", selection), "simplifiedSelection", simplified);
            GameObject tutorial = Obj("TutorialWindow"), upgrade = Obj("UpgradeToProWindow");
            // Both windows start hidden, so any later activeSelf is the window manager's doing.
            tutorial.SetActive(false);
            upgrade.SetActive(false);
            var canvas = Add<CanvasGroup>("CymasphereCanvas");
            Add<Startup>("Startup", "cymasphereCanvas", canvas, "windowCanvas", Add<CanvasGroup>("WindowCanvas"),
                "tutorialWindow", tutorial, "upgradeProWindow", upgrade, "droidMidiReminder", Obj("DroidMidiReminder"),
                "initialThemeSelectionWindow", selection);
            var cover = Obj("ProCover");
            var coverButton = Button("Cover", cover);
            GameObject background = Obj("ProBackground", cover), icon = Obj("ProIcon", cover);
            Add<ProCover>(cover, "proBackground", background, "proIcon", icon, "button", coverButton);
            Activate();

            // Before startup finishes, the cover is shown and the main canvas is fully
            // transparent.
            Assert.True(background.activeSelf && icon.activeSelf);
            Assert.Equal(0, canvas.alpha);
            // The selection window is allowed up to 120 frames to become the active window, after
            // which the canvas alpha is checked at 1.
            Assert.True(EngineLoop.RunUntil(() => windows.ActiveWindow == selection, 120));
            Assert.Equal(1, canvas.alpha);
            Assert.True(selection.activeSelf);

            // Choosing Simplified stores the Square interface type, turns off the first-run theme
            // prompt, and brings up the tutorial that Startup queued.
            Click(simplified);
            Assert.Equal(InterfaceDisplayType.Square, PDb.Cells.InterfaceDisplayType.Value);
            Assert.False(DbUtils.PDb.Repository.Value.ShowInitialThemeSelection);
            Assert.Same(tutorial, windows.ActiveWindow);
            Assert.True(tutorial.activeSelf);
            // The selection window is only checked as closed after 20 more frames.
            EngineLoop.RunFrames(20);
            Assert.False(selection.activeSelf);

            // The cover opens the upgrade window in place of the tutorial, which is hidden rather
            // than kept behind it.
            Click(coverButton);
            Assert.Same(upgrade, windows.ActiveWindow);
            Assert.True(upgrade.activeSelf && !tutorial.activeSelf);

            // Pro status alone closes the upgrade window with nothing queued after it, and hides
            // both cover parts.
            GrantPro();
            Assert.Null(windows.ActiveWindow);
            Assert.False(upgrade.activeSelf || background.activeSelf || icon.activeSelf);
            Done();
        }

        private static ThemeNameList NameList(GameObject parent, bool defaults)
        {
            // The item template sits under Prefabs so it never runs itself. Each list builds its
            // own template.
            var prefab = Obj("ThemeName", Prefabs);
            Add<ThemeName>(prefab, "text", Text("Name", prefab), "image", Add<Image>(prefab));
            // defaults picks which themes the list shows: true for the built-in ones, false for
            // the account's custom ones.
            return Add<ThemeNameList>(Obj("ThemeNameList", parent), "themeNameListItemPrefab", prefab, "defaultThemes", defaults,
                "list", Obj("List", parent).transform);
        }

        [Fact]
        public void DefaultThemesStayAsTheyAreAndProDuplicatesEditsSelectsAndDeletesThemes()
        {
            var windows = Load();
            var menu = Obj("ThemeMenu");
            var customList = Obj("CustomThemes", menu);
            // Each icon is a HighlightableIcon on its own Button under the menu.
            HighlightableIcon Icon(string name) { var b = Button(name, menu); return Add<HighlightableIcon>(b.gameObject); }
            var layer = Add<APLayerSelect>(Obj("LayerSelect", menu), "account", Icon("Account"), "palette", Icon("Palette"));
            var themeMenu = Add<ThemeMenu>(menu, "layerSelect", layer, "customThemesList", customList, "cymaticsArea", Add<FlexibleLayout>("Cymatics", menu));
            // The palette event is wired here to the menu's ToPalette so that clicking the palette
            // icon at the end reaches it.
            layer.paletteSelected.AddListener(themeMenu.ToPalette);
            var defaults = NameList(menu, true);
            var custom = NameList(customList, false);
            var picker = Add<FlexibleColorPicker>("Picker", menu);
            var swatch = Add<CymaticThemeButton>(Obj("Swatch", menu), "colorPicker", picker, "image", Add<Image>("Image", menu),
                "glow", Add<Image>("Glow", menu));
            var duplicate = Button("Duplicate", menu);
            Add<DuplicateTheme>(menu, "duplicateButton", duplicate);
            var delete = Button("Delete", menu);
            Add<DeleteTheme>(delete.gameObject);
            var type = Button("InterfaceType", menu);
            var typeText = Text("TypeText", menu);
            Add<InterfaceTypeToggle>(type.gameObject, "button", type, "text", typeText);
            Activate();
            windows.OpenWindow(menu);
            EngineLoop.RunFrame();

            // Free: custom themes hidden, the default theme can't be duplicated, edited or deleted.
            var first = Db.Cells.ActiveTheme.Value;
            // A new account starts on a built-in theme, and the default list shows one entry per
            // default theme.
            Assert.True(menu.activeSelf && first.Default);
            Assert.False(customList.activeSelf);
            Assert.Equal(Db.Cells.Themes.Value.Count(t => t.Default), defaults.Entries.Count());
            // As a free account, duplicate and delete clicks, opening the swatch and picking red
            // all leave the theme set unchanged.
            Click(duplicate);
            Click(delete);
            swatch.OnClick();
            picker.SetColor(Color.red);
            // The picker keeps showing the theme's first colour, and the theme count still equals
            // the default entries.
            Assert.Equal(first[0], picker.color.ToHex());
            Assert.Equal(first, Db.Cells.ActiveTheme.Value);
            Assert.Equal(defaults.Entries.Count(), Db.Cells.Themes.Value.Count);

            // Pro, as the server reports it.
            GrantPro();
            // Pro reveals the custom list without another frame being run.
            Assert.True(customList.activeSelf);
            Click(duplicate);
            // The duplicate becomes the active theme, is not a default, has a new ThemeId, and
            // appears as the only custom entry.
            var copy = Db.Cells.ActiveTheme.Value;
            Assert.False(copy.Default);
            Assert.NotEqual(first.ThemeId, copy.ThemeId);
            Assert.Single(custom.Entries);
            picker.SetColor(Color.red);
            // The colour edit now lands on the copy, while the stored original still has its first
            // colour.
            Assert.Equal(Color.red.ToHex(), Db.Cells.ActiveTheme.Value[0]);
            Assert.Equal(first[0], DbUtils.ActiveRepository.Themes[first.ThemeId][0]);

            ((ThemeName)defaults.Entries.Last()).OnClick();
            // Clicking an entry makes its theme active, for a default theme and for a custom one
            // alike.
            Assert.Equal(defaults.Entries.Last().Entry.Id, Db.Cells.ActiveTheme.Value.Id);
            ((ThemeName)custom.Entries.Single()).OnClick();
            Assert.Equal(copy.ThemeId, Db.Cells.ActiveTheme.Value.ThemeId);

            // The first delete click leaves the copy stored. Only the second click removes it.
            Click(delete);
            Assert.Contains(copy.ThemeId, DbUtils.ActiveRepository.Themes.Ids);
            Click(delete);
            Assert.DoesNotContain(copy.ThemeId, DbUtils.ActiveRepository.Themes.Ids);
            // After the delete, the first stored theme becomes active and the custom list is
            // empty.
            Assert.Equal(DbUtils.ActiveRepository.Themes.Ids.First(), Db.Cells.ActiveTheme.Value.ThemeId);
            Assert.Empty(custom.Entries);

            Click(type);
            // The toggle stores Square and labels itself Simplified.
            Assert.Equal(InterfaceDisplayType.Square, PDb.Cells.InterfaceDisplayType.Value);
            Assert.Equal("Simplified", typeText.text);
            Click(layer.palette);
            // Choosing the palette layer stops the palette following the account's theme and
            // highlights the palette icon.
            Assert.False(Db.Cells.ActiveAPSetting.Value.ThemeId.Follow);
            Assert.True(layer.palette.highlighted);
            Done();
        }
    }
}
