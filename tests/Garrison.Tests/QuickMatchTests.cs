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
        readonly GameServer server = new GameServer(BootTests.Assets);

        public QuickMatchSession()
        {
            string persistent = Path.Combine(Path.GetTempPath(), "garrison-qm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            JsonNode start = JsonNode.Parse(File.ReadAllText(server.StartPlayerPath));
            start["profile"]["tutorial_complete"] = 2047;
            var account = new JsonObject
            {
                ["MasterID"] = 1000077, ["Password"] = "secret",
                ["Profile"] = start["profile"].DeepClone(), ["Troops"] = start["troops"].DeepClone(),
            };
            server.DataFile = Path.Combine(persistent, "accounts.json");
            File.WriteAllText(server.DataFile, new JsonArray(account).ToJsonString());
            server.Start(0, GameServer.DefaultPhotonPort);
            UnityEngine.Application.persistentDataPath = persistent;
            SaveData save = new SaveData();
            save.SetValue("PlayerName", "1000077");
            save.SetValue("PlayerPassword", "secret");
            save.SetValue("AuthType", "MasterID");
            SaveLoad.Save(save);

            // The quick-match building is reached through its world label (the twelfth building).
            Output = BootTests.Play(server, persistent,
                "wait 12\nWorldManager.PushNext MAIN\nwait 1\n" +
                "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[11]/WorldLabel.OnLabelPress\nwait 1\nscreen\n" +
                "PreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 8\nscreen\n" +
                "FormationMenu.OnClickStartCombat\nwait 5\nscreen\nquit\n");
        }

        public void Dispose()
        {
            server.Stop();
        }

        public string Screen(int n)
        {
            string[] parts = Output.Split("--- screen");
            return n < parts.Length ? parts[n] : string.Empty;
        }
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
    }
}
