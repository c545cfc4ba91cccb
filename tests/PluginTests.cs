using System;
using System.IO;
using HarmonyLib;
using UnityEngine;
using Xunit;

// The plugin's state is static and the log goes to the console, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BoomboxValmeno.Tests
{
    public class PluginTests : IDisposable
    {
        private const string Id = "no.valmeno.boomboxvalmeno";
        /// <summary>
        /// The folder sits beside the plugin DLL, which is the Location that BaseUnityPlugin
        /// reports.
        /// </summary>
        private readonly string musicFolder = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "Music");
        private readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public PluginTests()
        {
            // Deleting before recreating removes songs left by an earlier test.
            if (Directory.Exists(musicFolder))
                Directory.Delete(musicFolder, true);
            Directory.CreateDirectory(musicFolder);
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            // Each Awake patches again, so each test undoes its patches.
            new Harmony(Id).UnpatchAll(Id);
        }

        // Silent MPEG-1 Layer III frames: 128 kbit/s, 44.1 kHz, mono, 1152 samples a frame.
        private void WriteSong(string name, int frames)
        {
            // Each frame is written whole, so the song's length in frames equals its count of
            // frames.
            byte[] frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0xC0;
            using (FileStream file = File.Create(Path.Combine(musicFolder, name)))
                for (int i = 0; i < frames; i++)
                    file.Write(frame, 0, frame.Length);
        }

        private static void StartPlugin()
        {
            new GameObject("Plugin").AddComponent<Plugin>();
        }

        private static void RunFrames()
        {
            while (Engine.RunFrame())
            {
            }
        }

        /// <summary>
        /// With no materials given, the boombox has an empty Renderer, which is enough for the
        /// tests that only check songs.
        /// </summary>
        private static BoomboxItem MakeBoombox(params Material[] materials)
        {
            GameObject gameObject = new GameObject("Boombox");
            gameObject.AddComponent<Renderer>().materials = materials;
            return gameObject.AddComponent<BoomboxItem>();
        }

        /// <summary>
        /// Assumes songs are loaded, or playingClip is null and the name lookup throws.
        /// </summary>
        private static string Play(BoomboxItem boombox)
        {
            boombox.StartMusic(true);
            return boombox.playingClip.name;
        }

        [Fact]
        public void AwakeLogsBannerAndPatchesBoombox()
        {
            StartPlugin();

            // Awake alone must log the banner and install a Start postfix and a StartMusic prefix
            // under the same id that Dispose unpatches.
            Assert.Contains("Versjon 1.0.2", log.ToString());
            Patches start = Harmony.GetPatchInfo(AccessTools.Method(typeof(BoomboxItem), "Start"));
            Patches startMusic = Harmony.GetPatchInfo(AccessTools.Method(typeof(BoomboxItem), "StartMusic"));
            Assert.Contains(start.Postfixes, patch => patch.owner == Id);
            Assert.Contains(startMusic.Prefixes, patch => patch.owner == Id);
        }

        [Fact]
        public void LoadsNumberedSongsInNumericOrderAcrossFrames()
        {
            WriteSong("song10.mp3", 30);
            WriteSong("song2.mp3", 10);
            WriteSong("song03.mp3", 20);
            WriteSong("song3.mp3", 20);
            // Text with an .mp3 name makes the stub's decode throw, so the load fails.
            File.WriteAllText(Path.Combine(musicFolder, "song4.mp3"), "not an mp3");
            WriteSong("songA.mp3", 10);
            WriteSong("song0.mp3", 10);
            WriteSong("notes.mp3", 10);

            StartPlugin();
            // Loading is still unfinished right after Awake, so songs arrive only in later frames.
            Assert.False(Plugin.MusicReady);
            RunFrames();

            Assert.True(Plugin.MusicReady);
            // song03 and song3 both give number 3, and the duplicate is logged. song4 fails, and
            // songA, song0 and notes are left out, which leaves 2, 3 and 10 in numeric order, not
            // file-name order.
            Assert.Equal(new[] { 2, 3, 10 }, Plugin.SongNumbers);
            Assert.Equal("Boombox Valmeno - song2.mp3", Plugin.ValmenoClips[0].name);
            Assert.Equal("Boombox Valmeno - song10.mp3", Plugin.ValmenoClips[2].name);
            // The stub derives the length as samples / channels / sample rate: 30 × 1152 / 1 /
            // 44100 ≈ 0.784 s, checked to three decimals.
            Assert.Equal(30 * 1152 / 44100f, Plugin.ValmenoClips[2].length, 3);
            string output = log.ToString();
            Assert.Contains("Duplikat sangnummer 3", output);
            Assert.Contains("Kunne ikke laste song4.mp3", output);
            // Of 4 files tried (song2, one song3, song4, song10), 3 loaded.
            Assert.Contains("Valmeno-sanger lastet: 3/4", output);
        }

        [Fact]
        public void MissingFolderOrNoSongsLeavesMusicNotReady()
        {
            // The first half has no folder at all, and the second half has a folder whose only
            // numbered song cannot be decoded.
            Directory.Delete(musicFolder);
            StartPlugin();
            RunFrames();
            Assert.Contains("Music-mappen finnes ikke", log.ToString());
            Assert.False(Plugin.MusicReady);

            Directory.CreateDirectory(musicFolder);
            File.WriteAllText(Path.Combine(musicFolder, "song1.mp3"), "not an mp3");
            StartPlugin();
            RunFrames();
            Assert.Contains("Ingen nummererte songN.mp3-filer ble lastet.", log.ToString());
            Assert.False(Plugin.MusicReady);
            Assert.Empty(Plugin.ValmenoClips);
        }

        [Fact]
        public void BoomboxesStartedBeforeOrAfterLoadingGetEverySong()
        {
            WriteSong("song1.mp3", 10);
            WriteSong("song2.mp3", 10);
            StartPlugin();

            BoomboxItem early = MakeBoombox();
            // One frame runs the early boombox's Start while loading is still running, so it
            // starts with no songs and must be filled once loading ends.
            Engine.RunFrame();
            Assert.Empty(early.musicAudios);
            RunFrames();
            BoomboxItem late = MakeBoombox();
            Engine.RunFrame();

            Assert.Equal(Plugin.ValmenoClips, early.musicAudios);
            Assert.Equal(Plugin.ValmenoClips, late.musicAudios);
        }

        [Fact]
        public void StartTurnsOnlyBlueBoomboxPlasticWithColorPink()
        {
            Material plastic = new Material("Tech_StereoBlue_BlueBoomboxPlastic (Instance)", "_Color");
            Material other = new Material("Tech_StereoBlack (Instance)", "_Color");
            Material noColor = new Material("BlueBoomboxPlastic_Unlit (Instance)");
            StartPlugin();
            MakeBoombox(plastic, other, noColor);
            Engine.RunFrame();

            Color white = new Color(1f, 1f, 1f, 1f);
            Assert.Equal(new Color(0.95f, 0.12f, 0.45f, 1f), plastic.color);
            Assert.Equal(white, other.color);
            Assert.Equal(white, noColor.color);
        }

        [Fact]
        public void EachStartPlaysTheNextSongAcrossBoomboxes()
        {
            WriteSong("song1.mp3", 10);
            WriteSong("song2.mp3", 10);
            WriteSong("song5.mp3", 10);
            StartPlugin();
            BoomboxItem first = MakeBoombox();
            BoomboxItem second = MakeBoombox();
            RunFrames();

            // Starts go through the songs in order across all boomboxes (1, 2, then 5) and wrap
            // back to 1, while StartMusic(false) does not move to the next song.
            Assert.Equal("Boombox Valmeno - song1.mp3", Play(first));
            Assert.Equal("Boombox Valmeno - song2.mp3", Play(second));
            first.StartMusic(false);
            Assert.Equal("Boombox Valmeno - song5.mp3", Play(first));
            Assert.Equal("Boombox Valmeno - song1.mp3", Play(second));
            Assert.Contains("Boombox starter song5.mp3", log.ToString());
        }
    }
}
