using Juce4Unity;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.Audio;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Welnotra.Tests.Backend
{
    public class InstrumentDownloadTests : BackendTest
    {
        private static byte[] Zip(string entry, string content)
        {
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                writer.Write(content);
            return stream.ToArray();
        }

        [Fact]
        public void DefaultInstrumentIsDownloadedUnzippedAndListedAndABrokenOneIsDropped()
        {
            Server.PutFile("instruments.json", "{\"instruments\":[" +
                                               "{\"name\":\"Felt Piano.sfz\",\"url\":\"https://instruments.example:4223/piano.zip\"}," +
                                               "{\"name\":\"Strings.sfz\",\"url\":\"https://instruments.example:4223/strings.zip\"}]," +
                                               "\"defaultDesktop\":0,\"defaultMobile\":0}");
            Server.PutFile("piano.zip", Zip("Felt Piano/Felt Piano.sfz", "<region> sample=piano.wav\n"));
            Server.PutFile("strings.zip", "not a zip");
            DbUtils.UpdatePDb(rep => rep.SynthEnabled = true);
            var downloader = Make<SamplerDownloader>();
            Make<DownloadManager>();
            // The sampler switch is locked through the button on its own object.
            var samplerSwitch = Make<SwitchManager>();
            samplerSwitch.gameObject.AddComponent<Button>();
            var synth = Make<SynthWindow>("instrumentListItemPrefab", Prefab<SynthInstrument>(),
                "downloadInstrumentListItemPrefab", Prefab<SamplerDownloadInstrument>(), "samplerEnabled", samplerSwitch);

            var installed = Path.Combine(Application.persistentDataPath, "SFZ_Instruments", "Felt Piano", "Felt Piano.sfz");
            var rows = Get<List<SynthInstrument>>(synth, "_instruments");
            var downloads = Get<List<SamplerDownloadInstrument>>(synth, "_downloadInstruments");
            RunUntil(() => rows.Count == 1 && downloads.Count == 1 && !downloader.Downloading);
            Assert.Equal(installed, rows[0].InstrumentPath);
            Assert.Equal("<region> sample=piano.wav\n", File.ReadAllText(installed));
            Assert.Equal("Strings", downloads[0].Name);
            // The sampler is on, so the window loads the default instrument by itself.
            RunUntil(() => Juce.ActiveInstrument?.Path == installed && rows[0].button.interactable);

            // The archive that is not a zip leaves nothing installed and the rows usable again.
            Click(downloads[0].button);
            RunUntil(() => Server.Received.Any(r => r.Path == "strings.zip"));
            RunUntil(() => !downloader.Downloading && downloads.Count == 1 && downloads[0].button.interactable);
            Assert.Single(downloader.Instruments());
            Assert.Empty(Directory.EnumerateFileSystemEntries(Path.Combine(Application.persistentDataPath, "SFZ_Instruments_Download")));
        }
    }
}
