/*
 * Main-scene tests of the chord-quality and sustain windows, the bass, strum, dynamics, spacing
 * and voice-lead menus, and the scale window with the degree wheel. Private builders make the
 * controls each window's fields expect. Each test wires its windows with Scene.Add, calls
 * Activate, opens a window through the manager that Load returns, and drives it by clicks or by
 * setting control values. Assertions read the active palette and account from
 * DbUtils.ActiveRepository and the Db and PDb cells, often once as a free account and again after
 * GrantPro. Each test ends with Done, which fails on any logged error.
 */
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.Bass;
using Galvetix.Welnotra.Presentation.Components.ChordQuality;
using Galvetix.Welnotra.Presentation.Components.Degrees;
using Galvetix.Welnotra.Presentation.Components.Dynamics;
using Galvetix.Welnotra.Presentation.Components.Scales;
using Galvetix.Welnotra.Presentation.Components.Sidebar;
using Galvetix.Welnotra.Presentation.Animation.AnimatedLayout;
using Galvetix.Welnotra.App.Cells;
using static Galvetix.Welnotra.Domain.DataStructs.Data;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Components.ShiftButtonGroupComponent;
using Galvetix.Welnotra.Presentation.Components.SpacingMenu;
using Galvetix.Welnotra.Presentation.Components.VoiceLead;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Michsky.UI.ModernUIPack;
using SliderManager = Michsky.UI.ModernUIPack.SliderManager;
using TMPro;
using UnityEngine.Events;
using Galvetix.Welnotra.Presentation.Layout;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.MainScene.Scene;

namespace Welnotra.Tests.MainScene
{
    public class WindowTests : DataFolderTest
    {
        private static SelectableButton Selectable(GameObject parent, int index)
        {
            var b = Button("Filter" + index, parent);
            // The index field is what the chord window filters on. For example, the voice-count
            // buttons carry 1 to 6.
            return Add<SelectableButton>(b.gameObject, "index", index, "button", b);
        }

        private static ListenButton Listen(GameObject parent)
        {
            var b = Button("Listen", parent);
            return Add<ListenButton>(b.gameObject, "button", b);
        }

        /// <summary>
        /// Builds twelve text objects named name0 to name11 and returns their RectTransforms, one
        /// per position on a twelve-step circle.
        /// </summary>
        private static RectTransform[] Labels(string name, GameObject parent) => Enumerable.Range(0, 12).Select(i => (RectTransform)Text(name + i, parent).transform).ToArray();

        private static QualityCircle QualityCircle(GameObject parent)
        {
            var circle = Obj("QualityCircle", parent);
            // The circle gets a LineRenderer plus twelve index labels and twelve name labels as
            // children.
            return Add<QualityCircle>(circle, "line", Add<LineRenderer>(circle), "intervalIndexes", Labels("Index", circle), "intervalNames", Labels("Name", circle));
        }

