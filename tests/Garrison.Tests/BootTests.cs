using System;
using System.Diagnostics;
using System.IO;
using FensaRo.Utils;
using GarrisonGameServer;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// Boots the game as the Player starts it (a process of its own, so every boot is a fresh one)
    /// against the game-server stand-in hosted here, and reads what it prints.
    /// </summary>
    [Collection("Server")]
    public class BootTests : IDisposable
    {
        /// <summary>
        /// Resolved once per test run. Both the asset folder handed to the server and the Player's
        /// argument derive from it.
        /// </summary>
        internal static readonly string Repo = FindRepo();
        internal static readonly string Assets = Path.Combine(Repo, "StreamingAssets");

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own server and folder,
        /// and changes such as Version or DataFile do not carry over.
        /// </summary>
        readonly GameServer server = new GameServer(Assets);
        readonly string persistent = Path.Combine(Path.GetTempPath(), "garrison-boot-" + Guid.NewGuid().ToString("N"));

        public BootTests()
        {
            // The HTTP port passed is 0. Play and PlayUntil take the port to use from
            // server.HttpPort, not from this argument. The Photon port is the fixed default for
            // every instance.
            server.Start(0, GameServer.DefaultPhotonPort);
            Directory.CreateDirectory(persistent);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Walks up from the test binary's folder until a folder holds Garrison.sln. If none does,
        /// GetDirectoryName reaches null and Path.Combine throws, which fails the static
        /// initialisation of the class.
        /// </summary>
        static string FindRepo()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Garrison.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>Runs the Player with the typed lines and returns all it printed.</summary>
        internal static string Play(GameServer server, string persistent, string lines, params (string Name, string Value)[] env)
        {
            // The Player gets the persistent folder and the asset folder as its two arguments. It
            // finds the server through GARRISON_SERVER_HTTP. The env pairs are applied afterwards,
            // so they can override that variable too.
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
            start.ArgumentList.Add(persistent);
            start.ArgumentList.Add(Assets);
            start.Environment["GARRISON_SERVER_HTTP"] = "http://127.0.0.1:" + server.HttpPort;
            foreach (var (name, value) in env)
                start.Environment[name] = value;
            using (Process p = Process.Start(start))
            {
                // Standard error is drained in the background before input is written and output
                // is read, so neither pipe can fill and block the child while this thread waits on
                // the other.
                var err = p.StandardError.ReadToEndAsync();
                // Test scripts use "\n". Each newline becomes the platform's newline, and closing
                // input tells the Player no more commands will come.
                p.StandardInput.Write(lines.Replace("\n", Environment.NewLine));
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                // ReadToEnd returns only once the child closes its output. The two-minute wait
                // then only guards against a child that closed output but keeps running.
                Assert.True(p.WaitForExit(120000));
                // Standard error is appended after all of standard output, so their relative order
                // is lost.
                return output + err.Result;
            }
        }

        /// <summary>
        /// Plays a second at a time until the output holds the text (at most the given seconds),
        /// then quits: for a state whose time rests on the machine's speed.
        /// </summary>
        internal static string PlayUntil(GameServer server, string persistent, string text, int seconds)
        {
            // Only standard output is captured here; standard error goes to the test host's own
            // console.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
            start.ArgumentList.Add(persistent);
            start.ArgumentList.Add(Assets);
            start.Environment["GARRISON_SERVER_HTTP"] = "http://127.0.0.1:" + server.HttpPort;
            var output = new System.Text.StringBuilder();
            using (Process p = Process.Start(start))
            {
                p.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                // Advances the Player one second at a time, checking the output before each step.
                // For example, if the text shows up after the seventh step, the loop stops there;
                // otherwise it gives up after the given number of steps.
                for (int i = 0; i < seconds && !output.ToString().Contains(text); i++)
                {
                    p.StandardInput.WriteLine("wait 1");
                    System.Threading.Thread.Sleep(1000);
                }
                p.StandardInput.WriteLine("quit");
                Assert.True(p.WaitForExit(120000));
                // The untimed WaitForExit also waits for the asynchronous output handlers to
                // finish, so lines printed at exit are in the builder before it is read.
                p.WaitForExit();
                lock (output) return output.ToString();
            }
        }

        /// <summary>
        /// A Player folder with the saved login of account mid, which the server's data file holds
        /// with the starting player's profile and troops, its tutorials done (2047), plus fields.
        /// </summary>
        internal static string SavedVeteran(GameServer server, int mid, System.Text.Json.Nodes.JsonObject fields = null)
        {
            string persistent = Path.Combine(Path.GetTempPath(), "garrison-" + mid + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            // Profile and troops come from the server's starting-player file, with
            // tutorial_complete overwritten.
            var start = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(server.StartPlayerPath));
            start["profile"]["tutorial_complete"] = 2047;
            // Caller fields are kept, but MasterID, Password, Profile and Troops always replace
            // any the caller set.
            fields = fields ?? new System.Text.Json.Nodes.JsonObject();
            fields["MasterID"] = mid;
            fields["Password"] = "secret";
            // DeepClone is needed because a System.Text.Json node can belong to only one parent.
            fields["Profile"] = start["profile"].DeepClone();
            fields["Troops"] = start["troops"].DeepClone();
            // The data file is a one-element account array inside the new folder, so every call
            // starts from a server that knows only this account.
            server.DataFile = Path.Combine(persistent, "accounts.json");
            File.WriteAllText(server.DataFile, new System.Text.Json.Nodes.JsonArray(fields).ToJsonString());
            // SaveLoad writes under the static persistentDataPath, so it must point at the new
            // folder before the save is made.
            UnityEngine.Application.persistentDataPath = persistent;
            SaveData save = new SaveData();
            save.SetValue("PlayerName", mid.ToString());
            save.SetValue("PlayerPassword", "secret");
            save.SetValue("AuthType", "MasterID");
            SaveLoad.Save(save);
            return persistent;
        }

        /// <summary>The output's n-th part cut at the screen prints (0: what came before the first).</summary>
        internal static string Screen(string output, int n)
        {
            // Part 0 is everything before the first print. For example, output with two prints
            // splits into three parts, and n = 3 gives an empty string.
            string[] parts = output.Split("--- screen");
            return n < parts.Length ? parts[n] : string.Empty;
        }

        /// <summary>The n-th screen print (from 1) alone, without what was logged after it.</summary>
        internal static string ScreenPrint(string output, int n)
        {
            string part = Screen(output, n);
            // Keeps the text up to and including the newline before the first "\n---\n" line. If
            // there is none, IndexOf gives -1 and the result is empty.
            return part.Substring(0, part.IndexOf("\n---\n") + 1);
        }

        void Save(string authType, string name, string password)
        {
            // The path is set on every call because SavedVeteran and other callers reassign the
            // same static.
            UnityEngine.Application.persistentDataPath = persistent;
            SaveData save = new SaveData();
            save.SetValue("PlayerName", name);
            save.SetValue("PlayerPassword", password);
            save.SetValue("AuthType", authType);
            SaveLoad.Save(save);
        }

        string SavedValue(string key)
        {
            UnityEngine.Application.persistentDataPath = persistent;
            // Gives null when no save exists, which the required-update test relies on.
            return SaveLoad.Load()?.GetValue(key);
        }

        [Fact]
        public void FirstBootRegistersAGuestAndReachesTheIntroScreen()
        {
            // After fifteen seconds of play, only the last screen print is checked for the intro
            // view. The save must then hold the guest's id with MasterID auth.
            string output = Play(server, persistent, "wait 15\nscreen\nquit\n");

            Assert.Contains("Login succeeded for user: 1000001", output);
            Assert.Contains("LOADING -> INTRO", output);
            Assert.Contains("IntroView", output.Substring(output.LastIndexOf("--- screen")));
            Assert.Equal("1000001", SavedValue("PlayerName"));
            Assert.Equal("MasterID", SavedValue("AuthType"));
        }

        [Fact]
        public void RefusedLoginShowsTheErrorDialogAndNoWorld()
        {
            // The saved login names an account the empty server data does not hold, with a wrong
            // password.
            Save("MasterID", "1000099", "wrong");

            string output = Play(server, persistent, "wait 6\nscreen\nquit\n");

            Assert.Contains("auth failed 100", output);
            Assert.Contains("Body: \"Your account could not be verified.\"", output);
            Assert.DoesNotContain("WorldRoot", output);
        }

        [Fact]
        public void RequiredUpdateStopsTheBootAtItsDialog()
        {
            // With this version reported by the server, the boot must stop at the warning window:
            // no login line and no saved name.
            server.Version = "5;5";

            // The third command prints the warning window's local scale. The last screen part must
            // show it at full size.
            string output = Play(server, persistent, "wait 6\nscreen\nUIMessageView/WarningWindow/Transform.get_localScale\nquit\n");

            string screen = output.Substring(output.LastIndexOf("--- screen"));
            Assert.Contains("WarningWindow", screen);
            Assert.Contains("= (1.0, 1.0, 1.0)", screen);
            Assert.DoesNotContain("Login succeeded", output);
            Assert.Null(SavedValue("PlayerName"));
        }

        [Fact]
        public void FacebookSaveLogsInAsTheLinkedAccount()
        {
            // The server knows one account, linked to Facebook id fb-42.
            var start = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(server.StartPlayerPath));
            var account = new System.Text.Json.Nodes.JsonObject
            {
                ["MasterID"] = 1000077, ["Password"] = "secret", ["Facebook"] = "fb-42",
                ["Profile"] = start["profile"].DeepClone(), ["Troops"] = start["troops"].DeepClone(),
            };
            // The server is stopped before its data file is replaced and started again afterwards,
            // so it starts with the Facebook-linked account in place.
            server.Stop();
            server.DataFile = Path.Combine(persistent, "accounts.json");
            File.WriteAllText(server.DataFile, new System.Text.Json.Nodes.JsonArray(account).ToJsonString());
            server.Start(0, GameServer.DefaultPhotonPort);
            // Save writes a new SaveData and so drops other keys. The Facebook id must therefore
            // be added by loading and saving again after it.
            Save("Facebook", "1000077", "");
            UnityEngine.Application.persistentDataPath = persistent;
            SaveData save = SaveLoad.Load();
            save.SetValue("FacebookID", "fb-42");
            SaveLoad.Save(save);

            // Polls for up to sixty seconds, because how long this boot takes to reach the intro
            // depends on the machine.
            string output = PlayUntil(server, persistent, "LOADING -> INTRO", 60);

            Assert.Contains("Login succeeded for user: 1000077", output);
            Assert.Contains("LOADING -> INTRO", output);
        }

        [Fact]
        public void SaveWithAnUnknownAuthTypeIsDeleted()
        {
            // "Carrier" is not an auth type the Player accepts. After the run, the save reads
            // MasterID, so the old entry did not survive.
            Save("Carrier", "1000099", "x");

            string output = Play(server, persistent, "wait 12\nquit\n");

            Assert.Contains("not supported auth type", output);
            Assert.Equal("MasterID", SavedValue("AuthType"));
        }
    }
}
