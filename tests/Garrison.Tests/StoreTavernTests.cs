/*
 * A single scripted Player session runs once as an xUnit class fixture: the constructor starts a
 * GameServer on the veteran account, plays Lines against a fresh temporary persistent folder,
 * stops the server and keeps only the printed text. Every test then reads that shared Output,
 * either anywhere in it or inside the n-th "screen" print, so the tests depend on the order of the
 * script's screen lines. Wealth expectations go through W, which shifts amounts written for a
 * 100-gold daily reward onto today's reward row from the game assets.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One Player session of a player past the tutorial (stubs/GameServer/veteran-player.json):
    /// daily reward, energy, coupon, store (soft currency, a deal, not enough, real money unpaid), tavern
    /// (browse, upgrade, unlock), the rune forge stage, and a daily quest and an achievement
    /// claimed (the veteran has one PvP win today and 5000 gold collected).
    /// </summary>
    public class StoreTavernSession : IDisposable
    {
        public readonly string Output;

        /// <summary>
        /// Each "screen" line yields one print, and Screen(n) counts them from 0 in script order,
        /// so adding or removing a screen line moves every later index the tests use (the second
        /// energy prompt is print 2, the not-enough-diamond warning print 4). The coupon is entered
        /// twice so the refusal is seen, and energy is bought twice so the second prompt shows the
        /// raised price.
        /// </summary>
        const string Lines = @"wait 12
DailyRewardViewUI.OnClaimClicked
wait 1
DailyRewardViewUI.OnCloseClicked
wait 1
WorldViewUI.OnCouponClicked
type WorldRoot/WorldUI/WorldView(Clone)/couponWindow/couponContent WELCOME
WorldViewUI.OnCouponResult true
wait 1
screen
tap UIMessageView/GeneralWindow/Button0
WorldViewUI.OnCouponClicked
WorldViewUI.OnCouponResult true
wait 1
screen
tap UIMessageView/GeneralWindow/Button0
BannerViewUI.OnAddEnergyButtonClicked
tap UIMessageView/GeneralWindow/Button0
wait 1
RewardCollectedViewUI.OnOKButtonPressed
BannerViewUI.OnAddEnergyButtonClicked
screen
tap UIMessageView/GeneralWindow/Button0
wait 1
RewardCollectedViewUI.OnOKButtonPressed
WorldManager.PushNext STORE
wait 1
screen
UICamera/StoreView(Clone)/Screens/Diamond/Content/StoreItem(Clone)[0]/StoreItemBehaviour.Buy
wait 1
UICamera/StoreView(Clone)/Screens/Gold/Content/StoreItem(Clone)[2]/StoreItemBehaviour.Buy
tap UIMessageView/GeneralWindow/Button0
wait 1
RewardCollectedViewUI.OnOKButtonPressed
UICamera/StoreView(Clone)/Screens/Deals/Content/StoreDeal(Clone)[4]/StoreItemBehaviour.Buy
tap UIMessageView/GeneralWindow/Button0
wait 1
UICamera/StoreView(Clone)/Screens/Soulstone/Content/StoreItem(Clone)[1]/StoreItemBehaviour.Buy
wait 0.5
screen
tap UIMessageView/WarningWindow/Button0
WorldManager.PushNext RUNE
wait 1
screen
TavernViewUI.OnFilterTabClicked 1
screen
TavernViewUI.OnFilterTabClicked 0
UICamera/TavernView(Clone)/Select/Cards/TavernItemCard(Clone)[0]/TavernItemCard.OnCardClicked
wait 0.5
TavernViewUI.NextTroop
TavernInfoViewUI.OnPanelTabPressed 3
screen
TavernViewUI.PreviousTroop
TavernInfoViewUI.OnPanelTabPressed 0
TavernStatsViewUI.OnUpgradeButtonPressed
TavernStatsViewUI.OnConfirmButtonPressed
wait 1
screen
tap UIMessageView/GeneralWindow/Button0
TavernViewUI.OnBackPressed
WorldManager.PushNext TAVERN
wait 1
UICamera/TavernView(Clone)/Select/Cards/TavernItemCard(Clone)[4]/TavernItemCard.OnCardClicked
wait 0.5
TavernStatsViewUI.OnUnlockButtonPressed
tap UIMessageView/GeneralWindow/Button0
wait 1
screen
TavernViewUI.OnBackPressed
WorldManager.PushNext QUESTS
wait 1
UICamera/QuestView(Clone)/Screens/Daily/Content/SingleQuestView(Clone)[0]/SingleQuestView.ClaimQuestReward
wait 1
screen
RewardCollectedViewUI.OnOKButtonPressed
UICamera/RewardCollectedView(Clone)/Backdrop/OuterClickUIClose.CloseRewardCollectedPage
wait 1
screen
QuestViewUI.SwitchTag 2
wait 1
UICamera/QuestView(Clone)/Screens/Achievement/Content/SingleQuestView(Clone)[1]/SingleQuestView.ClaimQuestReward
wait 1
RewardCollectedViewUI.OnOKButtonPressed
UICamera/RewardCollectedView(Clone)/Backdrop/OuterClickUIClose.CloseRewardCollectedPage
wait 1
screen
quit
";

        public StoreTavernSession()
        {
            GameServer server = new GameServer(BootTests.Assets) { StartPlayerPath = Path.Combine(BootTests.Repo, "stubs", "GameServer", "veteran-player.json") };
            server.Start(0, GameServer.DefaultPhotonPort);
            // A GUID-named folder gives this run its own persistent data, so nothing saved by an
            // earlier run is read back.
            string persistent = Path.Combine(Path.GetTempPath(), "garrison-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            // The server is stopped in finally even when Play throws, so Dispose has nothing left
            // to release.
            try
            {
                Output = BootTests.Play(server, persistent, Lines);
            }
            finally
            {
                server.Stop();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>The text of the n-th (from 0) "screen" print.</summary>
        public string Screen(int n) => BootTests.ScreenPrint(Output, n + 1);
    }

    /// <summary>
    /// Sharing the "Server" collection keeps xUnit from running these tests in parallel with the
    /// other classes that start a server on the default Photon port.
    /// </summary>
    [Collection("Server")]
    public class StoreTavernTests : IClassFixture<StoreTavernSession>
    {
        readonly StoreTavernSession s;

        // The daily login reward is today's row (info_rewards.json type 4, grouptype = weekday): gold,
        // or diamonds on Saturday. The amounts below are a Sunday's (100 gold); W moves them to today's.
        static readonly JsonObject Daily = JsonNode.Parse(File.ReadAllText(Path.Combine(BootTests.Assets, "json", "info_rewards.json")))
            .AsArray().OfType<JsonObject>().First(r => (int)r["rewardtype"] == 4 && ((int?)r["grouptype"] ?? 0) == (int)DateTime.Now.DayOfWeek);
        /// <summary>
        /// A row whose b1 is 2 pays gold and one whose b1 is 1 pays diamonds; the other amount
        /// stays 0, so only one of the two offsets applies on any day.
        /// </summary>
        static readonly int DailyGold = (int)Daily["b1"] == 2 ? (int)Daily["b1q"] : 0;
        static readonly int DailyDiamond = (int)Daily["b1"] == 1 ? (int)Daily["b1q"] : 0;

        /// <summary>
        /// Worked example: if today's row paid 150 gold, W(5100, 200) expects "Gold: 5150, Diamond:
        /// 200"; on a Sunday (100 gold) it expects the numbers as written.
        /// </summary>
        static string W(int gold, int diamond) =>
            "OnWealthUpdate: Gold: " + (gold - 100 + DailyGold) + ", Diamond: " + (diamond + DailyDiamond);

        public StoreTavernTests(StoreTavernSession session)
        {
            s = session;
        }

        [Fact]
        public void DailyRewardIsClaimedAndPaid()
        {
            Assert.Contains("Garrison switch: LOADING -> DAILYREWARD", s.Output);
            // Starting wealth plus the daily reward, before any spending.
            Assert.Contains(W(5100, 200), s.Output);
        }

        [Fact]
        public void EnergyPriceRisesPerPurchase()
        {
            // Print 2 is the second energy prompt: the coupon raised diamonds to 220 and the first
            // 20 energy cost 10 (220 - 10 = 210), while this one asks 20.
            Assert.Contains("Body: \"Spend 20 Diamond for 20 Energy?\"", s.Screen(2));
            Assert.Contains("CurrentEnergyText: \"50/30\"", s.Screen(2));
            Assert.Contains("CurrentDiamondText: \"" + (210 + DailyDiamond) + "\"", s.Screen(2));
        }

        [Fact]
        public void CouponIsRedeemedOnce()
        {
            Assert.Contains("Code WELCOME redeemed!", s.Screen(0));
            // WELCOME adds 20 diamonds (200 to 220) the first time; the second entry is refused in
            // print 1.
            Assert.Contains(W(5100, 220), s.Output);
            Assert.Contains("That code is not valid.", s.Screen(1));
        }

        [Fact]
        public void StoreTabsShowDealsAndPacks()
        {
            Assert.Contains("itemName: \"Vault of gold\"", s.Screen(3));
            Assert.Contains("costQuantity: \"120\"", s.Screen(3));
        }

        [Fact]
        public void RealMoneyPurchaseEndsUnpaid()
        {
            Assert.Contains("purchase of diamonds_60 failed: PaymentDeclined", s.Output);
        }

        [Fact]
        public void SoftCurrencyPurchaseAndNotEnough()
        {
            // Both energy buys leave 190 diamonds (210 - 20); the gold pack then takes 100 of them
            // (190 to 90) and adds 14000 gold (5100 to 19100).
            Assert.Contains(W(19100, 90), s.Output);
            // With 78 diamonds left after the deal, the soulstone pack raises this warning.
            Assert.Contains("Body: \"Not enough Diamond.\"", s.Screen(4));
        }

        [Fact]
        public void DealGivesItsLootTable() // The Gold bundle (2000 gold) for 15 diamonds less 20%
        {
            // The deal costs 15 less 20%, i.e. 12 diamonds (90 to 78), and adds 2000 gold (19100
            // to 21100).
            Assert.Contains(W(21100, 78), s.Output);
        }

        [Fact]
        public void RuneForgeShowsTheTavernAndHeroesFilterAndPage()
        {
            Assert.Contains("BannerText: \"Rune Forge\"", s.Screen(5));
            Assert.Contains("m_itemName: \"Darkwitch\"", s.Screen(5));
            // Filter tab 1 (print 6) leaves Gladiator out of the card list.
            Assert.DoesNotContain("m_itemName: \"Gladiator\"", s.Screen(6));
            // Print 7 comes after NextTroop from the first card, with info tab 3 open.
            Assert.Contains("HeroDescription: \"Gladiator spins through enemy lines and rallies allies with a battle cry.\"", s.Screen(7));
        }

        [Fact]
        public void HeroIsUpgradedAndUnlocked()
        {
            Assert.Contains("m_level: \"Lv.2\"", s.Screen(8));
            Assert.Contains("Body: \"Purchase complete: Storm\"", s.Screen(9));
            Assert.Contains("CurrentSoulstoneText: \"80\"", s.Screen(9));
            // The 3D show stands Storm (faction 2) on the second faction's pedestal alone.
            Assert.Contains("    ShowScene2\n      pedestal\n    showParent\n      3DShow_STORM(Clone)", s.Screen(9));
            Assert.DoesNotContain("ShowScene1", s.Screen(9));
        }

        [Fact]
        public void DailyQuestAndAchievementAreClaimed()
        {
            // Print 10 is taken right after claiming the first daily quest, with its reward view
            // up.
            Assert.Contains("QuestProgressText: \"1 / 1\"\n            ClaimRewardGroup", s.Screen(10));
            Assert.Contains("QuantityText: \"200\"", s.Screen(10));
            // The daily quest's 200 gold appears in the wealth line here; the diamonds are
            // unchanged at 78.
            Assert.Contains(W(20300, 78), s.Output);
            Assert.Contains("QuestProgressText: \"1 / 1\"\n            QuestCompletedGroup", s.Screen(11));
            // Closing the reward view leaves the quest list alone in print 11.
            Assert.DoesNotContain("RewardCollectedView", s.Screen(11));
            // The achievement then adds 10 diamonds (78 to 88) with gold unchanged.
            Assert.Contains(W(20300, 88), s.Output);
            Assert.Contains("QuestProgressText: \"5000 / 5000\"\n            QuestCompletedGroup", s.Screen(12));
        }
    }
}
