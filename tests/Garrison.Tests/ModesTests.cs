/*
 * Plays one scripted game session against a local GameServer and checks the log text and numbered
 * screen prints it produces. ModesSession is an xUnit class fixture: its constructor saves a
 * veteran account with boss state, starts the server and runs the whole script once, so every
 * ModesTests fact reads the same Output in any order. ColossusTests instead builds, runs and stops
 * its own server inside its single fact. Both classes sit in the "Server" collection, which keeps
 * xUnit from running them in parallel while each server starts on GameServer.DefaultPhotonPort.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One session of a player past the tutorials who has cleared boss level 1 and not claimed its
    /// reward: the claim at the world's entry, a campaign level quit from its formation, the boss
    /// screen with a reroll and a boss fight, a quick match's opponent refreshed, restarted and
    /// surrendered, a PvP matchmaking cancelled, a campaign level fought to its end, and the level
    /// again, restarted and won with the debug button.
    /// </summary>
    public class ModesSession : IDisposable
    {
        /// <summary>Into the fight from the formation, then the pause menu's restart, back to the formation.</summary>
        const string Restart = "FormationMenu.OnClickStartCombat\nwait 2\nCombatViewUI.PauseGame\nPauseMenu.OnRestartClicked\nwait 10\nscreen\n";
        /// <summary>
        /// Each line is one command for BootTests.Play: "wait" pauses for seconds, "tap" presses a
        /// UI path, "gui" and type or path names call a method, and "screen" prints the scene.
        /// Screen(n) counts the prints from 1 in script order: 1 reward view, 2 boss popup, 3 after
        /// the reroll, 4 boss fight, 5 quick-match formation, 6 after the refresh, 7 restart, 8
        /// match end, 9 campaign view, 10 campaign fight, 11 after auto-move, 12 campaign restart,
        /// 13 after the debug win. Inserting a "screen" shifts every later number the tests use.
        /// </summary>
        const string Lines =
                "wait 12\n" +
                "WorldManager.PushNext MAIN\n" +
                "wait 1\n" +
                "screen\n" +
                "RewardCollectedViewUI.OnOKButtonPressed\nUICamera/RewardCollectedView(Clone)/Backdrop/OuterClickUIClose.CloseRewardCollectedPage\nwait 1\n" +
                "wait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[13]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "CampaignViewUI.OnLevelBtnClicked 1\n" +
                "wait 1\n" +
                "PreCombatViewUI.RandomFill\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 8\n" +
                "FormationMenu.OnClickQuitCombat\n" +
                "wait 8\n" +
                "WorldManager.PushNext MAIN\n" +
                "wait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[12]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "BossViewUI.UpdatePopup 2\n" +
                "BossViewUI.ToggleRewardPopup true\n" +
                "screen\n" +
                "BossViewUI.RequestReroll\n" +
                "tap UIMessageView/GeneralWindow/Button0\n" +
                "wait 1\n" +
                "screen\n" +
                "BossViewUI.OnChallengeButtonPressed\n" +
                "wait 1\n" +
                "PreCombatViewUI.RandomFill\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 8\n" +
                "FormationMenu.OnClickStartCombat\n" +
                "wait 3\n" +
                "screen\n" +
                "GameFlow.QuitMatch\n" +
                "wait 8\n" +
                "WorldManager.PushNext MAIN\n" +
                "wait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[11]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "PreCombatViewUI.RandomFill\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 8\n" +
                "screen\n" +
                "FormationMenu.OnClickRefreshOpponent\n" +
                "wait 5\n" +
                "screen\n" +
                Restart +
                "FormationMenu.OnClickStartCombat\nwait 2\nCombatViewUI.PauseGame\nPauseMenu.OnQuitMatchClicked\n" +
                "tap UIMessageView/WarningWindow/Button0\nwait 3\nscreen\n" +
                "MatchEndMenu.OnContinueClicked\n" +
                "wait 8\n" +
                "WorldManager.PushNext MAIN\n" +
                "wait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[10]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "PreCombatViewUI.RandomFill\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 0.2\n" +
                "MatchMakingCombatViewUI.OnCancelMatch\n" +
                "wait 8\n" +
                "WorldManager.PushNext MAIN\n" +
                "wait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[13]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "screen\n" +
                "CampaignViewUI.OnLevelBtnClicked 1\n" +
                "wait 1\n" +
                "PreCombatViewUI.RandomFill\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 8\n" +
                "FormationMenu.OnClickStartCombat\n" +
                "wait 3\n" +
                "CampaignRoot/CampaignUI/CombatView(Clone)/Cards/SingleCombatCard(Clone)[0]/SingleCombatCard.OnClicked\n" +
                "wait 1\n" +
                "screen\n" +
                "CombatManager.SwitchAutoMove true\n" +
                "wait 40\n" +
                "screen\n" +
                "MatchEndMenu.OnContinueClicked\n" +
                "wait 8\n" +
                "WorldManager.PushNext MAIN\n" +
                "wait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[13]/WorldLabel.OnLabelPress\n" +
                "wait 1\n" +
                "CampaignViewUI.OnLevelBtnClicked 1\n" +
                "wait 1\n" +
                "PreCombatViewUI.OnStartClicked\n" +
                "wait 8\n" +
                Restart +
                "FormationMenu.OnClickStartCombat\n" +
                "wait 3\n" +
                "gui CampaignManager Win\n" +
                "wait 3\n" +
                "screen\n" +
                "quit\n";

        public readonly string Output;
        /// <summary>
        /// One server per fixture instance, stopped in Dispose once every fact in ModesTests has
        /// run.
        /// </summary>
        readonly GameServer server = new GameServer(BootTests.Assets);

        public ModesSession()
        {
            // Boss level 1 with BossClaimed 0 makes the claim response appear at the world's
            // entry; the three BossIDs fill the boss screen.
            string persistent = BootTests.SavedVeteran(server, 1000078, new JsonObject
            {
                ["BossIDs"] = new JsonArray(1003, 1008, 1007), ["BossLevel"] = 1, ["BossClaimed"] = 0,
            });
            // The save is written before the server starts.
            server.Start(0, GameServer.DefaultPhotonPort);
            // The script runs once here; the facts only read this text, so a failure in an early
            // step shows up in many of them.
            Output = BootTests.Play(server, persistent, Lines);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Delegates to BootTests.Screen. The tests also expect log lines written after the nth
        /// print, up to the next one, in its result.
        /// </summary>
        public string Screen(int n) => BootTests.Screen(Output, n);
    }

    /// <summary>
    /// Shares the "Server" collection with the other server-starting classes, so none of them
    /// overlap on the same port.
    /// </summary>
    [Collection("Server")]
    public class ModesTests : IClassFixture<ModesSession>
    {
        readonly ModesSession s;

        /// <summary>
        /// xUnit passes in the one ModesSession it created for this class.
        /// </summary>
        public ModesTests(ModesSession session)
        {
            s = session;
        }

        [Fact]
        public void ClearedBossLevelsRewardIsClaimedAtTheWorldsEntry()
        {
            Assert.Contains("Claim Boss Reward Response!", s.Output);
            Assert.Contains("RewardCollectedView(Clone)", s.Screen(1));
        }

        [Fact]
        public void BossScreenShowsTheBossesAndRerollsThemForGold()
        {
            Assert.Contains("Garrison switch: MAIN -> BOSS", s.Output);
            Assert.Contains("BossCard(Clone)", s.Screen(2));
            // Screen 2 follows BossViewUI.UpdatePopup 2, so the popup shows level 2.
            Assert.Contains("LevelText: \"Lv. 2\"", s.Screen(2));
            Assert.Contains("Boss Reroll Response!", s.Output);
            Assert.Contains("Gold: 5030", s.Output);
        }

        [Fact]
        public void ChallengeLeadsToABossFightWithTheBossOnTheOtherSide()
        {
            Assert.Contains("Garrison switch: BOSS -> PRECOMBAT", s.Output);
            Assert.Contains("Combat switch: FORMATION -> GAMING", s.Output);
            // Screen 4 is taken 3 s into the boss fight, and a team-2 unit must already be on the
            // field.
            Assert.Contains("[team2]", s.Screen(4));
        }

        [Fact]
        public void RefreshingTheOpponentCostsGoldAndBringsAnotherRobot()
        {
            Assert.Contains("RightPlayerNameText: \"Robot", s.Screen(5));
            Assert.Contains("spend_amount=10", s.Output);
            Assert.Contains("RightPlayerNameText: \"Robot", s.Screen(6));
            // The opponent's name line must change between screen 5 and screen 6, the refresh's
            // before and after.
            Assert.NotEqual(Line(s.Screen(5), "RightPlayerNameText"), Line(s.Screen(6), "RightPlayerNameText"));
        }

        [Fact]
        public void CancellingMatchmakingLeavesTheRoomForTheWorld()
        {
            Assert.Contains("left Game: room-", s.Output);
        }

        [Fact]
        public void RestartStartsTheSameQuickMatchAgainFromItsFormation()
        {
            Assert.Contains("game flow: COMBAT -> COMBAT", s.Output);
            Assert.Contains("FormationMenu(Clone)", s.Screen(7));
            // A unit prefixed with an id on team 2 must be on the restarted formation's grid.
            Assert.Contains("][team2]", s.Screen(7));
            // Restart must keep the refreshed opponent: screen 7's name line equals screen 6's.
            Assert.Equal(Line(s.Screen(6), "RightPlayerNameText"), Line(s.Screen(7), "RightPlayerNameText"));
        }

        [Fact]
        public void SurrenderInAQuickMatchEndsItInADefeat()
        {
            Assert.DoesNotContain("unhandled room variable at offline engine, key=26", s.Output);
            Assert.Contains("game_over game_type=quickmatch result=lose", s.Output);
            Assert.Contains("MatchEndMenu(Clone)", s.Screen(8));
            Assert.Contains("DEFEAT", s.Screen(8));
        }

        [Fact]
        public void CampaignLevelSpawnsTheChosenHeroesAndEndsWhenItsMonsterFalls()
        {
            // Label 13 opens the campaign, first for the level quit and later for the full fight.
            Assert.Contains("Garrison switch: MAIN -> CAMPAIGN", s.Output);
            Assert.Contains("CampaignView(Clone)", s.Screen(9));
            string fight = BootTests.ScreenPrint(s.Output, 10);
            // ScreenPrint is used here rather than Screen, so the counts come from the print's own
            // tree and skip the log lines after it. Four cards and four team-1 units must match.
            Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(fight, @"SingleCombatCard\(Clone\)").Count);
            Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(fight, @"\[id\d+\]\[team1\]").Count);
            Assert.DoesNotContain("Fail to find path node", s.Output);
            Assert.Contains("---> Troop Dead, team :0", s.Screen(10));
            Assert.Contains("game_over game_type=pve result=win", s.Screen(10));
            Assert.Contains("VICTORY", s.Screen(11));
        }

        // A campaign spawns every hero at its start; a tap on the first hero's card selects that hero.
        [Fact]
        public void TappingACampaignHerosCardSelectsThatHero()
        {
            string fight = BootTests.ScreenPrint(s.Output, 10);
            // Captures each team-1 unit header, indented four spaces, together with its child
            // lines, indented six, as group 1. For example "    [id3][team1]AEGIS\n
            // selectedRing\n" gives group 1 "      selectedRing\n".
            var heroes = System.Text.RegularExpressions.Regex.Matches(fight, @"(?m)^    \[id\d+\]\[team1\]\w+\n((      .*\n)*)");
            Assert.Equal(4, heroes.Count);
            // Only the first hero's children, the one whose card was tapped at index 0, may hold
            // the selection ring.
            Assert.Contains("selectedRing", heroes[0].Groups[1].Value);
            // Compares match objects by reference, so every hero except the first is checked for
            // the ring.
            Assert.DoesNotContain(heroes, h => h != heroes[0] && h.Groups[1].Value.Contains("selectedRing"));
            // No frame of OnRespawnUnitClicked may appear in the output, so the tap ran without a
            // logged exception trace.
            Assert.DoesNotContain("at FensaRo.Garrison.Combat.UI.CombatViewUI.OnRespawnUnitClicked", s.Output);
        }

        [Fact]
        public void CampaignLevelIsRestartedAndWonWithTheDebugButton()
        {
            Assert.Contains("FormationMenu(Clone)", s.Screen(12));
            // Campaign opponents are named "Computer", unlike the "Robot" names in quick matches.
            Assert.Contains("RightPlayerNameText: \"Computer\"", s.Screen(12));
            Assert.Contains("game_over game_type=pve result=win", s.Screen(12));
            // The debug win leaves the campaign scene loaded at screen 13, its last print.
            Assert.Contains("CampaignRoot", s.Screen(13));
        }

        [Fact]
        public void QuittingACampaignLevelsFormationReturnsToTheWorld()
        {
            // The script's own command has no parentheses, so only text written with them can fail
            // this check.
            Assert.DoesNotContain("FormationMenu.OnClickQuitCombat()", s.Output);
            // The quit's flow switch is logged after the first print and before the second, so it
            // lies within Screen(1).
            Assert.Contains("game flow: COMBAT -> LOADING", s.Screen(1));
        }

        static string Line(string screen, string name)
        {
            // Returns the first line holding the name followed by a colon, or null when no line
            // does.
            return screen.Split('\n').FirstOrDefault(l => l.Contains(name + ":"));
        }
    }

    /// <summary>
    /// A Colossus fight at boss level 0 against Scramble, the player's heroes left to their own fighting:
    /// they take the resource point for their team, and when the boss hits them they turn on it.
    /// </summary>
    [Collection("Server")]
    public class ColossusTests
    {
        [Fact]
        public void HeroesTurnOnTheBossThatHitsThemOnceThePointFalls()
        {
            // StartPlayerPath points the server at the stub veteran-player file before the save is
            // made.
            GameServer server = new GameServer(BootTests.Assets) { StartPlayerPath = Path.Combine(BootTests.Repo, "stubs", "GameServer", "veteran-player.json") };
            try
            {
                // Boss level 0 with these three ids; BossClaimed is left unset.
                string persistent = BootTests.SavedVeteran(server, 1000081, new JsonObject
                {
                    ["BossIDs"] = new JsonArray(1012, 1003, 1001), ["BossLevel"] = 0,
                });
                server.Start(0, GameServer.DefaultPhotonPort);
                // The daily reward window has to be closed first, then label 12 opens the boss
                // screen and the heroes fight on their own for 40 s.
                string output = BootTests.Play(server, persistent,
                    "wait 14\nDailyRewardViewUI.OnCloseClicked\nwait 1\n" +
                    "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[12]/WorldLabel.OnLabelPress\nwait 1\n" +
                    "BossViewUI.OnChallengeButtonPressed\nwait 1\nPreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 8\n" +
                    "FormationMenu.OnClickStartCombat\nwait 40\nquit\n");
                // Only the log after the first resource-point destruction is searched. If that
                // marker never appears, IndexOf returns -1 and Substring throws, so the test
                // fails.
                string afterFall = output.Substring(output.IndexOf("CLIENT_RESPOINT_DESTROYED"));
                // A team-1 hero must request an attack on the team-2 SCRAMBLE boss after the point
                // falls.
                Assert.Matches(@"\[team1\]\w+ - Request attack - \[id\d+\]\[team2\]SCRAMBLE", afterFall);
            }
            finally
            {
                // Runs even when an assertion throws, so the port is free for the next test in the
                // collection.
                server.Stop();
            }
        }
    }
}
