/*
 * Builds the synth window from hand-made UI components, wiring each serialized field by name. The
 * test starts with the sampler off and a single empty Piano.sfz in the data folder's instrument
 * directory. Clicking the switch enables the sampler and lists that instrument; clicking its row
 * loads it into the native sampler. Moving the slider stores the volume and sets the mixer's
 * Volume parameter.
 */
using System.IO;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Presentation.Components.Audio;
using Juce4Unity;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.UI;
using Welnotra.Tests.Juce4Unity;
using Xunit;
using static Welnotra.Tests.SceneHelpers;
using static Welnotra.Tests.Sound.SoundScene;

namespace Welnotra.Tests.Sound
{
    public class SynthWindowTests : DataFolderTest
    {
        public override void Dispose()
        {
            base.Dispose();
            // Turns the sampler off after each test so an enabled sampler does not carry into
            // later tests.
            Juce.DisableSampler();
        }

        [Fact]
        public void TheSynthWindowEnablesTheSamplerListsTheInstrumentsLoadsOneAndSetsTheVolume()
        {
            BeginWithNewPorts();
            // No instrument catalogue: its request goes to a closed port on this machine and fails.
            UnityWebRequest.BackendUrl = "http://127.0.0.1:1";
            // The instrument list reads this folder, and the row's name is the file name without
            // its extension.
            var piano = Path.Combine(Directory.CreateDirectory(Path.Combine(DataFolder, "SFZ_Instruments")).FullName, "Piano.sfz");
            // An empty file is enough for listing and loading here.
            File.WriteAllText(piano, "");
            // Starting disabled lets the switch click below turn the sampler on.
            DbUtils.UpdatePDb(rep => rep.SynthEnabled = false);
            Add<DownloadManager>(null);
            Add<SamplerDownloader>(null, "progressBar", Add<DownloadProgressBar>(null, "downloadImage", Add<Image>(null),
                "downloadMask", Add<Image>(null), "downloadText", Add<TextMeshProUGUI>(null)));
            // This row serves as the prefab the window copies for each listed instrument.
            var row = Add<SynthInstrument>(null);
            Set(row, "button", Add<Button>(row.gameObject));
            Set(row, "backgroundManager", Add<UIManagerImage>(row.gameObject));
            Set(row, "textManager", Add<UIManagerText>(row.gameObject));
            Set(row, "text", Add<TextMeshProUGUI>(row.gameObject));
            Set(row, "loadingSpinner", Add<Image>(row.gameObject).gameObject);
            var samplerSwitch = Add<Button>(null).gameObject.AddComponent<SwitchManager>();
            var list = new GameObject("List").transform;
            var volume = Add<Slider>(null);
            volume.maxValue = 100;
            var mixer = new AudioMixer();
            // The window's FriendsPanelManager comes with it (RequireComponent).
            Add<SynthWindow>(null, "instrumentListItemPrefab", row.gameObject, "samplerEnabled", samplerSwitch,
                "folderPickerButton", Add<Button>(null), "synthToggle", Add<Toggle>(null), "list", list,
                "scrollArea", Add<ScrollRect>(null), "volumeSlider", volume, "mixer", mixer);
            // Lets the window start and read the saved disabled state, so the sampler stays off.
            EngineLoop.RunFrames(3);
            Assert.False(Juce.SamplerEnabled);

            Click(samplerSwitch.GetComponent<Button>());
            Assert.True(PDb.Cells.SynthEnabled.Value);
            Assert.True(Juce.SamplerEnabled);
            // The list fills in later, so the test polls until one item appears.
            Assert.True(Until(() => list.childCount == 1));
            var item = list.GetComponentInChildren<SynthInstrument>();
            Assert.Equal("Piano", item.Name);

            Click(item.button);
            Assert.True(Until(() => PDb.Cells.ActiveInstrumentPath.Value == piano));
            Assert.Equal(piano, JuceSamplerTests.ActiveInNative());
            // The row becomes clickable again only once loading has finished.
            Assert.True(Until(() => item.button.interactable));

            volume.value = 50;
            Assert.Equal(50, PDb.Cells.InstrumentVolume.Value);
            // Half the slider is a quarter of the way from 60 to 100 on the curve: 30 below full.
            Assert.True(mixer.GetFloat("Volume", out var decibels));
            // Compared to three decimal places.
            Assert.Equal(-30f, decibels, 3);
        }
    }
}
