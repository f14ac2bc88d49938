using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components.Bank;
using Galvetix.Welnotra.Presentation.Components.BankTemplateMenu;
using Galvetix.Welnotra.Presentation.Components.Degrees;
using Galvetix.Welnotra.Presentation.Components.Palette;
using Galvetix.Welnotra.Presentation.Components.Sidebar;
using Galvetix.Welnotra.Presentation.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.MainScene.Scene;

namespace Welnotra.Tests.MainScene
{
    public class PaletteBankTests : DataFolderTest
    {
        private static PaletteFullscreenWindow FullWindow(string name)
        {
            var go = Obj(name);
            var background = Button("Background");
            return Add<PaletteFullscreenWindow>(go, "window", go,
                "windowBackground", Add<WindowBackground>(background.gameObject, "button", background));
        }

        [Fact]
        public void PalettesAreBuiltRenamedSnapshottedBuiltFromTheSnapshotAndRemoved()
        {
            Load();
            PaletteFullscreenWindow listWindow = FullWindow("PaletteWindow"), templateWindow = FullWindow("TemplateWindow");
            var editorGo = Obj("PaletteEditor");
            TMP_InputField name = Input("Name", editorGo), description = Input("Description", editorGo);
            var saveTemplate = Button("SaveTemplate", editorGo);
            var modal = Modal("Modal", editorGo);
            var editor = Add<PaletteEditor>(editorGo, "inputField", name, "descriptionField", description,
                "deleteButton", Button("Delete", editorGo), "saveTemplateButton", saveTemplate, "manager", modal);
            var selector = Add<PaletteSelectorWindow>("PaletteSelector", "window", listWindow, "editWindow", modal, "paletteTemplateWindow", templateWindow);
            var item = Obj("PaletteListItem", Prefabs);
            Add<PaletteListItem>(item, "button", Button("Select", item), "nameField", Text("Name", item), "background", Add<Image>(item),
                "editButton", Button("Edit", item));
            var entries = Add<PaletteEntryList>(Obj("PaletteList", listWindow.gameObject), "palettePrefab", item, "editWindow", editor,
                "list", Obj("List", listWindow.gameObject).transform);
            var snap = Obj("Snapshot", Prefabs);
            Add<PaletteSnapshotItem>(snap, "nameEdit", Input("Name", snap), "descriptionEdit", Input("Description", snap),
                "deleteButton", Button("Delete", snap), "sharedImage", Add<Image>("Shared", snap));
            var templateList = Obj("List", templateWindow.gameObject).transform;
            var templates = Add<PaletteTemplateMenu>(Obj("Templates", templateWindow.gameObject), "paletteListItemPrefab", snap,
                "list", templateList, "window", templateWindow, "includeSettingsToggle", Add<Toggle>("IncludeSettings", templateWindow.gameObject));
            Activate();

            var palettes = DbUtils.ActiveRepository.Palettes.Count;
            var snapshots = Db.Cells.Snapshots.Value.Count;
            Assert.Equal(snapshots, templateList.childCount);
            Assert.False(listWindow.Visible() || templateWindow.Visible());
            listWindow.Show();
            selector.AddPalette();
            Assert.False(listWindow.Visible());
            Assert.True(templateWindow.Visible());

            templates.CreateEmptyPalette();
            var created = DbUtils.ActiveRepository.ActivePalette;
            Assert.Equal("New Palette", created.Name);
            Assert.Equal((Layer.Palette, created.Id), (PDb.Cells.ActiveLayer.Value.Layer, PDb.Cells.SelectedEntry.Value.Id));
            Assert.False(templateWindow.Visible());
            Assert.Equal(palettes + 1, entries.Entries.Count());
            var row = (PaletteListItem)entries.Entries.Single(r => r.Entry.Id.Equals(created.Id));

            listWindow.Show();
            Click(row.editButton);
            Assert.Equal("New Palette", name.text);
            name.text = "Chords";
            description.text = "Mine";
            Click(modal.confirmButton);
            Assert.Equal(("Chords", "Mine"), (DbUtils.ActiveRepository.ActivePalette.Name, DbUtils.ActiveRepository.ActivePalette.Description));
            Assert.Equal("Chords", row.nameField.text);

            listWindow.Show();
            Click(row.editButton);
            name.text = "Template";
            Click(saveTemplate);
            Assert.False(modal.isOn);
            var snapshot = Db.Cells.Snapshots.Value.Single(s => s.Palette.Name == "Template");
            Assert.Equal(snapshots + 1, templateList.childCount);
            selector.AddPalette();
            var snapRow = templateList.GetComponentsInChildren<PaletteSnapshotItem>().Single(i => i.SnapshotId.Equals(snapshot.SnapshotId));
            SceneHelpers.Get<TMP_InputField>(snapRow, "nameEdit").text = "Renamed";
            Assert.Equal("Renamed", DbUtils.ActiveRepository.Snapshots[snapshot.SnapshotId].Palette.Name);
            snapRow.OnAddClicked();
            Assert.Equal("Renamed", DbUtils.ActiveRepository.ActivePalette.Name);
            Assert.Equal(palettes + 2, entries.Entries.Count());
            selector.AddPalette();
            Click(SceneHelpers.Get<Button>(snapRow, "deleteButton"));
            Assert.False(DbUtils.ActiveRepository.Snapshots.Contains(snapshot.SnapshotId));
            Assert.Equal(snapshots, templateList.childCount);

            selector.DeletePalette();
            Assert.Equal(created.PaletteId, DbUtils.ActiveRepository.ActivePaletteId);
            Assert.Equal(palettes + 1, entries.Entries.Count());
            Done();
        }