        [Fact]
        public void ChordFiltersArePartlyProTheChosenChordIsSavedAndWindowsQueueAndClose()
        {
            var windows = Load();
            var go = Obj("ChordQualityWindow");
            var qualityCircle = QualityCircle(go);
            var circle = qualityCircle.gameObject;
            // The list item template lives under the inactive Prefabs holder and is copied into
            // the grid.
            var itemPrefab = Obj("Quality", Prefabs);
            Add<ChordQualityListItem>(itemPrefab, "text", Text("Text", itemPrefab), "image", Add<UIManagerImage>(itemPrefab));
            var list = Add<FlexibleGridLayout>("List", go);
            var showAll = Selectable(go, 0);
            // The voice-count buttons carry indexes 1 to 6, so voiceCounts[2] is the three-voice
            // filter checked after GrantPro.
            var voiceCounts = Enumerable.Range(1, 6).Select(i => Selectable(go, i)).ToArray();
            // The chord-member buttons are separate Selectables with indexes 0 to 9 and are not
            // clicked here. showAll also carries index 0.
            Add<ChordQualityWindow>(go, "qualityCircleArea", circle, "selectedQuality", Text("Selected", go), "chordQualityListItemPrefab", itemPrefab,
                "qualityList", list, "qualityCircle", qualityCircle, "demoChordQuality", Obj("Demo", go), "listenButton", Listen(go),
                "scaleButton", Button("Scale", go), "scaleDisplay", Text("ScaleText", go), "scaleWindow", Obj("ScaleWindow"), "showAllButton", showAll,
                "voiceCountButtons", voiceCounts, "chordMemberButtons", Enumerable.Range(0, 10).Select(i => Selectable(go, i)).ToArray());
            var sustainGo = Obj("SustainCommonTonesWindow");
            var includeBass = Add<Toggle>("IncludeBass", sustainGo);
            Add<SustainCommonTonesWindow>(sustainGo, "includeBassToggle", includeBass);
            // The sustain window starts inactive so it can later be queued behind the chord
            // window.
            sustainGo.SetActive(false);
            Activate();
            windows.OpenWindow(go);
            // 70 frames let the chord list fill before its child count is checked.
            EngineLoop.RunFrames(70);

            ChordQualityListItem[] Shown() => list.GetComponentsInChildren<ChordQualityListItem>();
            // Before any filter, the grid has one item per chord in Data.FilteredChords.
            var all = Data.FilteredChords.Count;
            Assert.Equal(all, list.transform.childCount);
            // As a free account, the three-voice click then Show All still leaves a list of only
            // ninth and eleventh chords, at least one but fewer than all.
            Click(voiceCounts[2]);
            Click(showAll);
            Assert.All(Shown(), i => Assert.True(i.Chord.Type is ChordType.Ninth or ChordType.Eleventh));
            Assert.InRange(Shown().Length, 1, all - 1);

            // Pro, as the server reports it, filters by voice count and sees every chord.
            GrantPro();
            // With pro, Show All lists every chord, and the three-voice button keeps only chords
            // with three notes.
            Click(showAll);
            Assert.Equal(all, Shown().Length);
            Click(voiceCounts[2]);
            Assert.All(Shown(), i => Assert.Equal(3, i.Chord.Value.Length));
            var chosen = Shown().First();
            // Selecting an item stores its chord in the active palette's setting and stops that
            // setting following the account.
            chosen.OnSelected();
            var chord = DbUtils.ActiveRepository.ActivePalette.Setting.Chord;
            Assert.Equal((chosen.Chord, false), (chord.Value, chord.Follow));

            // A queued window does not replace the open one. It becomes active only once the open
            // window is dismissed through the background.
            windows.QueueWindow(sustainGo);
            Assert.Same(go, windows.ActiveWindow);
            Click(windows.background);
            Assert.Same(sustainGo, windows.ActiveWindow);
            EngineLoop.RunFrames(20);
            // The old window is checked as closed only after 20 frames.
            Assert.False(go.activeSelf);
            var bass = DbUtils.ActiveRepository.ActivePalette.Setting.SustainCommonTones.Value.IncludeBass;
            // The toggle starts at the stored IncludeBass, and one click stores the opposite
            // value.
            Assert.Equal(bass, includeBass.isOn);
            Click(includeBass);
            Assert.Equal(!bass, DbUtils.ActiveRepository.ActivePalette.Setting.SustainCommonTones.Value.IncludeBass);
            // With nothing queued, CloseWindow hides the sustain window.
            windows.CloseWindow();
            Assert.False(sustainGo.activeSelf);
            Done();
        }

        private static APLayerSelect LayerSelect(GameObject parent)
        {
            HighlightableIcon Icon(string name) => Add<HighlightableIcon>(Button(name, parent).gameObject);
            // Fresh UnityEvents are passed in so each menu has events of its own to listen to.
            return Add<APLayerSelect>("LayerSelect", parent, "account", Icon("Account"), "palette", Icon("Palette"), "accountSelected", new UnityEvent(), "paletteSelected", new UnityEvent());
        }

        private static T SliderManager<T>(string name, GameObject parent, float max) where T : Component
        {
            // The maximum is set before the manager component is added and wired to this slider.
            var slider = Add<Slider>(name, parent);
            slider.maxValue = max;
            // T is generic because both the ModernUIPack and the Shift SliderManager are used: the
            // bass sustain uses the Shift one, the others the aliased ModernUIPack one.
            return Add<T>(slider.gameObject, "mainSlider", slider);
        }

