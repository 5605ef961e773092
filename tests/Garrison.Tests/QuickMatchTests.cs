using System;
using System.IO;
using System.Text.Json.Nodes;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One session of a player who has finished the tutorials: from the world's quick-match
    /// building through pre-combat, the room, loading and formation into the fight.
    /// </summary>
    public class QuickMatchSession : IDisposable
    {
        public readonly string Output;
        public readonly JsonObject Record;
        /// <summary>The local team's AEGIS (network ids are handed out in spawn order).</summary>
        public const string Aegis = "QuickMatchRoot/Troops/[id13][team1]AEGIS";
        const string SkillButton = "QuickMatchRoot/QuickMatchUI/CombatView(Clone)/Skills/Skill0";
        const string Robots = "QuickMatchRoot/Troops";
        /// <summary>The robot heroes' skill cooldowns, read twice in the fight (a fallen hero prints no value).</summary>
        const string RobotCooldowns =
            Robots + "/[id4][team2]MARKSMAN/AreaSkill(Clone)/StandardAreaSkill.get_CDTime\n" +
            Robots + "/[id5][team2]GLADIATOR/AreaSkill(Clone)/StandardAreaSkill.get_CDTime\n" +
            Robots + "/[id6][team2]AEGIS/AreaSkill(Clone)/StandardAreaSkill.get_CDTime\n";
        readonly GameServer server = new GameServer(BootTests.Assets);

        public QuickMatchSession()
        {
            string persistent = BootTests.SavedVeteran(server, 1000077);
            // 95 xp: the fight's 10 or 20 reaches level 2 (100)
            JsonNode accounts = JsonNode.Parse(File.ReadAllText(server.DataFile));
            accounts[0]["Profile"]["xp"] = 95;
            File.WriteAllText(server.DataFile, accounts.ToJsonString());
            server.Start(0, GameServer.DefaultPhotonPort);

            // The quick-match building is reached through its world label (the twelfth building).
            Output = BootTests.Play(server, persistent,
                "wait 12\nWorldManager.PushNext MAIN\nwait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[11]/WorldLabel.OnLabelPress\nwait 1\nscreen\n" +
                "PreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 8\nscreen\n" +
                "FormationMenu.OnClickStartCombat\nwait 5\nscreen\n" +
                // Hold the skill button (range), the click's UseTroopSkill, the stun and its end.
                "wait 6\ntap " + SkillButton + "\nscreen\nCombatViewUI.UseTroopSkill 0\nwait 0.3\nscreen\nwait 2.5\nscreen\n" +
                RobotCooldowns +
                Aegis + "/Transform.TransformPoint 0,0,0\n" +
                Aegis + "/TroopAI.OnPlayerCommandMove -32,0,-20\nwait 3\n" +
                Aegis + "/Transform.TransformPoint 0,0,0\n" +
                "CombatViewUI.PauseGame\nwait 1\nscreen\nPauseMenu.OnResumeClicked\n" + RobotCooldowns +
                // A screen every 5 s, so each kill notice (shown 5.7 s) is seen; then the match
                // end with its loot, the stats, back to it and on to the world.
                string.Concat(System.Linq.Enumerable.Repeat("wait 5\nscreen\n", 20)) +
                "MatchEndMenu.OnStatsClicked\nwait 1\nscreen\nStatsViewUI.BackToMatchEnd\nwait 1\n" +
                "MatchEndMenu.OnContinueClicked\nwait 8\nWorldManager.PushNext MAIN\nwait 1\nscreen\nquit\n");
            Record = JsonNode.Parse(File.ReadAllText(server.DataFile))[0]["Profile"].AsObject();
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>The positions the typed TransformPoint lines printed, in order.</summary>
        public UnityEngine.Vector3[] Positions()
        {
            var list = new System.Collections.Generic.List<UnityEngine.Vector3>();
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(Output, @"^= \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)", System.Text.RegularExpressions.RegexOptions.Multiline))
                list.Add(new UnityEngine.Vector3(Float(m.Groups[1].Value), Float(m.Groups[2].Value), Float(m.Groups[3].Value)));
            return list.ToArray();
        }

        public static float Float(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

        public string Screen(int n) => BootTests.Screen(Output, n);

        /// <summary>The first screen print that shows the text (empty when none does).</summary>
        public string ScreenWith(string text) => System.Array.Find(Output.Split("--- screen"), p => p.Contains(text)) ?? string.Empty;

        /// <summary>The last screen print alone (the errors the Player wrote come after it).</summary>
        public string LastScreen() => BootTests.ScreenPrint(Output, Output.Split("--- screen").Length - 1);
    }

    [Collection("Server")]
    public class QuickMatchTests : IClassFixture<QuickMatchSession>
    {
        readonly QuickMatchSession s;

        public QuickMatchTests(QuickMatchSession session)
        {
            s = session;
        }

        [Fact]
        public void QuickMatchBuildingOpensPreCombatWithTheModeAndItsEnergyCost()
        {
            Assert.Contains("Garrison switch: MAIN -> PRECOMBAT", s.Output);
            Assert.Contains("mode: \"Skirmish\"", s.Screen(1));
            Assert.Contains("EnergyCost: \"5\"", s.Screen(1));
            Assert.Contains("CurrentEnergyText: \"30/30\"", s.Screen(1));
        }

        [Fact]
        public void StartJoinsAQuickMatchRoomAndLoadsTheQuickMatchScene()
        {
            Assert.Contains("Garrison switch: PRECOMBAT -> MATCHMAKING", s.Output);
            Assert.Contains("successfully joined room", s.Output);
            Assert.Contains("spend_amount=5", s.Output);
            Assert.Contains("load scene QuickMatch (Single)", s.Output);
            Assert.Contains("Combat switch: LOADING -> FORMATION", s.Output);
        }

        [Fact]
        public void FormationShowsTheOpponentAndBothTeamsOnTheGrid()
        {
            string formation = s.Screen(2);
            Assert.Contains("FormationMenu(Clone)", formation);
            Assert.Contains("RightPlayerNameText: \"Robot", formation);
            Assert.Contains("[team1]AEGIS", formation);
            Assert.Contains("[team2]AEGIS", formation);
        }

        [Fact]
        public void StartInFormationBeginsTheFightWithEveryHeroSpawned()
        {
            Assert.Contains("Combat switch: FORMATION -> GAMING", s.Output);
            string fight = s.Screen(3);
            Assert.Contains("CombatView(Clone)", fight);
            Assert.DoesNotContain("[id0][team1]", fight);
            Assert.DoesNotContain("[id0][team2]", fight);
            Assert.Contains("]MARKSMAN", fight);
        }

        // The behaviour tree walks the heroes down the lane; a move command sends one to the point.
        [Fact]
        public void HeroesWalkTheLaneAndFollowAMoveCommand()
        {
            UnityEngine.Vector3[] p = s.Positions();
            Assert.Equal(2, p.Length);
            Assert.True(p[0].x > -30f, "the hero left its spawn (x -32) along the lane: " + p[0]);
            UnityEngine.Vector3 target = new UnityEngine.Vector3(-32, 0, -20);
            Assert.True(UnityEngine.Vector3.Distance(p[1], target) < UnityEngine.Vector3.Distance(p[0], target) - 5f, "it heads to the commanded point: " + p[0] + " -> " + p[1]);
        }

        // Automatic attacks through the sensors, on heroes and on the resource points.
        [Fact]
        public void HeroesAttackEnemiesAndResourcePointsOnTheirOwn()
        {
            Assert.Matches(@"\[id\d+\]\[team1\]\w+ - Request attack - \[id\d+\]\[team2\]", s.Output);
            Assert.Matches(@"\[id\d+\]\[team2\]\w+ - Request attack - \[id\d+\]\[team1\]", s.Output);
            Assert.Contains("Request attack - [id0][team0]RESOURCEPOINT", s.Output);
            Assert.DoesNotContain("Unable to find resource point", s.Output);
        }

        // The button shows the range, casts with a cooldown on it; the stun shows on the enemy hit and ends
        // after its 1.5 s; the robot heroes cast their skills themselves (the tree's cast rule).
        [Fact]
        public void AHeroSkillCastsWithCooldownStunsItsTargetAndRobotsAutoCast()
        {
            string held = s.Screen(4), cast = s.Screen(5), later = s.Screen(6);
            Assert.Matches(@"\[id13\]\[team1\]AEGIS\n(      .*\n)*?      PFB_AOEGraspOfDeath\(Clone\)", held);
            Assert.DoesNotContain("PFB_AOEGraspOfDeath(Clone)", cast);
            Assert.Contains("skillCoolDownText: \"10\"", cast);
            Assert.Matches(@"\[team2\]\w+\n(      .*\n)*?      StunEffect", cast);
            Assert.Contains("skillCoolDownText: \"8\"", later);
            Assert.DoesNotMatch(@"\[team2\]\w+\n(      .*\n)*?      StunEffect", later);
            var cooldowns = System.Text.RegularExpressions.Regex.Matches(s.Output, @"^= ([\d.E-]+)\r?$", System.Text.RegularExpressions.RegexOptions.Multiline);
            Assert.Contains(cooldowns, m => QuickMatchSession.Float(m.Groups[1].Value) > 0f);
        }

        // The pause menu with its toggles, and resume back to the fight.
        [Fact]
        public void PauseShowsTheMenuAndResumeReturnsToTheFight()
        {
            Assert.Contains("Combat switch: GAMING -> PAUSE_MENU", s.Output);
            Assert.Contains("PauseMenu(Clone)", s.Screen(7));
            Assert.Contains("AutoMove [1]", s.Screen(7));
            Assert.Contains("Combat switch: PAUSE_MENU -> GAMING", s.Output);
        }

        // The clock runs down from the map's combat time (3 minutes).
        [Fact]
        public void TheClockRunsDown()
        {
            Assert.Matches("TimerText: \"0[23]:[0-5][0-9]\"", s.Screen(3));
            Assert.Matches("TimerText: \"02:[0-4][0-9]\"", s.Screen(8));
        }

        // A side whose heroes all fell ends the match; the end screen shows the result the code computed.
        [Fact]
        public void AllHeroesOfASideDeadEndsTheMatchWithItsResult()
        {
            Assert.Contains("Combat switch: GAMING -> MATCHEND", s.Output);
            string end = s.ScreenWith("MatchEndMenu(Clone)");
            Assert.Contains("MatchEndMenu(Clone)", end);
            if (s.Output.Contains("game_over game_type=quickmatch result=win"))
                Assert.Contains("VICTORY", end);
            else
                Assert.Contains("game_over game_type=quickmatch result=lose", s.Output);
        }

        // A hero's fall shows a kill notice (attacker versus defender) over the fight.
        [Fact]
        public void AHerosFallShowsAKillNotice()
        {
            Assert.Matches(@"KillNotice\(Clone\)\n\s+AttackerImageFrame\n\s+AttackerRawImage\n\s+VersusImage\n\s+DefenderImageFrame", s.Output);
        }

        // The server's reward (event 2) brings the quick-match lockbox's loot: gold and XP at the
        // table's win (50, 20) or lose (25, 10) minimum, shown on the end screen and kept in the wealth.
        [Fact]
        public void MatchEndShowsTheLootOfTheResult()
        {
            bool won = s.Output.Contains("game_over game_type=quickmatch result=win");
            string end = s.ScreenWith("MatchEndMenu(Clone)");
            Assert.Contains("Reward is currency Gold, quantity is " + (won ? 50 : 25), s.Output);
            Assert.Contains("QuantityText: \"" + (won ? 50 : 25) + "\"", end);
            Assert.Contains("m_expGain: \"+ " + (won ? 20 : 10) + "\"", end);
            Assert.Contains("OnWealthUpdate: Gold: " + (won ? 5050 : 5025), s.Output);
        }

        // STATS lists each of the player's three heroes with kills, deaths, damage and heal, and
        // the opponent's beside them.
        [Fact]
        public void StatsListEachHerosKillsDeathsDamageAndHeal()
        {
            Assert.Contains("Combat switch: MATCHEND -> STATS", s.Output);
            string stats = s.ScreenWith("CombatStatsView(Clone)");
            string mine = stats.Substring(stats.IndexOf("Mine"), stats.IndexOf("Opponent") - stats.IndexOf("Mine"));
            var rows = System.Text.RegularExpressions.Regex.Matches(mine, "Kills: \"(\\d+)\"\\n\\s+Deaths: \"(\\d+)\"\\n\\s+Damage: \"(\\d+)\"\\n\\s+Heal: \"(\\d+)\"");
            Assert.Equal(3, rows.Count);
            Assert.Contains(rows, r => int.Parse(r.Groups[3].Value) > 0);
            // the side whose three heroes all fell counts three deaths
            bool won = s.Output.Contains("game_over game_type=quickmatch result=win");
            Assert.Contains(won ? "WinGroup" : "LoseGroup", stats);
            if (!won)
                Assert.Equal(3, System.Linq.Enumerable.Sum(rows, r => int.Parse(r.Groups[2].Value)));
            Assert.Matches("Opponent\\n\\s+Stats\\n\\s+SingleTroopStat\\(Clone\\)\\n\\s+Kills: \"\\d+\"", stats);
        }

        // Back from the stats, Continue leaves the match for the world, which shows the new gold (with the
        // level-2 reward's 500).
        [Fact]
        public void ContinueReturnsToTheWorldWithTheNewGold()
        {
            Assert.Contains("Combat switch: STATS -> MATCHEND", s.Output);
            Assert.Contains("game flow: COMBAT -> LOADING", s.Output);
            string world = s.LastScreen();
            Assert.Contains("WorldRoot", world);
            Assert.DoesNotContain("QuickMatchRoot", world);
            bool won = s.Output.Contains("game_over game_type=quickmatch result=win");
            Assert.Contains("CurrentGoldText: \"" + (won ? "5,550" : "5,525") + "\"", world);
        }

        // A level gained in the fight: the match end asks for that level's reward (121: 500 gold), which
        // the world shows on entering and the record keeps collected, its gold given once.
        [Fact]
        public void ALevelGainedInTheFightSendsItsRewardToTheWorld()
        {
            Assert.Contains("Level up!", s.Output);
            Assert.Contains("RewardCollectedView(Clone)\n    Rewards\n      SingleRewardCard(Clone)\n        RuneImage\n        CurrencyImage\n        QuantityText: \"500\"", s.LastScreen());
            Assert.Equal("121", (string)s.Record["otfinished"]);
            Assert.Equal(s.Output.Contains("result=win") ? 5550 : 5525, (int)s.Record["gold"]);
        }
    }

    /// <summary>A skirmish with the first three cards (Aegis, Gladiator, Marksman against the robot's same), left to its own fighting.</summary>
    [Collection("Server")]
    public class TradingBlowsTests
    {
        // A hit taken while aiming at the target does not restart the attack: one request on a target per AttackInterval (0.9 s or more).
        [Fact]
        public void UnitsTradingBlowsEachAttackOncePerInterval()
        {
            GameServer server = new GameServer(BootTests.Assets) { StartPlayerPath = Path.Combine(BootTests.Repo, "stubs", "GameServer", "veteran-player.json") };
            try
            {
                string persistent = BootTests.SavedVeteran(server, 1000082);
                server.Start(0, GameServer.DefaultPhotonPort);
                string card = "UICamera/PreCombatView(Clone)/Panel/OwnedCards/PreCombatCard(Clone)";
                string output = BootTests.Play(server, persistent,
                    "wait 14\nDailyRewardViewUI.OnCloseClicked\nwait 1\n" +
                    "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[11]/WorldLabel.OnLabelPress\nwait 1\n" +
                    card + "[0]/PreCombatCard.OnCardClicked\n" + card + "[1]/PreCombatCard.OnCardClicked\n" + card + "[2]/PreCombatCard.OnCardClicked\n" +
                    "PreCombatViewUI.OnStartClicked\nwait 8\nFormationMenu.OnClickStartCombat\nwait 25\nquit\n");
                Assert.Matches(@"\[team2\]\w+ - Request attack - \[id\d+\]\[team1\]", output);
                var attacks = System.Text.RegularExpressions.Regex.Matches(output, @"^\[[^\]]+\] - \[id\d+\]\[team1\]\w+ - Request attack - \S+", System.Text.RegularExpressions.RegexOptions.Multiline);
                Assert.True(attacks.Count >= 5, "our heroes attack: " + attacks.Count);
                foreach (var second in System.Linq.Enumerable.GroupBy(attacks, m => m.Value))
                    Assert.True(System.Linq.Enumerable.Count(second) == 1, "two attacks in one second: " + second.Key);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
