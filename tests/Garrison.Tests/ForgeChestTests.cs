using System;
using System.IO;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One Player session of the veteran player (stubs/GameServer/veteran-player.json, whose
    /// record holds raw runes, runes and a ready chest of each kind): the rune forge (identify,
    /// combine, upgrade, equip, unequip, sell), a skill unlock, chests and a lockbox. The server
    /// keeps its accounts in a file, read at the end for what the record kept.
    /// </summary>
    public class ForgeChestSession : IDisposable
    {
        public readonly string Output, Record;

        const string R = "UICamera/TavernView(Clone)/Info/Runes";
        const string Raw = R + "/RuneView/Unidentified/RuneItemCard(Clone)[1]/RuneCardButton";
        const string Rune = R + "/RuneView/Identified/RuneItemCard(Clone)[0]/RuneCardButton";
        const string Act = R + "/RuneView/Action/Act";
        const string Box = "UICamera/RewardView(Clone)/Boxes/SingleRewardBox(Clone)";

        static readonly string Lines = string.Join("\n",
            "wait 12", "DailyRewardViewUI.OnCloseClicked", "WorldManager.PushNext RUNE", "wait 1",
            "UICamera/TavernView(Clone)/Select/Cards/TavernItemCard(Clone)[0]/TavernItemCard.OnCardClicked", "wait 0.5",
            "TavernInfoViewUI.OnPanelTabPressed 2", "wait 0.5",
            "tap " + Raw, "RuneForgeUI.OnIdentifyButtonPressed", "RuneActionUI.OnPlusButtonPressed", "tap " + Act, "wait 1",
            "screen",
            "tap " + Raw, "RuneForgeUI.OnCombineButtonPressed", "tap " + Act, "wait 1",
            "screen",
            "tap " + Rune, "RuneForgeUI.OnUpgradeButtonPressed", "tap " + Act, "wait 1",
            "tap " + Rune, "RuneForgeUI.OnEquipButtonPressed", R + "/Equip0/RuneSlot(Clone)/Selector/RuneSlotSelector.SelectorGetClicked", "wait 1",
            "screen",
            "TavernRunesViewUI.RemoveRuneRequest 0 100", "wait 1",
            "screen",
            "tap " + Rune, "RuneForgeUI.OnSellButtonPressed", "tap " + Act, "wait 1",
            "tap " + Raw, "RuneForgeUI.OnSellButtonPressed", "tap " + Act, "wait 1",
            "TavernInfoViewUI.OnPanelTabPressed 1", "wait 0.5",
            "UICamera/TavernView(Clone)/Info/Skills/List/SingleTavernSkill(Clone)[1]/SingleTavernSkill.OnUnlockButtonPressed",
            "tap UIMessageView/GeneralWindow/Button0", "wait 1",
            "screen",
            "tap UIMessageView/GeneralWindow/Button0", "TavernViewUI.OnBackPressed", "WorldManager.PushNext REWARD", "wait 1",
            Box + "[0]/SingleRewardBox.CollectReward", "wait 2",
            Box + "[0]/SingleRewardBox.CollectReward", "wait 1",
            "screen",
            "tap UIMessageView/WarningWindow/Button0",
            Box + "[2]/SingleRewardBox.CollectReward", "wait 2",
            "quit", "");

        public ForgeChestSession()
        {
            string persistent = Path.Combine(Path.GetTempPath(), "garrison-forge-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            GameServer server = new GameServer(BootTests.Assets)
            {
                StartPlayerPath = Path.Combine(BootTests.Repo, "stubs", "GameServer", "veteran-player.json"),
                DataFile = Path.Combine(persistent, "accounts.json"),
            };
            server.Start(0, GameServer.DefaultPhotonPort);
            try
            {
                Output = BootTests.Play(server, persistent, Lines);
            }
            finally
            {
                server.Stop();
            }
            Record = File.ReadAllText(server.DataFile);
        }

        public void Dispose()
        {
        }

        public string Screen(int n) => BootTests.ScreenPrint(Output, n + 1);
    }

    [Collection("Server")]
    public class ForgeChestTests : IClassFixture<ForgeChestSession>
    {
        readonly ForgeChestSession s;

        public ForgeChestTests(ForgeChestSession session)
        {
            s = session;
        }

        [Fact]
        public void RawRunesAreIdentifiedAndCombined()
        {
            Assert.Contains("OnWealthUpdate: Gold: 4800,", s.Output);
            Assert.Contains("RuneQuantity: \"x4\"", s.Screen(0));
            Assert.Contains("OnWealthUpdate: Gold: 4600,", s.Output);
            Assert.Contains("RuneQuantity: \"x1\"", s.Screen(1));
        }

        [Fact]
        public void RuneIsUpgradedEquippedAndRemoved()
        {
            Assert.Contains("OnWealthUpdate: Gold: 4200,", s.Output);
            Assert.Contains("Equip0\n          SingleTavernRune(Clone)", s.Screen(2));
            Assert.Contains("OnWealthUpdate: Gold: 4100,", s.Output);
            Assert.Contains("Equip0\n          RuneSlot(Clone)", s.Screen(3));
        }

        [Fact]
        public void RunesAndRawRunesAreSold()
        {
            Assert.Contains("OnWealthUpdate: Gold: 4140,", s.Output);
            Assert.Contains("OnWealthUpdate: Gold: 4180,", s.Output);
        }

        [Fact]
        public void SkillIsUnlockedAndKept()
        {
            Assert.Contains("OnWealthUpdate: Gold: 3680, Diamond: 200, Soulstone: 190", s.Output);
            Assert.Contains("Purchase complete: Skill Unlock", s.Screen(4));
            Assert.Contains("\"skills\":\"1;2;22\"", s.Record);
        }

        [Fact]
        public void ReadyChestOpensOnceAndLockboxIsBought()
        {
            Assert.Contains("OnWealthUpdate: Gold: 3730,", s.Output);
            Assert.Contains("Count: \"Limit 0/3\"", s.Screen(5));
            Assert.Contains("No reward is ready yet.", s.Screen(5));
            Assert.Contains("CurrencyImage\n        QuantityText: \"50\"", s.Screen(5));
            Assert.DoesNotContain("InvisibleMask", s.Screen(5));
            Assert.Contains("OnWealthUpdate: Gold: 5730, Diamond: 152", s.Output);
        }
    }
}
