/*
 * Runs one long Player session for the social features and records what it prints, while helper
 * accounts act on the server through the game's own connector. The constructor copies and edits
 * the assets, starts the server and registers the player's account. It saves that account where
 * the Player reads it, logs in the helpers, and starts the Player process. It then alternates
 * script lines typed into the Player with helper requests, capturing named screen dumps in Shots.
 * Run and Shot share the output buffer filled by the process's output handlers, and both mark
 * their start offset in it before typing. SocialTests reads the finished session only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using FensaRo.Connectors;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace Garrison.Tests
{
    /// <summary>
    /// Issue 14 in one session: a veteran player (tutorial done) in the Player, typed lines for
    /// mail, events, friends, chat, guild, notifications and the Facebook binding; the other
    /// players are accounts registered over HTTP that act through the game's own connector.
    /// </summary>
    public class SocialSession : IDisposable
    {
        /// <summary>
        /// A helper account driven from the test. It ignores everything except operation responses,
        /// which it queues for Do to find.
        /// </summary>
        public class Other : NMConnector
        {
            /// <summary>
            /// Filled from OnOperationResponse and read by Do, always under a lock on the list.
            /// </summary>
            public readonly List<(byte Code, Dictionary<byte, object> Data)> Responses = new List<(byte, Dictionary<byte, object>)>();
            public int MasterID_;
            public Other(NMConnectorConfig cfg) : base(cfg, "Garrison") { }
            public override void OnAuthFailed(int masterID, byte returnCode) { }
            public override void OnAuthSucc(int masterID, string reconnectRoomName) { }
            public override void OnStatusChanged(StatusCode code) { }
            public override void OnOperationResponse(byte operationCode, byte returnCode, Dictionary<byte, object> data) { lock (Responses) Responses.Add((operationCode, data)); }
            public override void OnEvent(byte evtCode, Dictionary<byte, object> evtData, bool isWorld, bool isGame) { }
            public override void OnServerRestart() { }

            /// <summary>Sends and waits for this player's answer to it.</summary>
            public Dictionary<byte, object> Do(IServerCommand cmd, byte code)
            {
                int before;
                lock (Responses) before = Responses.Count;
                QueryServerEvent(cmd);
                for (int i = 0; i < 500; i++)
                {
                    Service();
                    lock (Responses)
                        if (Responses.Count > before && Responses.FindIndex(before, r => r.Code == code) >= 0)
                            return Responses[Responses.FindIndex(before, r => r.Code == code)].Data;
                    Thread.Sleep(10);
                }
                return null;
            }
        }

        public readonly GameServer Server;
        public readonly string Persistent = Path.Combine(Path.GetTempPath(), "garrison-social-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Shots = new Dictionary<string, string>();
        public int Me;
        public string Output, FriendHistory;
        readonly HttpClient http = new HttpClient();
        readonly StringBuilder output = new StringBuilder();
        Process player;
        string Api { get { return "http://127.0.0.1:" + Server.HttpPort; } }

        public SocialSession()
        {
            // The server gets its own edited copy of the assets, so the shared asset folder other
            // tests use stays unchanged.
            Directory.CreateDirectory(Persistent);
            // the server's tables allow push notifications, and the others' names cost nothing (Eve pays for her guild)
            string assets = Path.Combine(Persistent, "assets");
            foreach (string file in Directory.GetFiles(BootTests.Assets, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(assets, Path.GetRelativePath(BootTests.Assets, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string settings = Path.Combine(assets, "json", "info_gamesettings.json");
            // Plain text replacement, so the edits take effect only if the settings file has
            // exactly these spellings.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"UsePushNotification\":0", "\"UsePushNotification\":1").Replace("\"ChangeNameCost\":50", "\"ChangeNameCost\":0"));
            Server = new GameServer(assets);
            JsonNode start = JsonNode.Parse(File.ReadAllText(Server.StartPlayerPath));
            start["profile"]["tutorial_complete"] = 2047;
            // The changed start player goes to a file in the session folder, which the server then
            // uses for newly registered accounts.
            Server.StartPlayerPath = Path.Combine(Persistent, "veteran.json");
            File.WriteAllText(Server.StartPlayerPath, start.ToJsonString());
            Server.Start(0, GameServer.DefaultPhotonPort);
            NMConnector.ResetServerGuid();

            // The player of the session: an account registered here, saved as the game saves it.
            var reg = JsonDocument.Parse(http.GetStringAsync(Api + "/auth/register").Result).RootElement;
            // Registered before the helpers. Bob, Cora, Dan and Eve then get Me + 1 through Me +
            // 4, which the tests use for Bob's acceptance line and Dan's chat history file.
            Me = reg.GetProperty("MasterID").GetInt32();
            // SaveLoad writes under the static persistentDataPath, and the same folder is passed
            // to the Player, so it starts logged in as this account.
            UnityEngine.Application.persistentDataPath = Persistent;
            SaveData save = new SaveData();
            save.SetValue("PlayerName", Me.ToString());
            save.SetValue("PlayerPassword", reg.GetProperty("Password").GetString());
            save.SetValue("AuthType", "MasterID");
            SaveLoad.Save(save);

            Other bob = Login("Bob"), cora = Login("Cora"), dan = Login("Dan"), eve = Login("Eve");
            // Two friend requests wait before the Player starts, so the requests panel later
            // counts 2.
            cora.Do(Friend(f => f.AddFriend = Me), 114);
            dan.Do(Friend(f => f.AddFriend = Me), 114);
            eve.Do(Guild(g => { g.CreateGuild = "Knights"; g.GuildDesc = "We hold the gate"; }), 115);

            Start();
            // Waits for the Player to report the main view, after the daily reward window it shows
            // on login has been closed.
            Run("wait 14\nDailyRewardViewUI.OnCloseClicked\nwait 2", "-> MAIN");
            http.GetStringAsync(Api + "/admin/announce?text=" + Uri.EscapeDataString("Maintenance at noon")).Wait();
            Shot("announce", "wait 2");

            // Mail, events and the share task
            Shot("mailbox", "WorldManager.PushNext MAILBOX\nwait 2");
            Shot("collected", "MailItemBehaviour.OnSelected\nMailboxViewUI.CollectMailRequest\nwait 2");
            Shot("deleted", "MailboxViewUI.CollectAllMailRewards\nwait 2\nMailboxViewUI.DeleteMailRequest\nwait 1\ntap UIMessageView/WarningWindow/Button0\nwait 2");
            Shot("events", "WorldManager.PushNext MAIN\nwait 1\nWorldManager.PushNext EVENTS\nwait 2");
            Shot("shared", "MailboxViewUI.OnClickShare\nwait 2\nWorldManager.PushNext MAIN\nwait 1\nWorldManager.PushNext MAILBOX\nwait 2");

            // List, suggestions, search; add (Bob accepts), ignore, accept all
            Shot("friends", "WorldManager.PushNext MAIN\nwait 1\nWorldManager.PushNext FRIEND\nwait 2\nFriendViewUI.ShowCorrespondingFriendPanel 2");
            Shot("search", "FriendViewUI.SearchForFriends bo\nwait 2");
            Run("FriendItem.AddFriend\nwait 2", "Server: Friend added!");
            bob.Do(Friend(f => f.AcceptFriend = Me), 114);
            Shot("requests", "wait 2\nFriendViewUI.ShowCorrespondingFriendPanel 1");
            // Ignoring first and then accepting all leaves Cora out and Dan in, as the friends
            // test expects.
            Shot("answered", "FriendItem.IgnoreFriendRequest\nwait 2\nFriendViewUI.AcceptAllFriendRequest\nwait 2\nFriendViewUI.ShowCorrespondingFriendPanel 0");

            // Chat with a friend: a message there and back, then an unread one
            Run("FriendItem.Chat\nwait 1\ntype UICamera/FriendView(Clone)/Chat/FriendChat/MessageInput hello bob\nFriendChatView.OnSendClicked\nwait 2", null);
            bob.Do(Chat(Me, "hello back", NMOperation.ChatAction.MessageType.Private), 117);
            Shot("chat", "wait 2");
            Run("FriendViewUI.ShowCorrespondingFriendPanel 0\nwait 1", null);
            dan.Do(Chat(Me, "are you there?", NMOperation.ChatAction.MessageType.Private), 117);
            Shot("unread", "wait 2");
            // The chat history file for Dan, read at the end, has to be written by the unread
            // message above.
            Shot("removed", "FriendItem.RemoveFriend\nwait 2\ntap UIMessageView/GeneralWindow/Button0\nwait 1");
            // the chat panel, still titled Bob, after Bob is removed: a line typed there is no world chat
            Run("FriendViewUI.ShowCorrespondingFriendPanel 3\nwait 1\ntype UICamera/FriendView(Clone)/Chat/FriendChat/MessageInput still there\nFriendChatView.OnSendClicked", "failed ChatAction");

            // Guild: suggestions, join, guild chat, leave, create
            Shot("guilds", "WorldManager.PushNext MAIN\nwait 1\nWorldManager.PushNext GUILD\nwait 2");
            Run("GuildItem.JoinGuild\nwait 2", null);
            eve.Do(Chat(0, "welcome", NMOperation.ChatAction.MessageType.Guild), 117);
            Shot("joined", "wait 2");
            Shot("guildchat", "GuildViewUI.OnGuildChatClicked\nwait 1\ntype UICamera/GuildView(Clone)/MyGuild/GuildChat/MessageInput hi all\nChatView.OnSendClicked\nwait 2");
            Run("GuildMemberItem.Chat\nwait 1\ntype UICamera/GuildView(Clone)/MyGuild/GuildChat/MessageInput just you\nChatView.OnSendClicked\nwait 2", null);
            eve.Do(Chat(Me, "just me", NMOperation.ChatAction.MessageType.GuildPrivate), 117);
            Shot("guildprivate", "wait 2");
            Shot("left", "GuildViewUI.OnLeaveGuildClicked\nwait 1\ntap UIMessageView/GeneralWindow/Button0\nwait 2");
            // The first tap closes the message left by leaving the guild; the name cost of 0 lets
            // the new guild be paid for.
            Shot("created", "tap UIMessageView/GeneralWindow/Button0\nGuildViewUI.OnCreateGuildClicked\ntype UICamera/GuildView(Clone)/CreateGuildNameInput Lions\nGuildViewUI.OnConfirmCreateGuildClicked\nwait 2");

            // A friend request arriving while playing
            Run("WorldManager.PushNext MAIN\nwait 1\nWorldViewUI.OnChatClicked\ntype WorldRoot/WorldUI/WorldView(Clone)/ChatView/MessageInput hello world\nChatView.OnSendClicked\nwait 1", null);
            bob.Do(Chat(0, "hi everyone", NMOperation.ChatAction.MessageType.Lobby), 117);
            Shot("worldchat", "wait 2");
            // A fresh helper registered while playing sends a request, so the in-game notification
            // appears.
            Login("Finn").Do(Friend(f => f.AddFriend = Me), 114);
            Shot("notified", "wait 2");
            Shot("tapped", "tap WorldRoot/WorldUI/NotificationView/NotiButton\nwait 2");

            // Local reminders while the game is in the background
            Shot("paused", "pause\nwait 1");
            Run("resume\nwait 1", null);

            // Bind the Facebook account from the profile, then unbind it (restart)
            Shot("bound", "tap UIMessageView/GeneralWindow/Button0\nWorldManager.PushNext PROFILE\nwait 2\nProfileViewUI.ConnectFacebook\nwait 2");
            // Waits for the cancelled binding, then the unbind restarts the game, which the
            // Facebook test checks by a later successful login.
            Run("ProfileViewUI.ConnectFacebook\nwait 1\ntap UIMessageView/WarningWindow/Button0\nwait 6", "Facebook ID is __cancel__");
            // No output contains a NUL, so this only returns after the Player exits on quit or
            // after 60 seconds.
            Run("wait 12\nquit", "\u0000");
            player.WaitForExit(60000);
            Output = output.ToString();
            // The file is named after Dan's MasterID, Me + 3.
            FriendHistory = File.ReadAllText(Path.Combine(Persistent, "nmfiles", "ChatHistory", "Friends", (Me + 3) + ".txt"));
        }

        public void Dispose()
        {
            // The Player may still be running if the constructor threw or the quit never took
            // effect.
            if (!player.HasExited)
                player.Kill();
            Server.Stop();
            Directory.Delete(Persistent, true);
        }

        Other Login(string nick)
        {
            var reg = JsonDocument.Parse(http.GetStringAsync(Api + "/auth/register").Result).RootElement;
            int mid = reg.GetProperty("MasterID").GetInt32();
            var cfg = new NMConnectorConfig { MasterID = mid, AuthType = RegisterType.MasterID, Password = reg.GetProperty("Password").GetString(), Address = "127.0.0.1", APIServer = Api };
            var other = new Other(cfg) { MasterID_ = mid };
            // The login URL template is filled with the account's ID, password and auth type, and
            // its answer is what Connect takes.
            other.Connect(http.GetStringAsync(string.Format(cfg.LoginAddress, mid, cfg.Password, (int)cfg.AuthType, 0)).Result);
            // Pumps for up to 3 seconds until the connector reaches the game state, then gives it
            // a nickname that the edited cost makes free.
            for (int i = 0; i < 300 && other.WorldState != NMConnectionStats.Gaming; i++) { other.Service(); Thread.Sleep(10); }
            var profile = NMOperation.ProfileUpdate.CreateCommand<NMOperation.ProfileUpdate>();
            profile.Request.Nickname = nick;
            other.Do(profile, 107);
            return other;
        }

        /// <summary>
        /// Friend, Guild and Chat build a command and fill its request, ready for Other.Do.
        /// </summary>
        static NMOperation.FriendAction Friend(Action<NMOperation.FriendAction.EventRequest> set)
        {
            var cmd = NMOperation.FriendAction.CreateCommand<NMOperation.FriendAction>();
            set(cmd.Request);
            return cmd;
        }

        static NMOperation.GuildAction Guild(Action<NMOperation.GuildAction.EventRequest> set)
        {
            var cmd = NMOperation.GuildAction.CreateCommand<NMOperation.GuildAction>();
            set(cmd.Request);
            return cmd;
        }

        static NMOperation.ChatAction Chat(int to, string text, NMOperation.ChatAction.MessageType type)
        {
            var cmd = NMOperation.ChatAction.CreateCommand<NMOperation.ChatAction>();
            // Guild and lobby messages are built with To set to 0 by their callers; private ones
            // name the recipient's MasterID.
            cmd.Request.To = to;
            cmd.Request.Message = text;
            cmd.Request.MessageType = type;
            return cmd;
        }

        void Start()
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            // The Player gets the session folder and the unedited shared assets, while only the
            // server reads the edited copy.
            start.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
            start.ArgumentList.Add(Persistent);
            start.ArgumentList.Add(BootTests.Assets);
            start.Environment["GARRISON_SERVER_HTTP"] = Api;
            // The Player uses this Facebook id, so binding and sharing print fb-314.
            start.Environment["GARRISON_FB_USER_ID"] = "fb-314";
            player = Process.Start(start);
            // Both streams go to one buffer under a lock, since the handlers run on other threads
            // than Run and Shot.
            player.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            player.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            player.BeginOutputReadLine();
            player.BeginErrorReadLine();
        }

        /// <summary>Types the lines, then waits until the output shows the text (without one: until a screen typed after them).</summary>
        void Run(string lines, string until)
        {
            int from;
            lock (output) from = output.Length;
            // Without a target text, a screen command is added and the wait ends at the "\n---\n"
            // that closes its dump.
            player.StandardInput.WriteLine(until == null ? lines + "\nscreen" : lines);
            player.StandardInput.Flush();
            until = until ?? "\n---\n";
            // Polls every 100 ms for up to 60 seconds, and stops early if the Player exits. A
            // timeout returns silently, so a missing text shows up only as a failing assertion.
            // Newlines are matched as Environment.NewLine because AppendLine writes that.
            for (int i = 0; i < 600 && !player.HasExited; i++)
            {
                lock (output)
                    if (output.ToString(from, output.Length - from).Contains(until.Replace("\n", Environment.NewLine)))
                        return;
                Thread.Sleep(100);
            }
        }

        /// <summary>Types the lines and a screen; keeps what that screen printed.</summary>
        void Shot(string name, string lines)
        {
            int from;
            lock (output) from = output.Length;
            Run(lines, null);
            lock (output)
            {
                // Captures everything printed since the lines were typed, with newlines normalized
                // to "\n" so the tests' expected strings match on every platform.
                Shots[name] = output.ToString(from, output.Length - from).Replace(Environment.NewLine, "\n");
            }
        }
    }

    [Collection("Server")]
    public class SocialTests : IClassFixture<SocialSession>
    {
        readonly SocialSession s;

        public SocialTests(SocialSession session)
        {
            s = session;
        }

        string Screen(string name)
        {
            string shot = s.Shots[name];
            // Keeps only the last dump in the shot. With no dump, LastIndexOf gives −1 and
            // Math.Max keeps the whole shot.
            return shot.Substring(Math.Max(0, shot.LastIndexOf("--- screen")));
        }

        [Fact]
        public void MailIsReadCollectedAndDeleted()
        {
            Assert.Contains("mailHeaderText: \"Welcome, commander\"", Screen("mailbox"));
            Assert.Contains("CurrentDiamondText: \"250\"", Screen("collected"));
            Assert.Contains("CurrentGoldText: \"5,500\"", Screen("collected"));
            Assert.Contains("CurrentSoulstoneText: \"220\"", Screen("deleted"));
            Assert.DoesNotContain("Welcome, commander", Screen("deleted"));
        }

        [Fact]
        public void SharingTheEventSendsItsRewardMail()
        {
            Assert.Contains("mailSubject: \"Share the game\"", Screen("events"));
            Assert.Contains("btnShare", Screen("events"));
            Assert.Contains("[Facebook] fb-314 shared", s.Shots["shared"]);
            Assert.Contains("mailHeaderText: \"Thanks for sharing\"", Screen("shared"));
        }

        [Fact]
        public void FriendsAreSuggestedAndFoundByName()
        {
            Assert.Contains("PlayerName: \"Eve\"", Screen("friends"));
            string search = Screen("search");
            Assert.Contains("PlayerName: \"Bob\"", search);
            Assert.DoesNotContain("PlayerName: \"Eve\"", search);
        }

        [Fact]
        public void RequestsAreSentAcceptedIgnoredAndFriendsRemoved()
        {
            // Bob registered right after the player, so his acceptance carries Me + 1.
            Assert.Contains("Server: Accepted by Friend! ID: " + (s.Me + 1), s.Output);
            Assert.Contains("ReceivedFriendRequest: \"Received: 2\"", Screen("requests"));
            string list = Screen("answered");
            Assert.Contains("PlayerName: \"Bob\"", list);
            Assert.Contains("PlayerName: \"Dan\"", list);
            Assert.DoesNotContain("PlayerName: \"Cora\"", list);
            Assert.DoesNotContain("PlayerName: \"Bob\"", Screen("removed"));
            Assert.Contains("PlayerName: \"Dan\"", Screen("removed"));
        }

        [Fact]
        public void ChatGoesBothWaysIsKeptOnDiskAndMarksUnread()
        {
            Assert.Contains("Guest: hello bob\nBob: hello back", Screen("chat"));
            // The chat notification must follow Dan's own entry directly, which ties the unread
            // mark to Dan.
            Assert.Contains("PlayerName: \"Dan\"\n          PlayerLevel: \"Lv.1\"\n          LoginStatus: \"Online\"\n          ChatNotification", Screen("unread"));
            Assert.Contains("Dan: are you there?", s.FriendHistory);
            Assert.Contains("ChatLog: \"Eve: welcome\nGuest: hi all\"", Screen("guildchat"));
            Assert.Contains("ChatTitle: \"Eve\"\n        ChatLog: \"Guest: just you\nEve: just me\"", Screen("guildprivate"));
            Assert.Contains("ChatLog: \"Guest: hello world\nBob: hi everyone\"", Screen("worldchat"));
        }

        [Fact]
        public void AFriendsLineStaysAFriendsLine()
        {
            Assert.Contains("failed ChatAction: 1", s.Output);
            // The line typed into the chat panel after Bob's removal must not reach the world chat
            // dump.
            Assert.DoesNotContain("still there", Screen("worldchat"));
        }

        [Fact]
        public void GuildIsJoinedLeftAndCreated()
        {
            Assert.Contains("GuildName: \"Knights\"", Screen("guilds"));
            string joined = Screen("joined");
            Assert.Contains("GuildName: \"Knights\"", joined);
            Assert.Contains("MemberName: \"Eve\"", joined);
            Assert.Contains("MemberName: \"Guest\"", joined);
            Assert.Contains("NoGuild", Screen("left"));
            Assert.Contains("GuildName: \"Lions\"", Screen("created"));
        }

        [Fact]
        public void AnnouncementsAndRequestsPopUp()
        {
            Assert.Contains("Message: \"Maintenance at noon\"", Screen("announce"));
            Assert.Contains("NotiText: \"sent you a friend request.", Screen("notified"));
            Assert.Contains("ReceivedFriendRequest: \"Received: 1\"", Screen("tapped"));
            Assert.Contains("- Your daily reward is waiting!", s.Shots["paused"]);
        }

        [Fact]
        public void FacebookIsBoundThenUnboundWithARestart()
        {
            Assert.Contains("Facebook ID is fb-314", s.Output);
            Assert.Contains("Facebook ID is __cancel__", s.Output);
            string restarted = s.Output.Substring(s.Output.IndexOf("Facebook ID is __cancel__"));
            Assert.Contains("Login succeeded for user: " + s.Me, restarted);
            // Reset because another fixture may have pointed the static path elsewhere. After
            // unbinding, the save must be back on the MasterID login.
            UnityEngine.Application.persistentDataPath = s.Persistent;
            Assert.Equal("MasterID", SaveLoad.Load().GetValue("AuthType"));
        }
    }
}
