/*
 * Runs two Player boots against one server and checks which account each one logs in as. In the
 * first, a device signed in to Play Games with id g-77 should reach an account already registered
 * for that id. In the second, a device's save names one account while the Login scene's form is
 * typed with another, and the typed one should win. The SignInSessions fixture does all setup and
 * both boots in its constructor and keeps their output. SignInTests only searches those outputs.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// Issue 19's sign-ins: a first boot signed in to Play Games finds the account linked to that
    /// id; the "Login" scene's form logs in with the typed account.
    /// </summary>
    public class SignInSessions : IDisposable
    {
        /// <summary>
        /// One server serves both boots. It is started in the constructor and stopped in Dispose.
        /// </summary>
        public readonly GameServer Server = new GameServer(BootTests.Assets);
        /// <summary>
        /// Unique folder per run, holding one Player persistent directory per boot; it is deleted
        /// with everything under it in Dispose.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garrison-signin-" + Guid.NewGuid().ToString("N"));
        public int GoogleAccount, Typed;
        public string GoogleBoot, FormBoot;

        public SignInSessions()
        {
            Server.Start(0, GameServer.DefaultPhotonPort);
            var http = new HttpClient();
            string api = "http://127.0.0.1:" + Server.HttpPort;
            // Blocks on each HTTP call, since the constructor cannot await. Each call returns the
            // new account's JSON, including MasterID and Password.
            JsonElement Register(string query) => JsonDocument.Parse(http.GetStringAsync(api + "/auth/register" + query).Result).RootElement;

            // an account already linked to Play Games id g-77 (as from another device)
            GoogleAccount = Register("?name=g-77&authtype=Google").GetProperty("MasterID").GetInt32();
            // The Player finds the linked account only through the environment variable carrying
            // the Play Games id. No save is written for this boot.
            GoogleBoot = BootTests.Play(Server, Path.Combine(Root, "google"), "wait 14\nquit\n", ("GARRISON_GOOGLE_USER_ID", "g-77"));

            // a device whose save holds one account; the form is typed with another
            JsonElement saved = Register(""), other = Register("");
            // The two accounts are registered back to back, so Typed is the saved account's
            // MasterID plus one. The test relies on this when it expects the form to start filled
            // with Typed − 1.
            Typed = other.GetProperty("MasterID").GetInt32();
            // SaveLoad writes under the static persistentDataPath, so pointing it at the "form"
            // folder makes this save the one the second Player boot reads.
            UnityEngine.Application.persistentDataPath = Path.Combine(Root, "form");
            SaveData save = new SaveData();
            save.SetValue("PlayerName", saved.GetProperty("MasterID").GetInt32().ToString());
            save.SetValue("PlayerPassword", saved.GetProperty("Password").GetString());
            save.SetValue("AuthType", "MasterID");
            SaveLoad.Save(save);
            // Prints a screen before typing, to capture the form as filled from the save. It then
            // types the other account's credentials and presses start. The environment variable
            // opens the Login scene first.
            FormBoot = BootTests.Play(Server, Path.Combine(Root, "form"),
                "screen\ntype LoginRoot/LoginView/_Username " + Typed + "\ntype LoginRoot/LoginView/_Password " + other.GetProperty("Password").GetString() +
                "\nLoginViewUI.OnStartGameClicked\nwait 14\nquit\n", ("GARRISON_FIRST_SCENE", "Login"));
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Root, true);
        }
    }

    [Collection("Server")]
    public class SignInTests : IClassFixture<SignInSessions>
    {
        readonly SignInSessions s;

        public SignInTests(SignInSessions sessions)
        {
            s = sessions;
        }

        [Fact]
        public void PlayGamesSignInRegistersWithTheLinkedAccount()
        {
            Assert.Contains("Login succeed!", s.GoogleBoot);
            Assert.Contains("Login succeeded for user: " + s.GoogleAccount, s.GoogleBoot);
        }

        [Fact]
        public void LoginFormLogsInWithTheTypedAccount()
        {
            // The pre-filled username is the saved account, one below the typed account.
            Assert.Contains("_Username: \"" + (s.Typed - 1) + "\"", s.FormBoot);
            Assert.Contains("Login succeeded for user: " + s.Typed, s.FormBoot);
            // Reaching the World scene shows the typed login carried through past the form.
            Assert.Contains("load scene World", s.FormBoot);
        }
    }
}