        private static SwitchManager Switch(string name, GameObject parent)
        {
            var b = Button(name, parent);
            return Add<SwitchManager>(b.gameObject, "switchButton", b);
        }

        private static LetterOctaveSelector Selector(string name, GameObject parent) =>
            Add<LetterOctaveSelector>(name, parent, "letters", Add<TMP_Dropdown>("Letters", parent), "octaves", Add<TMP_Dropdown>("Octaves", parent));

        [Fact]
        public void BassStrumDynamicsSpacingAndVoiceLeadMenusWriteTheActivePalettesSettings()
        {
            var windows = Load();
            var bassGo = Obj("BassSelectionWindow");
            var modes = Enumerable.Range(0, 3).Select(i => Button("Mode" + i, bassGo)).ToArray();
            // Button i is the group's entry for mode i, so modes[(int)BassMode.Pedal] selects
            // Pedal.
            var group = Add<ShiftButtonGroup>("Modes", bassGo, "activeButtonChanged", new UnityEvent<int>(),
                "buttons", modes.Select(b => Add<ShiftButton>(b.gameObject, "button", b, "text", Add<UIManagerText>(b.gameObject))).ToArray());
            var degrees = Add<TMP_Dropdown>("Degree", bassGo);
            // The bass sustain slider runs up to 90, the top value checked later.
            var bassSustain = SliderManager<Michsky.UI.Shift.SliderManager>("Sustain", bassGo, 90);
            Add<BassSelectionWindow>(bassGo, "buttonGroup", group, "degreeDropdown", degrees, "sustainSlider", bassSustain, "sustainValueText", Text("Value", bassGo), "sustainInfinite", Obj("Infinite", bassGo));

            var strumGo = Obj("StrumWindow");
            var strumSwitch = Switch("Enabled", strumGo);
            var strumSpeed = SliderManager<SliderManager>("Speed", strumGo, 100);
            Add<StrumWindow>(strumGo, "apLayerSelect", LayerSelect(strumGo), "enabledSwitch", strumSwitch, "strumSpeedSlider", strumSpeed, "disabledCover", Obj("Cover", strumGo), "strumSpeedMS", Text("MS", strumGo));

            var dynamicsGo = Obj("DynamicsMenu");
            var center = SliderManager<SliderManager>("Center", dynamicsGo, 1);
            var dynamicsLayer = LayerSelect(dynamicsGo);
            Add<DynamicsMenu>(dynamicsGo, "layerSelect", dynamicsLayer, "centerValue", Input("CenterValue", dynamicsGo), "centerSlider", center,
                "rangeValue", Input("RangeValue", dynamicsGo), "rangeSlider", Add<Slider>("Range", dynamicsGo), "amplitudeSlider", Add<Slider>("Amplitude", dynamicsGo),
                "positionSlider", Add<Slider>("Position", dynamicsGo), "beatsSlider", Add<Slider>("Beats", dynamicsGo), "wave", Add<SineWave>("Wave", dynamicsGo, "lineRenderer", Add<LineRenderer>(Obj("Line", dynamicsGo))),
                "swellEnabled", Switch("Swell", dynamicsGo), "beats", new TMP_Text[] { Text("Beat0", dynamicsGo), Text("Beat1", dynamicsGo) }, "swellCover", Obj("SwellCover", dynamicsGo));

            var spacingGo = Obj("SpacingMenu");
            var spacingMenu = Add<SpacingMenu>(spacingGo, "expandIcon", Add<Image>("Expand", spacingGo));
            var up = Button("Up", spacingGo);
            // The up button steps by +1. Its onClick is wired here by hand, and up is the only
            // spacing button the test clicks.
            var spacingUp = Add<SpacingButton>(up.gameObject, "button", up, "direction", 1);
            up.onClick.AddListener(spacingUp.OnClick);
            var spacingText = Text("Value", spacingGo);
            var down = Button("Down", spacingGo);
            // index 1 points the element at the second voice, the entry Spacing.Value[1] checks.
            Add<SpacingElement>(spacingGo, "header", Text("Header", spacingGo), "up", spacingUp, "down", Add<SpacingButton>(down.gameObject, "button", down, "direction", -1),
                "value", Add<SpacingText>(spacingText.gameObject, "text", spacingText), "index", 1);

            var voiceLeadGo = Obj("VoiceLeadMenu");
            GameObject Keys(string name, int count)
            {
                var keys = Obj(name, voiceLeadGo);
                // Each key is an Image with a PianoKeySelect whose highlight colour is red.
                for (var i = 0; i < count; i++) Add<PianoKeySelect>(Add<Image>("Key" + i, keys).gameObject, "color", Color.red);
                return keys;
            }
            // 7*7+1 gives 50 white keys and 5*7 gives 35 black keys.
            var pianoRange = Add<PianoRange>("PianoRange", voiceLeadGo, "whites", Keys("Whites", 7 * 7 + 1), "blacks", Keys("Blacks", 5 * 7));
            var lower = Selector("Lower", voiceLeadGo);
            var mode = Add<TMP_Dropdown>("Mode", voiceLeadGo);
            // Options follow the enum's name order, so a dropdown value of
            // (int)VoiceLeadMode.SimilarDown picks that mode.
            mode.AddOptions(System.Enum.GetNames(typeof(VoiceLeadMode)).ToList());
            var reverse = Add<Toggle>("Reverse", voiceLeadGo);
            Add<VoiceLeadMenu>(voiceLeadGo, "layerSelect", LayerSelect(voiceLeadGo), "modeDropdown", mode, "reverseSwitch", reverse, "lowerIntervalLimits", Add<Toggle>("LIL", voiceLeadGo),
                "lowerSelector", lower, "upperSelector", Selector("Upper", voiceLeadGo), "pianoRange", pianoRange);
            Activate();
            windows.OpenWindow(voiceLeadGo);
            // The voice-lead menu is opened first so its controls are set up before the bass,
            // voice-lead and spacing checks.
            EngineLoop.RunFrames(20);

            Palette Palette() => DbUtils.ActiveRepository.ActivePalette;
            VoiceLeadSetting VoiceLead() => Palette().APSetting.VoiceLead.Value;
            // Bass: the mode buttons, the degree list and the sustain slider (90 is held forever).
            Click(modes[(int)BassMode.Pedal]);
            // The degree is chosen by finding the option whose text is degree V's name.
            degrees.value = degrees.options.FindIndex(o => o.text == Degree.V.Name());
            bassSustain.mainSlider.value = 45;
            var bass = Palette().Setting.Bass;
            // The slider value is stored scaled by ten, so 45 becomes 450. The bass setting stops
            // following the account.
            Assert.Equal((BassMode.Pedal, Degree.V, 450, false), (bass.Value.Mode, bass.Value.Degree, bass.Value.Sustain, bass.Follow));
            bassSustain.mainSlider.value = 90;
            // The top value, 90, stores 0.
            Assert.Equal(0, Palette().Setting.Bass.Value.Sustain);

            // Voice lead: the lower bound's octave, the mode and reverse; the piano shows the range.
            var (oldLower, upper) = (VoiceLead().Range.Lower, VoiceLead().Range.Upper);
            // The octave dropdown is offset from the stored octave: setting Octave + 2 stores
            // Octave + 1. For example, octave 3 needs value 5 to store 4. The upper bound stays as
            // it was.
            SceneHelpers.Get<TMP_Dropdown>(lower, "octaves").value = oldLower.Octave + 2;
            var newLower = new Voice(oldLower.Letter, oldLower.Octave + 1);
            Assert.Equal((newLower, upper), (VoiceLead().Range.Lower, VoiceLead().Range.Upper));
            // Key i counts as MIDI note i + 12. Keys from the new lower bound through the upper
            // bound are red and the rest white, so key 0 is MIDI 12.
            Assert.Equal(Enumerable.Range(0, pianoRange.pianoKeys.Length).Select(i => i + 12 >= newLower.Midi && i + 12 <= upper.Midi ? Color.red : Color.white),
                pianoRange.pianoKeys.Select(k => k.GetComponent<Image>().color));
            mode.value = (int)VoiceLeadMode.SimilarDown;
            Click(reverse);
            // Setting the dropdown value and clicking the toggle are enough to store the mode and
            // reverse direction.
            Assert.Equal((VoiceLeadMode.SimilarDown, true), (VoiceLead().Mode, VoiceLead().ReverseDirection));

            // Strum: the switch at once, the speed once the slider rests a quarter second.
            windows.OpenWindow(strumGo);
            Click(strumSwitch.switchButton);
            // The switch click stores Enabled with no frame run.
            Assert.True(Palette().APSetting.Strum.Value.Enabled);
            strumSpeed.mainSlider.value = 30;
            EngineLoop.RunFrames(5);
            // After 5 frames the speed is not yet stored. After 35 in all it is.
            Assert.NotEqual(30, Palette().APSetting.Strum.Value.StrumSpeed);
            EngineLoop.RunFrames(30);
            Assert.Equal(30, Palette().APSetting.Strum.Value.StrumSpeed);

            // Spacing: a step on the second voice, then the result kept as the first template.
            Click(up);
            // Up on the second voice stores 1 there, and the text shows 1.
            Assert.Equal((1, "1"), (Palette().Setting.Spacing.Value[1], spacingText.text));
            spacingMenu.AddSpacingTemplate();
            // The current spacing is stored as the account's first template.
            Assert.Equal(Palette().Setting.Spacing.Value, DbUtils.ActiveRepository.Account.SpacingTemplates[0]);

            // Dynamics: the centre velocity; following the account is for pro accounts.
            windows.OpenWindow(dynamicsGo);
            EngineLoop.RunFrames(20);
            center.mainSlider.value = 90;
            // The centre slider stores velocity 90 on the palette and stops it following the
            // account.
            Assert.Equal((90, false), (Palette().APSetting.Dynamics.Value.Velocity, Palette().APSetting.Dynamics.Follow));
            GrantPro();
            // After GrantPro the account icon is shown, and clicking it makes dynamics follow the
            // account again.
            Assert.True(dynamicsLayer.account.gameObject.activeSelf);
            Click(dynamicsLayer.account.GetComponent<Button>());
            Assert.True(Palette().APSetting.Dynamics.Follow);
            Done();
        }

