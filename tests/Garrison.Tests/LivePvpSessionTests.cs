using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One Player session of a player past the tutorials: a live PvP match from
    /// the Battle building, the link cut in the fight (the client logs in again and rejoins the
    /// room), surrender from the pause menu to the match end with its reward, then the account
    /// logged in elsewhere (the server kicks this client).
    /// </summary>
    [Collection("Server")]
    public class LivePvpSessionTests : IClassFixture<LivePvpSessionTests.Session>
    {
        public class Session : IDisposable
        {
            const string Lines =
                "wait 14\n" +
                "DailyRewardViewUI.OnCloseClicked\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[10]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "PreCombatViewUI.RandomFill\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 14\n" +
                "screen\n" +
                "CombatViewUI.PauseGame\n" +
                "PauseMenu.OnQuitMatchClicked\n" +
                "wait 1\n" +
                "tap UIMessageView/WarningWindow/Button0\n" +
                "wait 6\n" +
                "screen\n" +
                "wait 3\n" +
                "screen\n" +
                "quit\n";

            public readonly string Output;
            readonly GameServer server = new GameServer(BootTests.Assets);
            readonly string persistent = Path.Combine(Path.GetTempPath(), "garrison-pvp-" + Guid.NewGuid().ToString("N"));

            public Session()
            {
                Directory.CreateDirectory(persistent);
                JsonNode start = JsonNode.Parse(File.ReadAllText(server.StartPlayerPath));
                start["profile"]["tutorial_complete"] = 2047;
                foreach (JsonNode troop in start["troops"].AsArray())
                    troop["runes"] = string.Empty;
                server.StartPlayerPath = Path.Combine(persistent, "start.json");
                File.WriteAllText(server.StartPlayerPath, start.ToJsonString());
                server.Start(0, GameServer.DefaultPhotonPort);
                // the server's operator acts when the client shows it got there
                Output = Play(server, persistent, Lines, new List<(string, string)>
                {
                    ("game_start game_type=pvp", "drop"),
                    ("GAMING -> MATCHEND", "kick 1000001"),
                });
            }

            /// <summary>
            /// Runs the Player with the typed lines; the server's operator runs each action's command
            /// once, in order, at the first output line (after the one before) holding its text.
            /// </summary>
            internal static string Play(GameServer server, string persistent, string lines, List<(string Text, string Command)> actions)
            {
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                start.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
                start.ArgumentList.Add(persistent);
                start.ArgumentList.Add(BootTests.Assets);
                start.Environment["GARRISON_SERVER_HTTP"] = "http://127.0.0.1:" + server.HttpPort;
                StringBuilder output = new StringBuilder();
                using (Process p = Process.Start(start))
                {
                    p.OutputDataReceived += (s, e) =>
                    {
                        if (e.Data == null)
                            return;
                        lock (output)
                            output.AppendLine(e.Data);
                        if (actions.Count > 0 && e.Data.Contains(actions[0].Text))
                        {
                            string command = actions[0].Command;
                            actions.RemoveAt(0);
                            lock (output)
                                output.AppendLine("[server] " + server.Command(command));
                        }
                    };
                    p.BeginOutputReadLine();
                    var err = p.StandardError.ReadToEndAsync();
                    p.StandardInput.Write(lines.Replace("\n", Environment.NewLine));
                    p.StandardInput.Close();
                    Assert.True(p.WaitForExit(240000));
                    p.WaitForExit();
                    lock (output)
                        return output + err.Result;
                }
            }

            public void Dispose()
            {
                server.Stop();
            }
        }

        readonly string output;

        public LivePvpSessionTests(Session session)
        {
            output = session.Output;
        }

        string Screen(int n)
        {
            string[] parts = output.Split("--- screen");
            return n < parts.Length ? parts[n] : "";
        }

        [Fact]
        public void PvpMatchStartsAgainstTheRobotWithTheServerClock()
        {
            Assert.Contains("successfully joined room room-1(2)", output);
            Assert.Contains("game flow: WORLD -> COMBAT", output);
            Assert.Contains("Combat switch: LOADING -> GAMING", output);
            Assert.Contains("SERVER UPDATE TIMER ACTIVATED time : 300", output);
        }

        [Fact]
        public void CutLinkInTheFightLogsInAgainAndRejoinsTheRoom()
        {
            int cut = output.IndexOf("[server] dropped 1 connection(s)");
            Assert.True(cut > 0);
            string after = output.Substring(cut);
            Assert.Contains("Combat switch: GAMING -> RECONNECT", after);
            Assert.Contains("reconnect successful: 1000001", after);
            Assert.Contains("Combat switch: RECONNECT -> GAMING", after);
            Assert.Contains("CombatView", Screen(1));
        }

        [Fact]
        public void SurrenderEndsTheMatchWithItsRewardAndWealth()
        {
            Assert.Contains("Reward is currency Gold, quantity is 20", output);
            Assert.Contains("OnWealthUpdate: Gold: 5020", output);
            Assert.Contains("game_over game_type=pvp result=lose", output);
            Assert.Contains("Combat switch: GAMING -> MATCHEND", output);
            Assert.Contains("QuantityText: \"20\"", Screen(2));
        }

        [Fact]
        public void KickFromTheServerShowsItsDialogAndNoReconnect()
        {
            int kick = output.IndexOf("kicked by server AnotherDeviceLogin");
            Assert.True(kick > 0);
            Assert.DoesNotContain("Connecting to", output.Substring(kick));
            Assert.Contains("Title: \"Warning\"", Screen(3));
        }
    }

    /// <summary>
    /// A Battle (live PvP) played to a win: each hero card's first tap spawns its hero once, the
    /// heroes bring down an enemy tower, then the castle, and the match ends in Victory with the
    /// server's reward, kept in the player record.
    /// </summary>
    [Collection("Server")]
    public class BattleWinSessionTests : IClassFixture<BattleWinSessionTests.Session>
    {
        public class Session : IDisposable
        {
            const string Card = "CombatRoot/CombatUI/CombatView(Clone)/Cards/SingleCombatCard(Clone)";
            const string T = "CombatRoot/Troops/[id1";
            public readonly string Output;
            public readonly JsonNode Profile;
            readonly GameServer server = new GameServer(BootTests.Assets);

            public Session()
            {
                string persistent = BootTests.SavedVeteran(server, 1000080);
                server.Start(0, GameServer.DefaultPhotonPort);
                Output = LivePvpSessionTests.Session.Play(server, persistent,
                    "wait 14\nDailyRewardViewUI.OnCloseClicked\nWorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[10]/WorldLabel.OnLabelPress\nwait 1\n" +
                    "PreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 9\n" +
                    Card + "[0]/SingleCombatCard.OnClicked\nwait 1\nscreen\n" + Card + "[0]/SingleCombatCard.OnClicked\n" +
                    Card + "[1]/SingleCombatCard.OnClicked\n" + Card + "[2]/SingleCombatCard.OnClicked\n" + Card + "[3]/SingleCombatCard.OnClicked\nwait 1\n" +
                    T + "0][team1]MARKSMAN/TroopAI.OnPlayerCommandMove 18,0,-12\n" + T + "1][team1]GLADIATOR/TroopAI.OnPlayerCommandMove 20,0,-12\n" +
                    T + "2][team1]AEGIS/TroopAI.OnPlayerCommandMove 20,0,-11\n" + T + "3][team1]CLERIC/TroopAI.OnPlayerCommandMove 17,0,-12\nwait 50\nscreen\n" +
                    T + "0][team1]MARKSMAN/TroopAI.OnPlayerCommandMove 36,0,0\n" + T + "1][team1]GLADIATOR/TroopAI.OnPlayerCommandMove 38,0,0\n" +
                    T + "2][team1]AEGIS/TroopAI.OnPlayerCommandMove 38,0,1\n" + T + "3][team1]CLERIC/TroopAI.OnPlayerCommandMove 35,0,0\nwait 60\nscreen\nquit\n",
                    new List<(string, string)>());
                Profile = JsonNode.Parse(File.ReadAllText(server.DataFile))[0]["Profile"];
            }

            public void Dispose()
            {
                server.Stop();
            }
        }

        readonly Session s;

        public BattleWinSessionTests(Session session)
        {
            s = session;
        }

        [Fact]
        public void AHeroCardsFirstTapSpawnsItsHeroOnceAndShowsItAlive()
        {
            Assert.Contains("HeroSpawnedFX", BootTests.Screen(s.Output, 1));
            Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(s.Output, @"Respawn \[id\d+\]\[team1\](?!FOOTSOLDIER)").Count);
            Assert.DoesNotContain("NullReferenceException", s.Output);
        }

        [Fact]
        public void HeroesTakeATowerThenTheCastleAndWinWithTheServersReward()
        {
            Assert.Contains("DEFENSETOWER(Clone) - Request attack - [id11][team1]GLADIATOR", s.Output);
            Assert.Contains("DEFENSETOWER(Clone)\n      Destroy", BootTests.Screen(s.Output, 2));
            Assert.Contains("game_over game_type=pvp result=win", s.Output);
            Assert.Contains("MatchEndMenu(Clone)\n      Victory", BootTests.Screen(s.Output, 3));
            Assert.Contains("QuantityText: \"100\"", BootTests.Screen(s.Output, 3));
            Assert.Equal(5100, (int)s.Profile["gold"]);
        }
    }

    /// <summary>
    /// In the world: a silent link is found by the heartbeat and logged in again, and the
    /// pings start again after that reconnect, so a second silent link is found the same way.
    /// </summary>
    [Collection("Server")]
    public class HeartbeatSessionTests
    {
        [Fact]
        public void SecondSilentLinkIsFoundAndReconnectedLikeTheFirst()
        {
            GameServer server = new GameServer(BootTests.Assets);
            string persistent = BootTests.SavedVeteran(server, 1000079);
            server.Start(0, GameServer.DefaultPhotonPort);
            try
            {
                // the link goes silent each time the client reads itself connected
                string output = LivePvpSessionTests.Session.Play(server, persistent,
                    "wait 14\nNetworkManager.get_IsConnected\nwait 20\nNetworkManager.get_IsConnected\nwait 20\nNetworkManager.get_IsConnected\nquit\n",
                    new List<(string, string)> { ("= True", "mute"), ("= True", "mute") });
                // the log's errors (the heartbeat's) come after the rest: standard error is read apart
                string[] parts = output.Split("[server] muted");
                Assert.Equal(3, parts.Length);
                Assert.Contains("Login succeeded for user: 1000079", parts[1]);
                Assert.Contains("Login succeeded for user: 1000079", parts[2]);
                Assert.Equal(2, parts[2].Split("Heart beat stopped").Length - 1);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
