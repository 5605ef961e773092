/*
 * Plays two scripted Player sessions, each one a class fixture shared by its tests. The first is a
 * new guest from first boot through the combat tutorials, the world's menu tutorial and the first
 * PvP match. The second is a guest whose start file is rewritten to progress 1792, for the menu,
 * skirmish and colossus tutorials. Tests search the output for analytics lines such as
 * tutorial_start, for progress values printed on their own lines, and for the text of a given
 * screen print, so the order of each script fixes every index. One more test runs the combat
 * tutorial prefab's animator on its own to check how it starts.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using GarrisonGameServer;
using UnityEngine;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>
    /// One first boot of a new guest played through the tutorials: the intro's start button opens
    /// combat tutorial 0, whose steps advance on the tutorial's forced taps; surrendering skips it
    /// (and then tutorial 1, started by the tutorial selection); the world then runs the guided
    /// menu tutorial; the first PvP start plays the first AI match (tutorial 3), surrendered.
    /// </summary>
    [Collection("Server")]
    public class TutorialTests : IClassFixture<TutorialTests.Session>
    {
        public class Session : IDisposable
        {
            public readonly string Output;
            /// <summary>
            /// Built with no StartPlayerPath change, so the session plays as a new guest.
            /// </summary>
            readonly GameServer server = new GameServer(BootTests.Assets);

            public Session()
            {
                server.Start(0, GameServer.DefaultPhotonPort);
                string persistent = Path.Combine(Path.GetTempPath(), "garrison-tutorial-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(persistent);
                // Quits the running match through the pause menu, confirms the warning, continues
                // past the match end, then waits. It is used once for combat tutorial 0 and once
                // for tutorial 1.
                const string skip = "CombatViewUI.PauseGame\nPauseMenu.OnQuitMatchClicked\ntap UIMessageView/WarningWindow/Button0\nwait 3\nMatchEndMenu.OnContinueClicked\nwait 15\n";
                Output = BootTests.Play(server, persistent,
                    "wait 14\nIntroViewUI.OnStartTutorialButtonPressed\nwait 8\nscreen\n" +
                    "tap CombatTutorialManager(Clone)/TutorialUI/TextGroup/TutorialNextButton\nwait 2\nscreen\n" +
                    skip + "screen\n" + skip +
                    "DailyRewardViewUI.OnCloseClicked\nwait 3\nscreen\n" +
                    "UICamera/RewardCollectedView(Clone)/Backdrop/OuterClickUIClose.CloseRewardCollectedPage\n" +
                    "tap WorldRoot/TutorialManager/TutorialUI/TextGroup/TutorialNextButton\nwait 2\nscreen\n" +
                    "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[10]/WorldLabel.OnLabelPress\nwait 1\n" +
                    "PreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 5\nscreen\n" +
                    "CombatViewUI.PauseGame\nPauseMenu.OnQuitMatchClicked\ntap UIMessageView/WarningWindow/Button0\nwait 3\nquit\n");
            }

            public void Dispose() => server.Stop();

            /// <summary>
            /// Passes n straight to ScreenPrint, so the first print here is Screen(1).
            /// StoreTavernSession instead adds 1 to a 0-based index.
            /// </summary>
            public string Screen(int n) => BootTests.ScreenPrint(Output, n);
        }

        readonly Session s;

        public TutorialTests(Session session) { s = session; }

        [Fact]
        public void IntroStartButtonOpensCombatTutorialZero()
        {
            Assert.Contains("tutorial_start tutorial_id=Combat0", s.Output);
            Assert.Contains("1000001_Tutorial_0", s.Output);
            Assert.Contains("TutorialText: \"Welcome, commander! Aegis will lead your first attack.\"", s.Screen(1));
        }

        [Fact]
        public void ForcedTapMovesTheTutorialToItsNextStepWithTheCardHighlighted()
        {
            string screen = s.Screen(2);
            Assert.Contains("tutorial_step step_index=2", s.Output);
            Assert.Contains("TutorialText: \"Tap Aegis's card to send him into battle.\"", screen);
            Assert.Contains("TutorialBlock(Clone)", screen);
        }

        [Fact]
        public void EndingCombatTutorialsRecordsProgressAndGivesTheirRewards()
        {
            // Tutorial 1 must start after 1024 is printed, so the search runs only over the output
            // that follows it.
            int zero = s.Output.IndexOf("\n1024\n", StringComparison.Ordinal);
            Assert.True(zero > 0);
            Assert.Contains("tutorial_start tutorial_id=Combat1", s.Output.Substring(zero));
            Assert.Contains("TutorialText: \"Now lead three heroes at once.\"", s.Screen(3));
            Assert.Contains("\n1536\n", s.Output);
            Assert.Contains("\n1792\n", s.Output);
            // Screen 4 is taken after the daily reward window closes, while the reward page is
            // still open.
            Assert.Contains("RewardCollectedView", s.Screen(4));
        }

        [Fact]
        public void WorldRunsTheGuidedMenuTutorialByForcedTaps()
        {
            Assert.Contains("TutorialText: \"Well done! Now meet your heroes.\"", s.Screen(4));
            Assert.Contains("TutorialText: \"Tap the tavern.\"", s.Screen(5));
            // Screen 5 is the next step of the world tutorial after its next button is tapped.
            Assert.Contains("M4TavernTapped", s.Output);
        }

        [Fact]
        public void FirstPvpStartPlaysTheFirstAiMatchTutorial()
        {
            // Searching only after the first MAIN -> PRECOMBAT keeps any earlier Combat3 lines
            // from counting.
            int pvp = s.Output.IndexOf("Garrison switch: MAIN -> PRECOMBAT", StringComparison.Ordinal);
            Assert.True(pvp > 0);
            string after = s.Output.Substring(pvp);
            Assert.Contains("tutorial_start tutorial_id=Combat3", after);
            Assert.Contains("1000001_Tutorial_3", after);
            Assert.Contains("TutorialText: \"Your first match. Destroy the enemy castle!\"", s.Screen(6));
            Assert.Contains("tutorial_skip tutorial_id=Combat3", after);
            Assert.Contains("\n1920\n", after);
        }

        [Fact]
        public void TutorialControllerStartsIdleAndPicksTheTutorialByStage()
        {
            Application.streamingAssetsPath = BootTests.Assets;
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Combat/CombatTutorialManager");
            RuntimeAnimatorController controller = prefab.GetComponent<Animator>().runtimeAnimatorController;
            // The controller goes on a bare object, so only the animator runs and none of the
            // prefab's scripts.
            GameObject go = new GameObject("probe");
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;

            // Both parameters read -1 before any update.
            Assert.Equal(-1, animator.GetInteger("TutorialStage"));
            Assert.Equal(-1, animator.GetInteger("Tutorial2RespawnReminderCardIndex"));
            // One update of 0.1 s puts layer 0 into its first state.
            animator.Update(0.1f);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Assert.Contains(controller.states, st => st.name == "CloseTutorialText_FreeToPlayNow");
            // The probe is destroyed so it does not outlive the test.
            UnityEngine.Object.DestroyImmediate(go);
        }
    }

    /// <summary>
    /// A new guest who has done the combat tutorials (progress 1792): the guided menu tutorial by
    /// forced taps on the tavern, a hero card and the quest building (the world camera's screen
    /// points), the skill unlock it waits for, and its last step on the skirmish building; then the
    /// skirmish tutorial at pre-combat and formation, and the colossus tutorial at the boss view and
    /// its formation.
    /// </summary>
    [Collection("Server")]
    public class MenuTutorialTests : IClassFixture<MenuTutorialTests.Session>
    {
        public class Session : IDisposable
        {
            /// <summary>
            /// Taps the world tutorial's next button and gives it a second.
            /// </summary>
            const string Next = "tap WorldRoot/TutorialManager/TutorialUI/TextGroup/TutorialNextButton\nwait 1\n";
            const string CombatNext = "tap CombatTutorialManager(Clone)/TutorialUI/TextGroup/TutorialNextButton\nwait 1\n";
            const string Tavern = "UICamera/TavernView(Clone)/";
            public readonly string Output;
            readonly GameServer server = new GameServer(BootTests.Assets);

            public Session()
            {
                string persistent = Path.Combine(Path.GetTempPath(), "garrison-menututorial-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(persistent);
                // The default guest start file is read before StartPlayerPath is pointed at the
                // edited copy.
                JsonNode start = JsonNode.Parse(File.ReadAllText(server.StartPlayerPath));
                start["profile"]["tutorial_complete"] = 1792;
                server.StartPlayerPath = Path.Combine(persistent, "start.json");
                File.WriteAllText(server.StartPlayerPath, start.ToJsonString());
                // Started only after StartPlayerPath points at the edited file, so the guest
                // begins at progress 1792.
                server.Start(0, GameServer.DefaultPhotonPort);
                // buildings are tapped at their screen points: TAVERN, QUEST, COMBAT_QUICKMATCH
                Output = BootTests.Play(server, persistent,
                    "wait 14\nDailyRewardViewUI.OnCloseClicked\nwait 3\n" + Next +
                    "CrossPlatformInput.TouchDown 473.8 409.8\nCrossPlatformInput.TouchUp\nwait 1\nscreen\n" +
                    "tap " + Tavern + "Select/Cards/TavernItemCard(Clone)[0]\nwait 1\n" +
                    Tavern + "Select/Cards/TavernItemCard(Clone)[0]/TavernItemCard.OnCardClicked\nwait 0.5\n" +
                    "TavernInfoViewUI.OnPanelTabPressed 1\nwait 0.5\n" +
                    Tavern + "Info/Skills/List/SingleTavernSkill(Clone)[1]/SingleTavernSkill.OnUnlockButtonPressed\nwait 0.5\n" +
                    "tap UIMessageView/GeneralWindow/Button0\nwait 1\nscreen\n" + Next +
                    "TavernViewUI.OnBackPressed\nwait 1\n" +
                    "CrossPlatformInput.TouchDown 960 409.8\nCrossPlatformInput.TouchUp\nwait 1\nscreen\n" + Next +
                    "QuestViewUI.OnBackButtonPressed\nwait 1\nscreen\n" +
                    "CrossPlatformInput.TouchDown 320.2 1008.4\nCrossPlatformInput.TouchUp\nwait 1\nscreen\n" +
                    "PreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 8\nscreen\n" + CombatNext +
                    "GameFlow.QuitMatch\nwait 8\nWorldManager.PushNext MAIN\nwait 1\n" +
                    "WorldRoot/WorldUI/WorldView(Clone)/WorldLabels/WorldLabel(Clone)[12]/WorldLabel.OnLabelPress\nwait 1\nscreen\n" + Next +
                    "BossViewUI.OnChallengeButtonPressed\nwait 1\n" +
                    "PreCombatViewUI.RandomFill\nPreCombatViewUI.OnStartClicked\nwait 8\nscreen\n" + CombatNext + "quit\n");
            }

            public void Dispose() => server.Stop();
        }

        readonly Session s;

        public MenuTutorialTests(Session session) { s = session; }

        [Fact]
        public void GuidedMenuTutorialRunsOnForcedTapsToItsCompletion()
        {
            // These checks expect switch lines and progress values inside the text
            // BootTests.Screen returns for n, so what is logged before a screen print is tied to
            // that n.
            Assert.Contains("Garrison switch: MAIN -> TAVERN", BootTests.Screen(s.Output, 0));
            Assert.Contains("TutorialText: \"Tap a hero to see it.\"", BootTests.Screen(s.Output, 1));
            Assert.Contains("\n1856\n", BootTests.Screen(s.Output, 1));
            Assert.Contains("TutorialText: \"Aegis has a new skill! See it in the tavern.\"", BootTests.Screen(s.Output, 2));
            Assert.Contains("Garrison switch: MAIN -> QUESTS", BootTests.Screen(s.Output, 2));
            Assert.Contains("TutorialText: \"Finish quests to earn rewards.\"", BootTests.Screen(s.Output, 3));
            // 1888 is checked in screen 2 and the quest tutorial text in screen 3, so the progress
            // value is printed before the text appears.
            Assert.Contains("\n1888\n", BootTests.Screen(s.Output, 2));
            Assert.Contains("TutorialText: \"Tap the skirmish to play a match.\"", BootTests.Screen(s.Output, 4));
            Assert.Contains("\n1912\n", BootTests.Screen(s.Output, 3));
        }

        [Fact]
        public void SkirmishTutorialRunsAtPreCombatAndFormation()
        {
            // The tap at 320.2, 1008.4 is the one that opens PRECOMBAT.
            Assert.Contains("Garrison switch: MAIN -> PRECOMBAT", BootTests.Screen(s.Output, 4));
            Assert.Contains("TutorialText: \"Pick your heroes for the match.\"", BootTests.Screen(s.Output, 5));
            Assert.Contains("TutorialText: \"Place your heroes, then start the match.\"", BootTests.Screen(s.Output, 6));
            Assert.Contains("\n1916\n", BootTests.Screen(s.Output, 6));
        }

        [Fact]
        public void ColossusTutorialRunsAtTheBossViewAndItsFormation()
        {
            // The colossus steps start from the fourteenth world label after the skirmish match is
            // quit and the world goes back to MAIN.
            Assert.Contains("TutorialText: \"Fight the colossus to win rewards.\"", BootTests.Screen(s.Output, 7));
            Assert.Contains("\n1918\n", BootTests.Screen(s.Output, 7));
            Assert.Contains("TutorialText: \"Place your heroes, then start the fight.\"", BootTests.Screen(s.Output, 8));
            Assert.Contains("\n1919\n", BootTests.Screen(s.Output, 8));
        }
    }
}