        [Fact]
        public void ScalesAreChosenForTheSelectedCymaticByProAccountsAndTheDegreeWheelTransposesAfterAsking()
        {
            var windows = Load();
            var go = Obj("ScaleWindow");
            var familyGo = Obj("ScaleFamily", Obj("Family", go));
            var scaleButtons = Enumerable.Range(0, 12).Select(i => Button("Scale" + i, familyGo)).ToArray();
            foreach (var b in scaleButtons) Add<TextMeshProUGUI>(b.gameObject);
            // The family gets twelve scale buttons, each with its own TMP text, and twelve degree
            // labels.
            Add<ScaleFamily>(familyGo, "line", Add<LineRenderer>(familyGo), "degreeLabels", Labels("Degree", familyGo),
                "scaleButtons", scaleButtons.Select(b => (RectTransform)b.transform).ToArray(), "clicked", new UnityEvent<Scale>());
            var itemPrefab = Obj("ScaleItem", Prefabs);
            Add<ScaleListItem>(itemPrefab, "text", Text("Text", itemPrefab));
            var listGo = Obj("List", go);
            // One button per ScaleGroup in GetValues order. The cast (ScaleGroup)i below, and
            // groups[(int)ScaleGroup.Other] later, rely on those values running 0, 1, 2 and so on.
            var groups = System.Enum.GetValues<ScaleGroup>().Select(g => Button(g.ToString(), go)).ToArray();
            Add<ScaleWindow>(go, "demoScale", Obj("Demo", go), "scaleListItemPrefab", itemPrefab, "list", Obj("Items", listGo).transform, "scaleFamilyContainer", familyGo.transform.parent.gameObject,
                "scaleFamily", familyGo.GetComponent<ScaleFamily>(), "scaleListContainer", listGo, "qualityCircleContainer", Obj("Circle", go), "qualityCircle", QualityCircle(go),
                "scaleTitle", Text("ScaleTitle", go), "chordTitle", Text("ChordTitle", go), "chordQualityWindow", Obj("ChordQualityWindow"), "listenButton", Listen(go),
                "selectedScaleButton", Button("Selected", go), "scaleGroups", groups.Select((b, i) => Add<ScaleGroupButton>(b.gameObject, "scaleGroup", (ScaleGroup)i,
                    "selectedSubItem", Obj("Sub", b.gameObject), "title", Add<UIManagerText>(b.gameObject), "clicked", new UnityEvent<ScaleGroupButton>())).ToArray());

            var wheel = Obj("DegreeWheel");
            // Row returns the named object under the wheel after giving it two children, Before0
            // and Before1, so the slots and row layouts added later start at sibling index 2.
            GameObject Row(string name) => Obj("Before1", Obj("Before0", Obj(name, wheel)).transform.parent.gameObject).transform.parent.gameObject;
            var (slots, icons, row) = (Row("Slots"), Obj("Icons", wheel), Row("Row"));
            // Slot i is an AnimateToLayout whose layout element is the transform of DegreeIcon i.
            var layouts = Enumerable.Range(0, 12).Select(i => Add<AnimateToLayout>("Slot" + i, slots, "layoutElement",
                Add<DegreeIcon>("Icon" + i, icons, "icon", Add<Image>("Image", wheel), "outline", Add<Image>("Outline", wheel)).transform).transform).ToArray();
            // Each DegreeListButton gets a separate Press button for its button field, the
            // HarmonicDegrees entry at its index, and a layout object in the row.
            var degrees = Enumerable.Range(0, 12).Select(i => Add<DegreeListButton>(Button("Degree" + i, wheel).gameObject, "button", Button("Press", wheel),
                "numeralImage", Add<Image>("Numeral", wheel), "letterText", Text("Letter", wheel), "degree", Data.HarmonicDegrees[i], "layout", Obj("Layout" + i, row).transform)).ToArray();
            RotateButton Rotate(string name)
            {
                var area = Add<LayoutElement>(name + "Area", wheel);
                // The rotate button sits under its own LayoutElement area. A second LayoutElement
                // is its otherLayout.
                return Add<RotateButton>(name, wheel, "button", Button(name, area.gameObject), "layout", area, "otherLayout", Add<LayoutElement>(name + "Line", wheel));
            }
            var rotate = Rotate("Rotate");
            Add<DegreeList>(wheel, "firstDegreeLine", Obj("Line", wheel), "rotateButton", rotate, "rotateLeftButton", Rotate("RotateLeft"), "layouts", layouts, "degrees", degrees);
            var prefix = Button("DegreePrefix", wheel);
            Add<DegreePrefix>(wheel, "degreePrefix", prefix);
            // The edit-mode sidebar button toggles bank edit mode and is clicked later through its
            // IconButton.
            var editMode = Sidebar<BankEditModeSidebarButton>("EditMode", "dashboardToggleArea", Add<LayoutElement>("Area"));
            var ask = Obj("InterstitialWindow");
            var (confirm, cancel, dontShowAgain) = (Button("Confirm", ask), Button("Cancel", ask), Add<Toggle>("DontShow", ask));
            // The interstitial window that a degree press asks through, with confirm, cancel and
            // the don't-show-again toggle.
            Add<InterstitialWindow>(ask, "confirm", confirm, "cancel", cancel, "dontShowAgain", dontShowAgain, "descriptionField", Text("Description", ask));
            Activate();
            EngineLoop.RunFrames(20);

            // The scale window turns to the cymatic layer, which only pro accounts reach: a free account's selection stays the palette.
            var cymatic = Db.Cells.ActiveBanks.Value[0].Cymatics.First(c => c.Scale != Scale.blank);
            Cymatic Stored() => DbUtils.ActiveRepository.Cymatics[cymatic.CymaticId];
            CymaticActions.Instance.Play(cymatic);
            // The layer is saved after the cymatic plays and before the scale window opens, so the
            // check after closing compares against it.
            var layer = PDb.Cells.ActiveLayer.Value.Layer;
            windows.OpenWindow(go);
            EngineLoop.RunFrames(20);
            // The button index is taken from Data.DegreeValue of degree IV.
            var lydian = Data.DegreeValue[Degree.IV];
            Click(scaleButtons[lydian]);
            // As a free account the click leaves the stored scale unchanged.
            Assert.Equal(cymatic.Scale, Stored().Scale);
            GrantPro();
            // With pro, the open scale window moves the active layer to Cymatic, and the same
            // click stores lydian.
            Assert.Equal(Layer.Cymatic, PDb.Cells.ActiveLayer.Value.Layer);
            Click(scaleButtons[lydian]);
            Assert.Equal(Scale.lydian, Stored().Scale);
            Click(groups[(int)ScaleGroup.Other]);
            var shown = listGo.GetComponentsInChildren<ScaleListItem>().Where(i => i.gameObject.activeSelf).ToArray();
            // The Other group shows exactly its distinct scales. Both sides are sorted so order
            // does not matter.
            Assert.Equal(Data.ScaleGroups[ScaleGroup.Other].Select(x => x.scale).Distinct().OrderBy(x => x), shown.Select(i => i.Scale).OrderBy(x => x));
            shown.Last().OnClick();
            Assert.Equal(shown.Last().Scale, Stored().Scale);
            windows.CloseWindow();
            // Closing the window puts back the layer that was active before it opened.
            Assert.Equal(layer, PDb.Cells.ActiveLayer.Value.Layer);

            // In bank edit mode (pro) the wheel rotates the palette and cycles the account's degree labels.
            Click(editMode.iconButton.button);
            EngineLoop.RunFrame();
            // Entering edit mode shows the prefix button after one frame.
            Assert.True(prefix.gameObject.activeSelf);
            Click(rotate.button);
            // One rotation sets the palette's Rotation to 1 and moves degree 11's layout to index
            // 2, the first place after the two leading children.
            Assert.Equal(1, DbUtils.ActiveRepository.ActivePalette.Rotation);
            Assert.Equal(2, degrees[11].layout.GetSiblingIndex());
            while (DbUtils.ActiveRepository.Account.DegreePrefix != ChordPrefix.Solfege) Click(prefix);
            // Degree 7's letter text then shows the solfege name for that degree's value.
            Assert.Equal(Data.HarmonicSolfege[Data.DegreeValue[degrees[7].degree]].Name(), SceneHelpers.Get<TMP_Text>(degrees[7], "letterText").text);

            // A degree asks before it transposes; cancel keeps the key, confirm with "don't show again" moves it and stops asking.
            var key = Db.Cells.Key.Value;
            var five = degrees.Single(d => d.degree == Degree.V);
            // Only pointer-down is sent. The press alone opens the interstitial window as the
            // active window.
            Click(SceneHelpers.Get<Button>(five, "button"), up: false);
            Assert.Same(ask, windows.ActiveWindow);
            Click(cancel);
            EngineLoop.RunFrames(20);
            // After cancel and 20 frames the key is unchanged and the window has closed.
            Assert.Equal(key, Db.Cells.Key.Value);
            Assert.False(ask.activeSelf);
            Click(SceneHelpers.Get<Button>(five, "button"), up: false);
            Click(dontShowAgain);
            // Don't show again is ticked before confirm.
            Click(confirm);
            EngineLoop.RunFrames(20);
            // The expected key is the current key shifted by degree V, with its letter converted
            // through Data.ToCommonEquivalent.
            var newKey = Data.ToCommonEquivalent(Data.ShiftByDegree(key, Degree.V).Letter);
            Assert.Equal(newKey, Db.Cells.Key.Value);
            // Confirming with the toggle ticked turns off the stored InterstitialDegreeChange
            // flag.
            Assert.False(PDb.Cells.Repository.Value.InterstitialDegreeChange);
            // With the flag off, pressing IV transposes at once. The key comes back to the
            // starting key and no interstitial window opens.
            Click(SceneHelpers.Get<Button>(degrees.Single(d => d.degree == Degree.IV), "button"), up: false);
            Assert.Equal(key, Db.Cells.Key.Value);
            Assert.NotSame(ask, windows.ActiveWindow);
            Done();
        }
    }
}
