/*
 * Checks that touches fed to the CrossPlatformInput singleton between engine frames are read once
 * by a component's Update on the next frame, ending at the last moved position.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using UnityEngine;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>The world's pointer as the start feeds it between frames (typed building taps).</summary>
    [Collection("Engine")]
    public class WorldInputTests
    {
        class Probe : MonoBehaviour
        {
            public readonly List<string> Seen = new List<string>();

            /// <summary>
            /// Records whichever touch phases the input reports during this frame.
            /// </summary>
            void Update()
            {
                CrossPlatformInput input = UnitySingleton<CrossPlatformInput>.Instance;
                if (input.IsTouchBegin()) Seen.Add("begin");
                if (input.IsTouchMoving()) Seen.Add("move");
                if (input.IsTouchEnd()) Seen.Add("end " + input.TouchPositionOnScreen());
            }
        }

        public WorldInputTests()
        {
            // xUnit builds a new instance per test, so this reset runs before each one.
            EngineLoop.Reset();
        }

        [Fact]
        public void ATouchFedBetweenFramesIsReadOnceByTheNextFrame()
        {
            CrossPlatformInput input = UnitySingleton<CrossPlatformInput>.Instance;
            Probe probe = new GameObject("probe").AddComponent<Probe>();
            // Lets the probe run one frame before any touch exists.
            EngineLoop.RunFrame();

            input.TouchDown(10f, 20f);
            EngineLoop.RunFrame();
            input.TouchMove(70f, 20f);
            EngineLoop.RunFrame();
            Assert.True(input.IsTouchHeld());
            input.EnableGesture(CrossPlatformInput.GestureType.Drag, true, null);
            Assert.True(input.IsOnDragGesture);
            input.TouchUp();
            EngineLoop.RunFrame();
            // The extra frame proves "end" is reported once, not repeated.
            EngineLoop.RunFrame();

            Assert.Equal(new[] { "begin", "move", "end (70.0, 20.0)" }, probe.Seen);
            Assert.False(input.IsTouchHeld());
        }
    }
}
