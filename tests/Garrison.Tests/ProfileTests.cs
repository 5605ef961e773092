/*
 * Drives one scripted Player session against a game server seeded with two extra accounts, then
 * checks the printed screens and the saved profile record. The nested Session fixture builds
 * everything once for all tests in the class. It clones the veteran start player into the seeded
 * accounts, writes them to the server's data file before Start, and runs a fixed script of UI
 * calls with "screen" dumps at chosen points. It also reads the player's own account back from
 * that file before stopping the server. Each test then picks a numbered screen dump out of the
 * captured output.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// Issue 11 (profile, avatar, rank and season, progression rewards, leaderboards), through the
    /// Player: a veteran player with 60 diamonds, in Silver II with a season reward waiting, on a
    /// server that knows two more players.
    /// </summary>
    [Collection("Server")]
    public class ProfileTests : IClassFixture<ProfileTests.Session>
    {
        /// <summary>
        /// Built once by xUnit and shared by every test below, so the script runs a single time and
        /// each test only reads Output and Record.
        /// </summary>
        public class Session
        {
            /// <summary>
            /// Path prefix of the profile view's objects, used to reach its edit input field from
            /// the script.
            /// </summary>
            const string Profile = "UICamera/ProfileView(Clone)";
            /// <summary>
            /// Everything the Player printed during the script; the "--- screen" blocks in it are
            /// cut apart by ProfileTests.Screen.
            /// </summary>
            public readonly string Output;
            /// <summary>
            /// The player's own profile object as saved in the server's data file after the script
            /// ran.
            /// </summary>
            public readonly JsonObject Record;

            public Session()
            {
                // The veteran start-player file is used twice: as the Player's starting state and
                // as the template the seeded accounts are cloned from.
                string persistent = WorldHubTests.Temp("profile");
                string start = WorldHubTests.Veteran(persistent, null);
                JsonNode template = JsonNode.Parse(File.ReadAllText(start));
                JsonArray others = new JsonArray();
                // Seeded rivals with PvP tokens of 300 and 10, so the player's own score is
                // expected to sort between them on the PvP board.
                foreach ((int mid, string name, int pvp) in new[] { (1000101, "Ace", 300), (1000102, "Rookie", 10) })
                {
                    // The nodes are deep-cloned because a System.Text.Json node can belong to only
                    // one parent, and each account needs its own copy of the profile and troops.
                    JsonObject p = template["profile"].DeepClone().AsObject();
                    p["nickname"] = name;
                    p["pvptoken"] = pvp;
                    others.Add(new JsonObject { ["MasterID"] = mid, ["Password"] = "x", ["Profile"] = p, ["Troops"] = template["troops"].DeepClone() });
                }
                // DataFile sits inside the temporary folder and is written before Start, so the
                // server begins with the two seeded accounts already known.
                GameServer server = new GameServer(BootTests.Assets) { StartPlayerPath = start, DataFile = Path.Combine(persistent, "accounts.json") };
                // Written as a bare array of account objects, the same shape read back below to
                // find the player's record.
                File.WriteAllText(server.DataFile, others.ToJsonString());
                server.Start(0, GameServer.DefaultPhotonPort);
                try
                {
                    // The script prints eight screens, which Screen(n) numbers from 1. They come
                    // after opening the profile, the rejected "Bad name!", the rename to Captain,
                    // the refused rename to Major, the ranking page, the progression claim, the
                    // leaderboard, and its second board type. Each message window is tapped shut
                    // before the next edit so the following call reaches the profile view.
                    Output = BootTests.Play(server, persistent, string.Join("\n",
                        "wait 15", "DailyRewardViewUI.OnCloseClicked", "wait 2",
                        "BannerViewUI.OnProfileClicked", "wait 1", "screen",
                        "ProfileViewUI.OnEditorPop 0", Profile + "/m_EditorInput/InputField.set_text \"Bad name!\"", "ProfileViewUI.OnEditFinish 1", "screen",
                        "tap UIMessageView/WarningWindow/Button1",
                        "ProfileViewUI.OnEditorPop 0", Profile + "/m_EditorInput/InputField.set_text Captain", "ProfileViewUI.OnEditFinish 1", "wait 1", "screen",
                        "tap UIMessageView/GeneralWindow/Button0",
                        "ProfileViewUI.OnEditorPop 0", Profile + "/m_EditorInput/InputField.set_text Major", "ProfileViewUI.OnEditFinish 1", "wait 1", "screen",
                        "tap UIMessageView/WarningWindow/Button0",
                        "ProfileViewUI.OnEditorPop 1", Profile + "/m_EditorInput/InputField.set_text +123456789", "ProfileViewUI.OnEditFinish 1",
                        "ProfileViewUI.OnEditorPop 2", Profile + "/m_EditorInput/InputField.set_text cap@example.com", "ProfileViewUI.OnEditFinish 1",
                        "ProfileViewUI.OnGenderChange false",
                        "ProfileViewUI.OpenAvatarPage", "AvatarViewUI.AvatarImageSelected 3", "AvatarViewUI.ConfirmAvatarChoice",
                        "ProfileViewUI.OnRankingInfoButtonPressed", "wait 1", "screen",
                        "RankingViewUI.ClosePage", "ProfileViewUI.OnBackClicked", "wait 1",
                        "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[3]/WorldLabel.OnLabelPress", "wait 1",
                        "QuestViewUI.SwitchTag 3", "wait 1",
                        "UICamera/QuestView(Clone)/Screens/Progression/Content/Cards/SingleProgressCard(Clone)/SingleProgressCard.OnClaimButtonPressed",
                        "wait 1", "screen", "QuestViewUI.OnBackButtonPressed", "wait 1",
                        "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[7]/WorldLabel.OnLabelPress", "wait 1", "screen",
                        "LeaderboardViewUI.SwitchLeaderboardType 1", "wait 1", "screen", "quit", ""));
                    // Read while the server is still running. 1000103 is the ID the profile screen
                    // shows for the player, next after the two seeded IDs.
                    Record = JsonNode.Parse(File.ReadAllText(server.DataFile)).AsArray().OfType<JsonObject>()
                        .First(a => (int)a["MasterID"] == 1000103)["Profile"].AsObject();
                }
                finally
                {
                    // Stopped in finally so a failing script still releases the server's ports for
                    // the next fixture in the "Server" collection.
                    server.Stop();
                }
            }
        }

        readonly Session s;

        public ProfileTests(Session session)
        {
            s = session;
        }

        /// <summary>
        /// Index 0 of the split is whatever came before the first dump, so Screen(1) is the first
        /// screen. Each dump is cut at its closing "\n---\n" line, and a dump without that line
        /// makes Substring throw.
        /// </summary>
        string Screen(int index)
        {
            string[] screens = s.Output.Split("--- screen");
            return screens[index].Substring(0, screens[index].IndexOf("\n---\n"));
        }

        [Fact]
        public void ProfileShowsOwnDetailsStatsAndRank()
        {
            string profile = Screen(1);
            Assert.Contains("m_name: \"Guest\"", profile);
            Assert.Contains("m_userName: \"ID: 1000103\"", profile);
            Assert.Contains("m_level: \"3\"", profile);
            Assert.Contains("RankTitle: \"Silver II\"", profile);
            Assert.Contains("m_arenaCount: \"75.0%\"", profile);
        }

        [Fact]
        public void NicknameCostsDiamondsAndTooFewOrBadSymbolsShowTheirMessage()
        {
            // Diamond arithmetic with the asset table's name cost of 50: 60 − 50 leaves 10 after
            // Captain, so Major's second 50 is refused. The saved diamond count stays 10 because
            // the refused rename charged nothing.
            Assert.Contains("Body: \"Use letters and numbers only.\"", Screen(2));
            Assert.Contains("PlayerNameText: \"Captain\"", Screen(3));
            Assert.Contains("CurrentDiamondText: \"10\"", Screen(3));
            Assert.Contains("Body: \"Not enough Diamond.\"", Screen(4));
            Assert.Equal("Captain", (string)s.Record["nickname"]);
            Assert.Equal(10, (int)s.Record["diamond"]);
        }

        [Fact]
        public void PhoneEmailGenderAndAvatarAreSentAndKept()
        {
            // Screen 5 is the ranking dump, but the profile view underneath is still printed in
            // it, so the edited phone and email show there.
            Assert.Contains("m_phone: \"+123456789\"", Screen(5));
            Assert.Contains("m_email: \"cap@example.com\"", Screen(5));
            Assert.Equal("+123456789", (string)s.Record["phone"]);
            Assert.Equal("cap@example.com", (string)s.Record["email"]);
            Assert.Equal(2, (int)s.Record["gender"]);
            Assert.Equal(3, (int)s.Record["avatar"]);
        }

        [Fact]
        public void RankingShowsSeasonAndClaimsTheWaitingSeasonReward()
        {
            string ranking = Screen(5);
            // The rank sync and the season-reward message come from the log lines rather than a
            // screen dump, so the whole Output is searched.
            Assert.Contains("SyncPlayerRankResponse info: rank: 5, rankStar: 2", s.Output);
            Assert.Contains("Season Rewards Collected!", s.Output);
            Assert.Contains("RankTitle: \"Silver II\"", ranking);
            Assert.Contains("WinRatePercentage: \"75.00%\"", ranking);
            Assert.Matches("SeasonTitle: \"S\\d+\"", ranking);
            // An empty rankreward in the saved profile shows the waiting season reward was
            // consumed by the claim.
            Assert.Equal("", (string)s.Record["rankreward"]);
        }

        [Fact]
        public void LevelRewardClaimMarksTheCardCollected()
        {
            string quests = Screen(6);
            // Isolates the first progression card: it starts at the first card name and is cut at
            // the next one. The search starts at 10 to skip the match at position 0 of the
            // substring itself.
            string first = quests.Substring(quests.IndexOf("SingleProgressCard(Clone)"));
            first = first.Substring(0, first.IndexOf("SingleProgressCard(Clone)", 10));
            Assert.Contains("GroupCompleted", first);
            Assert.DoesNotContain("ButtonClaim", first);
            // The collected-reward popup is checked across the whole dump, since it is not part of
            // any single card.
            Assert.Contains("RewardCollectedView(Clone)", quests);
        }

        [Fact]
        public void LeaderboardsListThePlayersBestFirstPerBoard()
        {
            string pvp = Screen(7), qm = Screen(8);
            // Order in the dump is display order: the 300-token account, then the player renamed
            // Captain, then the 10-token account.
            Assert.True(pvp.IndexOf("PlayerName: \"Ace\"") < pvp.IndexOf("PlayerName: \"Captain\""));
            Assert.True(pvp.IndexOf("PlayerName: \"Captain\"") < pvp.IndexOf("PlayerName: \"Rookie\""));
            Assert.Contains("LeaderboardStatsTitle: \"Battle stats\"", pvp);
            Assert.Contains("LeaderboardStatsTitle: \"Skirmish stats\"", qm);
        }
    }
}
