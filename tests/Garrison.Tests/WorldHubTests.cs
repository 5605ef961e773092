/*
 * Runs two Player sessions against one in-process server. The first is a veteran whose start file
 * Veteran writes into the session's persistent folder. That session taps the map, presses labels,
 * drags and zooms the camera, changes settings, switches language (which reboots), and opens a
 * store tab from the banner. The second is a new guest on the server's default start file who
 * presses the intro tutorial button. Tests read the output, screen prints counted from the end,
 * and the veteran's save read back from disk.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// Issue 10 (world hub), through the Player: a veteran player (tutorials done) browses the map,
    /// changes settings and language (the language change restarts the game, which reads the
    /// settings back) and opens the store from the banner; a new guest starts the tutorial from the
    /// intro screen.
    /// </summary>
    [Collection("Server")]
    public class WorldHubTests : IClassFixture<WorldHubTests.Session>
    {
        public class Session : IDisposable
        {
            const string Labels = "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)";
            const string Settings = "WorldRoot/WorldUI/SettingsView(Clone)";
            /// <summary>
            /// Persistent stays after the run so Saved can read the veteran's save from it.
            /// </summary>
            public readonly string Output, Intro, Persistent;

            public Session()
            {
                Persistent = Temp("hub");
                GameServer server = new GameServer(BootTests.Assets);
                // The default start path is kept so the guest run can go back to it after the
                // veteran.
                string guestStart = server.StartPlayerPath;
                server.StartPlayerPath = Veteran(Persistent, null);
                server.Start(0, GameServer.DefaultPhotonPort);
                try
                {
                    // The trailing "" makes the joined script end with a newline after quit.
                    Output = BootTests.Play(server, Persistent, string.Join("\n",
                        "wait 15", "DailyRewardViewUI.OnCloseClicked", "wait 2",
                        // the LEADERBOARD building sits at this screen point of the world camera
                        "CrossPlatformInput.TouchDown 574.1 770.8", "CrossPlatformInput.TouchUp", "wait 1",
                        "LeaderboardViewUI.OnBackClicked", "wait 1",
                        Labels + "[3]/WorldLabel.OnLabelPress", "wait 1", "QuestViewUI.OnBackButtonPressed", "wait 1",
                        Labels + "[3]/NotificationIcon/Image.get_enabled",
                        "\"Main Camera/Transform.get_position\"", "drag WorldRoot/WorldMap 900,500 1000,300",
                        "\"Main Camera/Transform.get_position\"", "drag WorldRoot/WorldMap 1000,300 900,500",
                        "\"Main Camera/Transform.get_position\"", "CameraController.Zoom false 5",
                        "\"Main Camera/Transform.get_position\"", "drag WorldRoot/WorldMap 900,500 700,500 400,500",
                        "\"Main Camera/Transform.get_position\"",
                        "BannerViewUI.OnSettingsClicked", "wait 1",
                        "tap " + Settings + "/Music", "tap " + Settings + "/AutoCast", Settings + "/MusicVolume/Slider.set_value 40",
                        "SettingsViewUI.OnPrivacyClicked", "SettingsViewUI.OnTermsClicked",
                        "SettingsViewUI.OnLanguageClicked", "LanguageViewUI.OnFrenchClicked", "SettingsViewUI.OnLanguageClicked", "screen",
                        "SettingsViewUI.OnBackClicked", "wait 1",
                        "BannerViewUI.OnSettingsClicked", "SettingsViewUI.OnLanguageClicked", "LanguageViewUI.OnChineseSimplifiedClicked",
                        "screen", "tap UIMessageView/GeneralWindow/Button0", "wait 18",
                        "DailyRewardViewUI.OnCloseClicked", "wait 2", "BannerViewUI.OnSettingsClicked", "wait 1", "screen",
                        "SettingsViewUI.OnBackClicked", "BannerViewUI.OnStoreCurrencyClicked 1", "wait 1", "screen", "quit", ""));
                    // The guest gets its own folder, so the veteran's saved language and settings
                    // are not read.
                    string guest = Temp("intro");
                    server.StartPlayerPath = guestStart;
                    Intro = BootTests.Play(server, guest, "wait 15\nIntroViewUI.OnStartTutorialButtonPressed\nwait 2\nquit\n");
                }
                finally
                {
                    // Stopped once, after both sessions have run.
                    server.Stop();
                }
            }

            public void Dispose()
            {
            }
        }

        readonly Session s;

        public WorldHubTests(Session session)
        {
            s = session;
        }

        internal static string Temp(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "garrison-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A starting player with every tutorial done, level 3, in Silver II with a season reward waiting.</summary>
        internal static string Veteran(string dir, Action<JsonObject> change)
        {
            // A throwaway GameServer is built only to read its default start path.
            JsonNode start = JsonNode.Parse(File.ReadAllText(new GameServer(BootTests.Assets).StartPlayerPath));
            JsonObject p = start["profile"].AsObject();
            p["tutorial_complete"] = 2047;
            p["xp"] = 350;
            p["diamond"] = 60;
            p["rank"] = 5;
            p["rankStar"] = 2;
            p["pvptoken"] = 120;
            p["pvptotal"] = 4;
            p["pvptotalwin"] = 3;
            p["rankreward"] = "301";
            // change runs after the veteran values, so a caller can override any of them; null
            // keeps them as they are.
            change?.Invoke(p);
            string path = Path.Combine(dir, "veteran.json");
            File.WriteAllText(path, start.ToJsonString());
            return path;
        }

        static string Screen(string output, int fromEnd)
        {
            // fromEnd 0 finds the last "--- screen" and 1 the one before it, because each search
            // starts just before the previous match. The text returned runs up to the next
            // "\n---\n". With too few prints an index goes negative and the string calls throw.
            int at = output.Length;
            for (int i = 0; i <= fromEnd; i++)
                at = output.LastIndexOf("--- screen", at - 1);
            int end = output.IndexOf("\n---\n", at);
            return output.Substring(at, end - at);
        }

        string Saved(string key)
        {
            // SaveLoad reads from persistentDataPath, so pointing it at the veteran's folder reads
            // that run's save. Any missing save gives null.
            UnityEngine.Application.persistentDataPath = s.Persistent;
            return SaveLoad.Load()?.GetValue(key);
        }

        [Fact]
        public void MapBuildingsAndLabelsOpenTheirStagesAndTheCameraZoomsAndPans()
        {
            Assert.Contains("MAIN -> LEADERBOARD", s.Output);
            Assert.Contains("MAIN -> QUESTS", s.Output);
            // Removing \r makes the line checks work whatever line ends were printed. "= True" is
            // the notification icon's enabled state.
            Assert.Contains("\n= True\n", s.Output.Replace("\r", ""));
            // The zoom takes the camera from (0.0, 9.0, -3.7) to (0.0, 6.8, -2.4), and the final
            // three-point drag then moves x to 4.1.
            Assert.Contains("\n= (0.0, 9.0, -3.7)\n= (0.0, 6.8, -2.4)\n= (4.1, 6.8, -2.4)", s.Output.Replace("\r", ""));
        }

        [Fact]
        public void TheFirstDragInTheWorldPansTheCameraAlongItWithinTheBounds()
        {
            // The first drag moves x to -1.0 and the reverse drag brings it back to 0.0.
            Assert.Contains("= (0.0, 9.0, -3.7)\n= (-1.0, 9.0, -3.7)\n= (0.0, 9.0, -3.7)\n", s.Output.Replace("\r", ""));
        }

        [Fact]
        public void IntroStartButtonStartsTheFirstCombatTutorial()
        {
            Assert.Contains("LOADING -> INTRO", s.Intro);
            Assert.Contains("game flow: WORLD -> COMBAT", s.Intro);
            Assert.Contains("load scene Combat", s.Intro);
        }

        [Fact]
        public void ChineseSavesAndRestartsInChineseWhileOtherLanguagesOnlySetTheLanguage()
        {
            // Counting from the end: 3 is the French language screen, 2 is the prompt after
            // choosing Chinese, 1 is settings after the reboot, and 0 is the store tab.
            Assert.Contains("m_LanguageText: \"Français\"", Screen(s.Output, 3));
            Assert.Contains("Title: \"Change language\"", Screen(s.Output, 2));
            Assert.Contains("LabelText: \"商店\"", Screen(s.Output, 1));
            Assert.Equal("CHINESE", Saved("Language"));
        }

        [Fact]
        public void SettingsAreSavedOnLeavingAndReadBackAtTheNextBoot()
        {
            string reboot = Screen(s.Output, 1);
            // Music and AutoCast were tapped off and the volume set to 40 before the reboot. Sound
            // was never touched.
            Assert.Contains("Music [off]", reboot);
            Assert.Contains("AutoCast [off]", reboot);
            Assert.Contains("Sound [on]", reboot);
            Assert.Contains("MusicVolume [40]", reboot);
            Assert.Equal("False", Saved("MusicOn"));
            Assert.Equal("40", Saved("MusicVolume"));
            Assert.Contains("TermsText", Screen(s.Output, 3));
        }

        [Fact]
        public void BannerCurrencyOpensThatStoreTab()
        {
            // Currency 1 from the banner opens a category whose title is shown in the language
            // chosen before the reboot.
            Assert.Contains("CategoryTitle: \"钻石\"", Screen(s.Output, 0));
        }
    }
}
