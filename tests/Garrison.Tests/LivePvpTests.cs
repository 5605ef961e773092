using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using ExitGames.Client.Photon;
using FensaRo.Connectors;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace Garrison.Tests
{
    /// <summary>
    /// The rules the live-PvP, reconnect and kick jobs rest on, through NMConnector over the Photon
    /// stand-in against the server stand-in hosted here: the PvP room, a second login, a dropped
    /// link and a restarted server.
    /// </summary>
    [Collection("Server")]
    public class LivePvpTests : IDisposable
    {
        class Connector : NMConnector
        {
            public readonly List<string> Calls = new List<string>();
            public readonly List<(byte Code, Dictionary<byte, object> Data)> Received = new List<(byte, Dictionary<byte, object>)>();

            public Connector(NMConnectorConfig cfg) : base(cfg, "Garrison") { }

            public override void OnAuthFailed(int masterID, byte returnCode) { Calls.Add("failed " + returnCode); }
            public override void OnAuthSucc(int masterID, string reconnectRoomName) { Calls.Add("succ " + reconnectRoomName); }
            public override void OnStatusChanged(StatusCode code) { Calls.Add("status " + code); }
            public override void OnOperationResponse(byte operationCode, byte returnCode, Dictionary<byte, object> data)
            {
                Calls.Add("op " + operationCode);
                Received.Add((operationCode, data));
            }
            public override void OnEvent(byte evtCode, Dictionary<byte, object> evtData, bool isWorld, bool isGame)
            {
                Calls.Add("event " + evtCode);
                Received.Add(((byte)(evtCode + 100), evtData));
            }
            public override void OnServerRestart() { Calls.Add("restart"); }

            public bool Until(Func<bool> done)
            {
                for (int i = 0; i < 500 && !done(); i++)
                {
                    Service();
                    Thread.Sleep(10);
                }
                return done();
            }

            public IEnumerable<RoomVariable> RoomVariables()
            {
                return Received.Where(r => r.Code == 200).SelectMany(r => ((object[])r.Data[1]).Select(v => new RoomVariable((Dictionary<byte, object>)v)));
            }
        }

        readonly GameServer server = new GameServer(BootTests.Assets);
        readonly HttpClient http = new HttpClient();
        int mid;
        string password;

        public LivePvpTests()
        {
            NMConnector.ResetServerGuid();
            server.Start(0, GameServer.DefaultPhotonPort);
            var reg = JsonDocument.Parse(http.GetStringAsync(Api + "/auth/register").Result).RootElement;
            mid = reg.GetProperty("MasterID").GetInt32();
            password = reg.GetProperty("Password").GetString();
        }

        public void Dispose()
        {
            server.Stop();
        }

        string Api { get { return "http://127.0.0.1:" + server.HttpPort; } }

        Connector LogIn(Connector connector = null)
        {
            var cfg = new NMConnectorConfig { MasterID = mid, AuthType = RegisterType.MasterID, Password = password, Address = "127.0.0.1", APIServer = Api };
            connector = connector ?? new Connector(cfg);
            int before = connector.Calls.Count;
            Assert.True(connector.Connect(http.GetStringAsync(string.Format(cfg.LoginAddress, mid, password, 1, 1)).Result));
            Assert.True(connector.Until(() => connector.Calls.Skip(before).Any(c => c.StartsWith("succ") || c == "restart")));
            return connector;
        }

        [Fact]
        public void PvpRoomSpawnsBothSidesStartsOnReadyAndEndsOnSurrenderWithTheReward()
        {
            Connector c = LogIn();
            c.JoinPvP(new[] { 1001, 1002 });
            Assert.True(c.Until(() => c.RoomVariables().Any(v => v.Key is byte k && k == 20)));
            var spawned = c.Received.Where(r => r.Code == 202).SelectMany(r => ((object[])r.Data[1]).Select(u => new TransformInfo((Dictionary<byte, object>)u))).ToList();
            Assert.Equal(2, spawned.Count(u => u.ItemID == 1000));
            Assert.Equal(3, spawned.Count(u => u.ItemID == 3500));
            Assert.Equal(4, spawned.Count(u => u.ItemID == 5000));
            Assert.Equal(spawned.Count, spawned.Select(u => u.NetworkID).Distinct().Count());

            var ready = NMOperation.UpdateRoomPlayerVariables.CreateCommand<NMOperation.UpdateRoomPlayerVariables>();
            ready.Request.AddVariable(new RPVariable((byte)0, true));
            c.QueryServerEvent(ready);
            Assert.True(c.Until(() => c.RoomVariables().Any(v => v.Key is byte k && k == 21)));
            Assert.True(c.Until(() => c.RoomVariables().Any(v => v.Key is byte k && k == 23 && (int)v.Value == 300)));

            // a troop spawn gets a network id of the sender's side; an attack on the enemy castle hurts it
            var spawn = NMOperation.CharTransform.CreateCommand<NMOperation.CharTransform>();
            spawn.Request.AddUnit(new TransformInfo { ItemID = 1002, Position = new float[] { -30, 0, 0 }, Scale = new float[] { 1, 1, 1 } });
            c.QueryServerEvent(spawn);
            Assert.True(c.Until(() => c.Received.Count(r => r.Code == 202) == 2));
            var troop = new TransformInfo((Dictionary<byte, object>)((object[])c.Received.Last(r => r.Code == 202).Data[1])[0]);
            Assert.True(troop.IsMine);
            Assert.Equal(1, troop.TeamID);
            int castle = spawned.First(u => u.ItemID == 1000 && u.TeamID == 2).NetworkID;
            var attack = NMOperation.TroopAttack.CreateCommand<NMOperation.TroopAttack>();
            attack.Request.AttackerID = troop.NetworkID;
            attack.Request.Attack(castle, 1f);
            c.QueryServerEvent(attack);
            Assert.True(c.Until(() => c.Calls.Contains("op 203")));
            var hit = (Dictionary<byte, object>)((object[])c.Received.Last(r => r.Code == 203).Data[0])[0];
            Assert.Equal(castle, (int)hit[0]);
            Assert.Equal(5000f - 90f * 100f / 150f, (float)hit[1], 3);

            var surrender = NMOperation.UpdateRoomVariables.CreateCommand<NMOperation.UpdateRoomVariables>();
            surrender.Request.AddVariable(new RoomVariable((byte)26, true));
            c.QueryServerEvent(surrender);
            Assert.True(c.Until(() => c.Calls.Contains("event 2") && c.Calls.Contains("event 1")));
            var over = new GameOverInfo((Dictionary<byte, object>)c.RoomVariables().Last(v => v.Key is byte k && k == 24).Value);
            Assert.Equal(mid, over.MasterIDs[0]);
            Assert.Equal((short)GameOverInfo.GameOverStatus.Lose, over.GameOverStatusCode[0]);
            Assert.Equal((short)GameOverInfo.GameOverStatus.Win, over.GameOverStatusCode[1]);
            Assert.Equal(5020, (int)c.Received.Last(r => r.Code == 101).Data[1]);
            c.Disconnect();
        }

        [Fact]
        public void SecondLoginOfTheSameAccountKicksTheFirst()
        {
            Connector first = LogIn();
            Connector second = LogIn();
            Assert.True(first.Until(() => first.Calls.Contains("status Disconnect")));
            Assert.True(first.Calls.IndexOf("event 5") >= 0 && first.Calls.IndexOf("event 5") < first.Calls.IndexOf("status Disconnect"));
            Assert.Equal(2, (int)first.Received.Last(r => r.Code == 105).Data[0]);
            Assert.DoesNotContain("event 5", second.Calls);
            second.Disconnect();
        }

        [Fact]
        public void DroppedLinkLogsInAgainIntoTheRoomAndARestartedServerIsTold()
        {
            Connector c = LogIn();
            c.JoinPvP(new[] { 1001 });
            Assert.True(c.Until(() => c.RoomVariables().Any(v => v.Key is byte k && k == 20)));
            string room = (string)c.Received.First(r => r.Code == 102).Data[4];

            server.Command("drop");
            Assert.True(c.Until(() => c.Calls.Contains("status Disconnect")));
            LogIn(c);
            Assert.Equal("succ " + room, c.Calls.Last(x => x.StartsWith("succ")));
            var rejoin = NMOperation.RoomAction.CreateCommand<NMOperation.RoomAction>();
            rejoin.Request.RejoinRoom = true;
            c.QueryServerEvent(rejoin);
            Assert.True(c.Until(() => c.Calls.Contains("op 204")));
            Assert.Equal(9, ((Dictionary<int, object>)c.Received.Last(r => r.Code == 204).Data[0]).Count);

            server.Command("restart");
            Assert.True(c.Until(() => c.Calls.Count(x => x == "status Disconnect") == 2));
            LogIn(c);
            Assert.Equal("restart", c.Calls.Last());
            c.Disconnect();
        }
    }
}
