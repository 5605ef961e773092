/*
 * Loads the Loading scene the way the Player starts, with its scene builders registered and a
 * throwaway save folder, and checks that two frames create the loading view and a GameFlow that
 * sits in LOADING as a fresh startup.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>The start as the Player runs it: its scene builders, the "Loading" scene, frames.</summary>
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void FirstFramesCreateGameFlowInItsLoadingStage()
        {
            // Reset clears engine state left by earlier tests in the Engine collection, and the
            // Reset at the end does the same for the next test.
            EngineLoop.Reset();
            // A new folder on every run, so this start never finds a save from another run.
            Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "garrison-start-" + System.Guid.NewGuid().ToString("N"));
            Player.SceneBuilders.Register();
            SceneManager.LoadScene("Loading");
            EngineLoop.RunFrames(2);

            Assert.NotNull(LoadingViewUI.Instance);
            Assert.False(GameFlow.IsNull());
            Assert.Equal(OverallStage.LOADING, GameFlow.Instance.CurrentStage);
            Assert.True(GameFlow.Instance.IsFreshStartup);
            EngineLoop.Reset();
        }
    }
}
