using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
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
    /// NMConnector over the Photon stand-in against the game-server stand-in, hosted here on the
    /// Photon port the connector always dials.
    /// </summary>
    [Collection("Server")]
    public class ConnectorTests : IDisposable
    {
        class Connector : NMConnector
        {
            public readonly List<string> Calls = new List<string>();
            public readonly List<Dictionary<byte, object>> Responses = new List<Dictionary<byte, object>>();

            public Connector(NMConnectorConfig cfg) : base(cfg, "Garrison") { }

            public override void OnAuthFailed(int masterID, byte returnCode) { Calls.Add("failed " + returnCode); }
            public override void OnAuthSucc(int masterID, string reconnectRoomName) { Calls.Add("succ " + masterID); }
            public override void OnStatusChanged(StatusCode code) { Calls.Add("status " + code); }
            public override void OnOperationResponse(byte operationCode, byte returnCode, Dictionary<byte, object> operationResponse)
            {
                Calls.Add("op " + operationCode + " " + returnCode);
                Responses.Add(operationResponse);
            }
            public override void OnEvent(byte evtCode, Dictionary<byte, object> evtData, bool isWorld, bool isGame) { Calls.Add("event " + evtCode); }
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
        }

        readonly GameServer server;
        readonly HttpClient http = new HttpClient();

        public ConnectorTests()
        {
            NMConnector.ResetServerGuid();
            server = new GameServer(System.IO.Path.GetTempPath());
            server.Start(0, GameServer.DefaultPhotonPort);
        }

        public void Dispose()
        {
            server.Stop();
        }

        string Api { get { return "http://127.0.0.1:" + server.HttpPort; } }

        Connector LoggedIn(out int mid)
        {
            var reg = JsonDocument.Parse(http.GetStringAsync(Api + "/auth/register").Result).RootElement;
            mid = reg.GetProperty("MasterID").GetInt32();
            var cfg = new NMConnectorConfig { MasterID = mid, AuthType = RegisterType.MasterID, Password = reg.GetProperty("Password").GetString(), Address = "127.0.0.1", APIServer = Api };
            var connector = new Connector(cfg);
            string reply = http.GetStringAsync(string.Format(cfg.LoginAddress, mid, cfg.Password, (int)cfg.AuthType, 0)).Result;
            Assert.True(connector.Connect(reply));
            return connector;
        }

        [Fact]
        public void LoginReplyGoesThroughWorldLoginToAuthSucc()
        {
            int mid;
            var connector = LoggedIn(out mid);
            Assert.True(connector.Until(() => connector.Calls.Contains("succ " + mid)));
            Assert.Equal(NMConnectionStats.Gaming, connector.WorldState);
            Assert.Equal(mid, connector.MasterID);
            connector.Disconnect();
        }

        [Theory]
        [InlineData("InvalidUsernameOrPassword", 100)]
        [InlineData("InvalidFacebook", 108)]
        [InlineData("NotSupported", 100)]
        [InlineData("HistoryFailed", 100)]
        [InlineData("Unknown", 100)]
        [InlineData("garbage", 105)]
        [InlineData("1000001;0", 105)]
        [InlineData("0;55", 105)]
        [InlineData("1000002;55", 100)]
        public void RefusedOrMalformedLoginReplyReachesAuthFailed(string reply, int code)
        {
            var connector = new Connector(new NMConnectorConfig { MasterID = 1000001, AuthType = RegisterType.MasterID, Address = "127.0.0.1", APIServer = Api });
            Assert.False(connector.Connect(reply));
            Assert.Equal(new[] { "failed " + code }, connector.Calls);
        }

        [Fact]
        public void WrongTokenIsRefusedByWorldLogin()
        {
            var connector = new Connector(new NMConnectorConfig { MasterID = 1000001, AuthType = RegisterType.MasterID, Address = "127.0.0.1", APIServer = Api });
            Assert.True(connector.Connect("1000001;123"));
            Assert.True(connector.Until(() => connector.Calls.Exists(c => c.StartsWith("failed"))));
            Assert.Equal(NMConnectionStats.NotAuthorized, connector.WorldState);
        }

        [Fact]
        public void OperationComesBackWithItsFieldsAndAdminOpsAreRefused()
        {
            int mid;
            var connector = LoggedIn(out mid);
            Assert.True(connector.Until(() => connector.Calls.Contains("succ " + mid)));

            var cmd = NMOperation.ProfileUpdate.CreateCommand<NMOperation.ProfileUpdate>();
            cmd.Request.Nickname = "Knight";
            Assert.True(connector.QueryServerEvent(cmd));
            Assert.True(connector.Until(() => connector.Calls.Contains("op 107 0")));
            var back = NMOperation.ProfileUpdate.CreateCommand<NMOperation.ProfileUpdate>(0, connector.Responses[connector.Responses.Count - 1]);
            Assert.Equal("Knight", back.Response.Nickname);

            // Code 10 (ExecuteCommand) is admin-only: a player's MasterID sends nothing.
            Assert.False(connector.QueryServerEvent(new FensaRo.LanvoFen.ExecuteCommand()));
            connector.Disconnect();
        }
    }
}