        [Fact]
        public void BanksAreRotatedReorderedSavedAsTemplateBuiltFromItAndDeleted()
        {
            var windows = Load();
            var list = BankList(out var edit);
            var editMode = Sidebar<BankEditModeSidebarButton>("BankEditMode", "dashboardToggleArea", Add<LayoutElement>("DashboardToggle"));
            var menuGo = Obj("BankTemplateMenu");
            var itemPrefab = Obj("BankTemplateItem", Prefabs);
            for (var i = 0; i < 12; i++)
            {
                var c = Obj("Cymatic" + i, itemPrefab);
                Add<BankTemplateCymatic>(c, "image", Add<Image>(c), "scaleText", Text("Scale", c));
            }
            Add<BankTemplateItem>(itemPrefab, "addToggle", Add<Toggle>("Add", itemPrefab), "nameField", Text("Name", itemPrefab),
                "nameFieldEdit", Input("NameEdit", itemPrefab), "deleteButton", Button("Delete", itemPrefab));
            var menu = Add<BankTemplateMenu>(menuGo, "bankTemplateItemPrefab", itemPrefab, "list", Obj("List", menuGo).transform);
            var addBank = Button("AddBank");
            Add<AddBankButton>(addBank.gameObject, "bankTemplateMenu", menuGo);
            Activate();

            var banks = Db.Cells.ActiveBanks.Value;
            Assert.True(EngineLoop.RunUntil(() => list.Entries.Count() == banks.Count, 120));
            var first = (BankListItem)list.Entries.First();
            Assert.Equal(banks[0].Name, first.nameField.text);
            var id = banks[0].BankId;

            // Bank edit mode is pro-only: on for free, it stays off until the server reports pro.
            Click(editMode.iconButton.button);
            Assert.False(PDb.Cells.BankEditMode.Value);
            GrantPro();
            Assert.True(PDb.Cells.BankEditMode.Value);
            EngineLoop.RunFrames(20);
            Click(SceneHelpers.Get<RotateButton>(first, "rotateButton").button);
            Assert.Equal(banks[0].Rotation + 1, DbUtils.ActiveRepository.Banks[id].Rotation);

            // The template menu, opened and closed again, is left inactive by CWindowManager.
            Click(addBank);
            windows.CloseWindow();
            first.EditBank();
            first.EditBank();
            var nameInput = SceneHelpers.Get<TMP_InputField>(edit, "nameInput");
            Assert.Equal(banks[0].Name, nameInput.text);
            Assert.Equal("Create Template", SceneHelpers.Get<TMP_Text>(edit, "saveOrEditTemplate").text);
            nameInput.text = "Mine";
            edit.SaveTemplate();
            Assert.Equal("Mine", DbUtils.ActiveRepository.Banks[id].Name);
            Assert.Equal("Mine", first.nameField.text);
            var template = Db.Cells.BankTemplates.Value.Single(t => !t.Default && t.Name == "Mine");

            Click(addBank);
            Assert.Same(menuGo, windows.ActiveWindow);
            var templateRow = menu.Entries.Cast<BankTemplateItem>().Single(i => i.Id.Equals(template.BankTemplateId));
            templateRow.addToggle.isOn = true;
            menu.AddSelectedBanks();
            Assert.False(templateRow.addToggle.isOn);
            Assert.Null(windows.ActiveWindow);
            var added = Db.Cells.ActiveBanks.Value.Last();
            Assert.Equal(("Mine", template.Scales[0]), (added.Name, added.Cymatics.First().Scale));
            Assert.Equal(banks.Count + 1, list.Entries.Count());

            var addedRow = (BankListItem)list.Entries.Single(e => e.Entry.Id.Equals(added.Id));
            addedRow.Swap(banks.Count, 0);
            Assert.Equal(added.BankId, DbUtils.ActiveRepository.ActivePalette.BankIds[0]);
            addedRow.EditBank();
            addedRow.EditBank();
            edit.Delete();
            Assert.False(DbUtils.ActiveRepository.Banks.Contains(added.BankId));
            Assert.Equal(banks.Count, list.Entries.Count());
            Done();
        }
    }
}
