using System;
using System.IO;
using System.Text.Json.Nodes;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One first boot of a new guest who plays combat tutorial 0 to its end: Aegis is spawned from
    /// his card, clears the lane of foot soldiers, passes an enemy tower and destroys the enemy
    /// castle; on the way the player's tower spawns a soldier from its button and the camera is
    /// moved from the minimap and onto the hero.
    /// </summary>
    public class CastleFightSession : IDisposable
    {
        public readonly string Output;
        public readonly JsonNode Profile;
        const string Aegis = "CombatRoot/Troops/[id16][team1]AEGIS";
        const string Card = "CombatRoot/CombatUI/CombatView(Clone)/Cards/SingleCombatCard(Clone)";
        const string T1 = "CombatRoot/Troops/[id1";
        const string MiniMap = "CombatRoot/CombatUI/CombatView(Clone)/MiniMapFrame/MiniMap";
        readonly GameServer server = new GameServer(BootTests.Assets);

        public CastleFightSession()
        {
            string persistent = Path.Combine(Path.GetTempPath(), "garrison-castle-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            server.DataFile = Path.Combine(persistent, "accounts.json");
            server.Start(0, GameServer.DefaultPhotonPort);
            Output = BootTests.Play(server, persistent,
                "wait 14\nIntroViewUI.OnStartTutorialButtonPressed\nwait 8\n" +
                "tap CombatTutorialManager(Clone)/TutorialUI/TextGroup/TutorialNextButton\nwait 2\n" +
                "CombatRoot/CombatUI/CombatView(Clone)/Cards/SingleCombatCard(Clone)/SingleCombatCard.OnClicked\nwait 1\n" +
                Aegis + "/TroopAI.OnPlayerCommandMove 0,0,17\n" +
                "tap CombatRoot/Troops/DEFENSETOWER(Clone)/spawnFootSoldierButton\n" +
                "CameraController.GetCameraFocusPoint\n" +
                "tap " + MiniMap + " @970,550\nCameraController.GetCameraFocusPoint\n" +
                "drag " + MiniMap + " 960,540 950,535 940,530\nCameraController.GetCameraFocusPoint\n" +
                "wait 20\nscreen\nCombatRoot/Troops/DEFENSETOWER(Clone)/DefenseTowerUnit.get_IsFootSoldierButtonInCD\n" +
                "CombatManager.FocusOnLocalHero AEGIS\nwait 1\nCameraController.GetCameraFocusPoint\n" +
                Aegis + "/Transform.TransformPoint 0,0,0\n" +
                Aegis + "/TroopAI.OnPlayerCommandMove 24,0,7\nwait 10\n" +
                Aegis + "/TroopAI.OnPlayerCommandMove 40,0,0\nwait 40\nscreen\n" +
                "MatchEndMenu.OnContinueClicked\nwait 12\nscreen\n" +
                "tap CombatTutorialManager(Clone)/TutorialUI/TextGroup/TutorialNextButton\nwait 1\n" +
                Card + "[0]/SingleCombatCard.OnClicked\nwait 1\n" + Card + "[1]/SingleCombatCard.OnClicked\nwait 1\n" +
                Card + "[2]/SingleCombatCard.OnClicked\nwait 2\n" +
                "tap " + MiniMap + " @925,525\nwait 1\n" +
                "drag CombatRoot/Arena(Clone)/Ground 2,2 900,500 1918,1078\nwait 1\nscreen\n" +
                T1 + "0][team1]AEGIS/TroopAI.OnPlayerCommandMove 24,0,7\n" + T1 + "1][team1]STORM/TroopAI.OnPlayerCommandMove 24,0,6\n" +
                T1 + "2][team1]CLERIC/TroopAI.OnPlayerCommandMove 23,0,7\nwait 10\n" +
                Card + "[0]/SingleCombatCard.OnClicked\nCombatViewUI.UseTroopSkill 0\nwait 1\n" +
                T1 + "0][team1]AEGIS/TroopAI.OnPlayerCommandMove 40,0,0\n" + T1 + "1][team1]STORM/TroopAI.OnPlayerCommandMove 38,0,1\n" +
                T1 + "2][team1]CLERIC/TroopAI.OnPlayerCommandMove 37,0,0\nwait 60\nscreen\n" +
                "MatchEndMenu.OnContinueClicked\nwait 12\nscreen\nquit\n");
            Profile = JsonNode.Parse(File.ReadAllText(server.DataFile))[0]["Profile"];
        }

        public void Dispose() => server.Stop();

        public string Screen(int n) => BootTests.Screen(Output, n);

        /// <summary>The vectors the typed lines printed ("= (x, y, z)"), in order.</summary>
        public string[] Points()
        {
            var list = new System.Collections.Generic.List<string>();
            foreach (string line in Output.Split('\n'))
                if (line.StartsWith("= (")) list.Add(line.Substring(2).Trim());
            return list.ToArray();
        }
    }

    [Collection("Server")]
    public class CastleFightTests : IClassFixture<CastleFightSession>
    {
        readonly CastleFightSession s;

        public CastleFightTests(CastleFightSession session) { s = session; }

        [Fact]
        public void DestroyingTheEnemyCastleWinsTutorialZeroWithItsRewardAndProgress()
        {
            Assert.Contains("TutorialText: \"The lane is clear. Destroy the enemy castle!\"", s.Screen(1));
            Assert.Contains("AEGIS - Request attack - CASTLE(Clone)", s.Output);
            Assert.Contains("tutorial_complete tutorial_id=Combat0", s.Output);
            Assert.Contains("\n1024\n", s.Output);
            Assert.Contains("MatchEndMenu(Clone)\n      Victory", s.Screen(2));
            Assert.Contains("OnWealthUpdate: Gold: 5200,", s.Output);
            Assert.Contains("TutorialText: \"Now lead three heroes at once.\"", s.Screen(3));
        }

        [Fact]
        public void TutorialOneIsPlayedThroughItsStepsToTheWinRecordingTutorialTwoToo()
        {
            string t1 = s.Output.Substring(s.Output.IndexOf("tutorial_start tutorial_id=Combat1", StringComparison.Ordinal));
            foreach (int step in new[] { 11, 12, 13, 14, 15 })
                Assert.Contains("step_index=" + step + " ", t1);
            Assert.Contains("[id10][team1]AEGIS - Request attack - CASTLE(Clone)", t1);
            Assert.Contains("tutorial_complete tutorial_id=Combat1", t1);
            Assert.InRange(t1.IndexOf("\n1536\n", StringComparison.Ordinal), 0, t1.IndexOf("\n1792\n", StringComparison.Ordinal));
            Assert.Contains("MatchEndMenu(Clone)\n      Victory", s.Screen(5));
            Assert.Equal(1792, (int)s.Profile["tutorial_complete"]);
            Assert.Equal("245;246", (string)s.Profile["otfinished"]);
            Assert.Equal(5500, (int)s.Profile["gold"]);
            Assert.Contains("Garrison switch: LOADING -> DAILYREWARD", t1);
        }

        [Fact]
        public void ADragOverTheBattlefieldSelectsTheHeroesInsideItsRectangle()
        {
            string select = s.Screen(4);
            Assert.Equal(3, select.Split("selectedRing").Length - 1);
            Assert.Equal(3, select.Split("toggleIcon").Length - 1);
            Assert.Contains("step_index=13 ", s.Output);
        }

        [Fact]
        public void TowersAttackAndSpawnFootSoldiersFromTheirButtonAndTimer()
        {
            int step4 = s.Output.IndexOf("step_index=4", StringComparison.Ordinal);
            Assert.InRange(s.Output.IndexOf("Respawn [id17][team1]FOOTSOLDIER", StringComparison.Ordinal), 0, step4);
            Assert.Contains("Respawn [id18][team1]FOOTSOLDIER", s.Output.Substring(step4));
            Assert.Contains("Respawn [id20][team1]FOOTSOLDIER", s.Output);
            Assert.Contains("DEFENSETOWER(Clone) - Request attack - [id16][team1]AEGIS", s.Output);
            // The button's 10 s cooldown has ended by the next screen, 20 s later.
            Assert.Contains("\n= False\n", s.Output);
        }

        [Fact]
        public void MinimapTapAndDragMoveTheCameraAndItFocusesOnTheHero()
        {
            string[] p = s.Points();
            Assert.Equal("(0.0, 0.0, -0.1)", p[0]);
            Assert.Equal("(13.2, 0.0, 8.1)", p[1]);
            Assert.Equal("(-17.8, 0.0, -8.1)", p[2]);
            Assert.Equal("(-1.1, 0.0, 16.0)", p[3]);
            Assert.Equal("(-0.8, 0.0, 16.3)", p[4]);
        }
    }
}
