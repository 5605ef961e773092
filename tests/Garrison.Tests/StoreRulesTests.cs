/*
 * Each test starts its own in-process game server with the veteran start file. It registers over
 * HTTP, logs in a recording subclass of GarrisonConnector, and swaps that connector into
 * NetworkManager's private field so the game's own purchase code sends through it. The constructor
 * then loads the item, store and product tables and initialises the SDK to get the IAP helper.
 * Tests pump and wait with Until, then read the recorded responses and wealth events. Dispose
 * disconnects, stops the server and clears the singletons so the next test in the Server
 * collection builds fresh ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using FensaRo.Connectors;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using GarrisonGameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using Object = UnityEngine.Object;

namespace Garrison.Tests
{
    /// <summary>
    /// Paid path, in process: the project's UnityIAPHelper buys a store pack from the app-store
    /// stand-in, its IAPAction goes through NetworkManager's GarrisonConnector to the server hosted
    /// here, and the answer reaches OnIAPActionHandler, which confirms the pending purchase; and
    /// the reward rule the quest claims rest on.
    /// </summary>
    [Collection("Server")]
    public class StoreRulesTests : IDisposable
    {
        /// <summary>The game's connector, keeping what arrives; events are only kept (their UI handlers need the world).</summary>
        class Connector : GarrisonConnector
        {
            /// <summary>
            /// Holds "succ", "status &lt;code&gt;" and "op &lt;code&gt; &lt;return&gt;" entries in
            /// arrival order, and tests match on those exact texts.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Payloads of event code 1, keyed by byte. The purchase test reads key 0 and the
            /// reward test reads key 1.
            /// </summary>
            public readonly List<Dictionary<byte, object>> Wealth = new List<Dictionary<byte, object>>();

            public Connector(NMConnectorConfig cfg) : base(cfg) { }

            public override void OnAuthSucc(int masterID, string reconnectRoomName) { Calls.Add("succ"); }
            public override void OnStatusChanged(ExitGames.Client.Photon.StatusCode code) { Calls.Add("status " + code); }
            public override void OnOperationResponse(byte operationCode, byte returnCode, Dictionary<byte, object> data)
            {
                Calls.Add("op " + operationCode + " " + returnCode);
                // Only operation 113 goes on to the game's own handling. The purchase test depends
                // on this, because without the confirmation the next paid buy would still be
                // pending.
                if (operationCode == 113)
                    base.OnOperationResponse(operationCode, returnCode, data);
            }
            public override void OnEvent(byte evtCode, Dictionary<byte, object> evtData, bool isWorld, bool isGame)
            {
                if (evtCode == 1)
                    Wealth.Add(evtData);
            }

            public bool Until(Func<bool> done)
            {
                // Up to 300 rounds of Service and a 10 ms sleep, so about 3 s at most. Responses
                // and events arrive only while Service runs. It returns the condition as it stands
                // after the loop, which is false on a timeout.
                for (int i = 0; i < 300 && !done(); i++)
                {
                    Service();
                    Thread.Sleep(10);
                }
                return done();
            }
        }

        readonly GameServer server = new GameServer(BootTests.Assets) { StartPlayerPath = Path.Combine(BootTests.Repo, "stubs", "GameServer", "veteran-player.json") };
        readonly Connector connector;
        readonly UnityIAPHelper iap;

        public StoreRulesTests()
        {
            // Cleared before every server start, because each test builds a new server.
            NMConnector.ResetServerGuid();
            // The HTTP port is read back from HttpPort afterwards rather than given here.
            server.Start(0, GameServer.DefaultPhotonPort);
            string api = "http://127.0.0.1:" + server.HttpPort;
            using HttpClient http = new HttpClient();
            // Registering returns a new account's MasterID and Password, which the login below
            // uses.
            JsonElement reg = JsonDocument.Parse(http.GetStringAsync(api + "/auth/register").Result).RootElement;
            var cfg = new NMConnectorConfig { MasterID = reg.GetProperty("MasterID").GetInt32(), AuthType = RegisterType.MasterID, Password = reg.GetProperty("Password").GetString(), Address = "127.0.0.1", APIServer = api };
            connector = new Connector(cfg);
            // The login URL takes the ID, the password and two 1s. The text it returns is what
            // Connect is given.
            Assert.True(connector.Connect(http.GetStringAsync(string.Format(cfg.LoginAddress, cfg.MasterID, cfg.Password, 1, 1)).Result));
            // Login finishes only when OnAuthSucc has recorded "succ".
            Assert.True(connector.Until(() => connector.Calls.Contains("succ")));
            // With the private field replaced, anything NetworkManager sends, such as the IAP
            // helper's IAPAction, goes through this recording connector.
            typeof(NetworkManager).GetField("Connector", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(NetworkManager.Instance, connector);
            // A live UIMessageView exists before any purchase runs, and Dispose clears its
            // Instance.
            new GameObject("UIMessageView").AddComponent<UIMessageView>();
            string json = Path.Combine(BootTests.Assets, "json");
            ItemManager.Create(Path.Combine(json, "info_itemtable.json"));
            // The store table is loaded first, and its products are then read from
            // info_product.json.
            StoreItemManager.Create(Path.Combine(json, "info_store.json")).LoadIAPProduct(Path.Combine(json, "info_product.json"));
            // InitSDK must run before UnityIAPSDK is read.
            SDKManager.Instance.InitSDK();
            iap = SDKManager.Instance.UnityIAPSDK;
        }

        public void Dispose()
        {
            // Disconnecting before the server stops lets the connection close while the server
            // still answers.
            connector.Disconnect();
            server.Stop();
            Object.DestroyImmediate(iap.gameObject);
            // Destroying the objects and setting _hack and Instance to null leaves no singleton
            // for the next test's constructor to reuse.
            SDKManager._hack = null;
            Object.DestroyImmediate(NetworkManager.Instance.gameObject);
            NetworkManager._hack = null;
            UIMessageView.Instance = null;
        }

        [Fact]
        public void PaidPurchaseGrantsThePackAndIsConfirmedUnpaidIsRefused()
        {
            // unpaid: the store declines, no IAPAction is sent
            iap.UnityIAPPay("1", "");
            // Nothing was marked paid, so Until runs its full ~3 s and returns false, and no 113
            // response ever arrived.
            Assert.False(connector.Until(() => connector.Calls.Contains("op 113 0")));
            Assert.Empty(connector.Wealth);

            // paid: the server gives store row 1's pack (60 diamonds on the veteran's 200) and the handler confirms it
            FakeStore.SetPaidForTest("diamonds_60");
            iap.UnityIAPPay("1", "");
            Assert.True(connector.Until(() => connector.Calls.Contains("op 113 0") && connector.Wealth.Count > 0));
            // 200 diamonds at the start plus the 60 pack gives 260.
            Assert.Equal(260, (int)connector.Wealth[0][0]);

            // the confirmed purchase is no longer pending: the next paid one goes through again
            FakeStore.SetPaidForTest("diamonds_60");
            iap.UnityIAPPay("1", "");
            Assert.True(connector.Until(() => connector.Wealth.Count > 1));
            // 260 + 60 = 320. This second grant only arrives if the first purchase was confirmed.
            Assert.Equal(320, (int)connector.Wealth[1][0]);
        }

        [Fact]
        public void QuestRewardIsPaidOnceAndUnknownRewardRefused()
        {
            // Claims the same quest reward twice, then an ID that has no reward.
            foreach (int id in new[] { 101, 101, 9999 })
            {
                var claim = NMOperation.RewardAction.CreateCommand<NMOperation.RewardAction>();
                claim.Request.RewardID = id;
                connector.QueryServerEvent(claim);
            }
            Assert.True(connector.Until(() => connector.Calls.FindAll(c => c.StartsWith("op 108")).Count == 3));
            // Responses come back in the order the claims were sent. Only the first claim gets 0,
            // and both the repeat and the unknown ID get 100.
            Assert.Equal(new[] { "op 108 0", "op 108 100", "op 108 100" }, connector.Calls.FindAll(c => c.StartsWith("op 108")));
            Assert.Single(connector.Wealth);
            // Only the successful claim sends a wealth event.
            Assert.Equal(5200, (int)connector.Wealth[0][1]);
        }
    }
}
