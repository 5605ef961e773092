using System;
using System.IO;
using GarrisonGameServer;
using UnityEngine;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One first boot of a new guest played through the tutorials: the intro's start button opens
    /// combat tutorial 0, whose steps advance on the tutorial's forced taps; surrendering skips it
    /// (and then tutorial 1, started by the tutorial selection); the world then runs the guided
    /// menu tutorial.
    /// </summary>
    [Collection("Server")]
    public class TutorialTests : IClassFixture<TutorialTests.Session>
    {
        public class Session : IDisposable
        {
            public readonly string Output;
            readonly GameServer server = new GameServer(BootTests.Assets);

            public Session()
            {
                server.Start(0, GameServer.DefaultPhotonPort);
                string persistent = Path.Combine(Path.GetTempPath(), "garrison-tutorial-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(persistent);
                const string skip = "CombatViewUI.PauseGame\nPauseMenu.OnQuitMatchClicked\ntap UIMessageView/WarningWindow/Button0\nwait 3\nMatchEndMenu.OnContinueClicked\nwait 15\n";
                Output = BootTests.Play(server, persistent,
                    "wait 14\nIntroViewUI.OnStartTutorialButtonPressed\nwait 8\nscreen\n" +
                    "tap CombatTutorialManager(Clone)/TutorialUI/TextGroup/TutorialNextButton\nwait 2\nscreen\n" +
                    skip + "screen\n" + skip +
                    "DailyRewardViewUI.OnCloseClicked\nwait 3\nscreen\n" +
                    "tap WorldRoot/TutorialManager/TutorialUI/TextGroup/TutorialNextButton\nwait 2\nscreen\nquit\n");
            }

            public void Dispose() => server.Stop();

            public string Screen(int n)
            {
                int at = -1;
                for (int i = 0; i < n; i++) at = Output.IndexOf("--- screen", at + 1, StringComparison.Ordinal);
                int end = Output.IndexOf("\n---\n", at, StringComparison.Ordinal);
                return Output.Substring(at, end - at);
            }
        }

        readonly Session s;

        public TutorialTests(Session session) { s = session; }

        [Fact]
        public void IntroStartButtonOpensCombatTutorialZero()
        {
            Assert.Contains("tutorial_start tutorial_id=Combat0", s.Output);
            Assert.Contains("1000001_Tutorial_0", s.Output);
            Assert.Contains("TutorialText: \"__TUTORIAL0_WELCOME\"", s.Screen(1));
        }

        [Fact]
        public void ForcedTapMovesTheTutorialToItsNextStepWithTheCardHighlighted()
        {
            string screen = s.Screen(2);
            Assert.Contains("tutorial_step step_index=2", s.Output);
            Assert.Contains("TutorialText: \"__TUTORIAL0_SPAWNAEGIS\"", screen);
            Assert.Contains("TutorialBlock(Clone)", screen);
        }

        [Fact]
        public void EndingCombatTutorialsRecordsProgressAndGivesTheirRewards()
        {
            int zero = s.Output.IndexOf("\n1024\n", StringComparison.Ordinal);
            Assert.True(zero > 0);
            Assert.Contains("tutorial_start tutorial_id=Combat1", s.Output.Substring(zero));
            Assert.Contains("TutorialText: \"__TUTORIAL1_WELCOME\"", s.Screen(3));
            Assert.Contains("\n1536\n", s.Output);
            Assert.Contains("\n1792\n", s.Output);
            Assert.Contains("RewardCollectedView", s.Screen(4));
        }

        [Fact]
        public void WorldRunsTheGuidedMenuTutorialByForcedTaps()
        {
            Assert.Contains("TutorialText: \"__MENUTUTORIAL4_WELCOME\"", s.Screen(4));
            Assert.Contains("TutorialText: \"__MENUTUTORIAL4_TAVERN\"", s.Screen(5));
            Assert.Contains("M4TavernTapped", s.Output);
        }

        [Fact]
        public void TutorialControllerStartsIdleAndPicksTheTutorialByStage()
        {
            Application.streamingAssetsPath = BootTests.Assets;
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Combat/CombatTutorialManager");
            RuntimeAnimatorController controller = prefab.GetComponent<Animator>().runtimeAnimatorController;
            GameObject go = new GameObject("probe");
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;

            Assert.Equal(-1, animator.GetInteger("TutorialStage"));
            Assert.Equal(-1, animator.GetInteger("Tutorial2RespawnReminderCardIndex"));
            animator.Update(0.1f);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Assert.Contains(controller.states, st => st.name == "CloseTutorialText_FreeToPlayNow");
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}
