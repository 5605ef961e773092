using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>A project UI component driven by pointer events and the stand-in's frames.</summary>
    [Collection("Engine")]
    public class UiTests
    {
        public UiTests()
        {
            EngineLoop.Reset();
        }

        [Fact]
        public void LongPressButtonTellsShortFromLongPresses()
        {
            GameObject go = new GameObject("press");
            LongPressButton button = go.AddComponent<LongPressButton>();
            List<string> heard = new List<string>();
            button.OnShortPress.AddListener(() => heard.Add("short"));
            button.OnLongPress.AddListener(held => heard.Add(heard.Count == 0 ? "long " + held.ToString("F2") : "long"));
            button.OnLongPressEnd.AddListener(() => heard.Add("end"));
            PointerEventData pointer = new PointerEventData(null);
            EngineLoop.RunFrame();

            // A 0.2 s tap is a short press.
            Assert.True(ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerDownHandler));
            EngineLoop.RunSeconds(0.2f);
            ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerUpHandler);
            Assert.Equal(new[] { "short" }, heard);

            // Held past the 0.5 s threshold it repeats at most every 0.1 s, then ends without a short press.
            heard.Clear();
            ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerDownHandler);
            EngineLoop.RunSeconds(0.5f);
            Assert.Empty(heard);
            EngineLoop.RunSeconds(0.3f);
            ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerUpHandler);
            Assert.Equal(new[] { "long 0.52", "long", "long", "end" }, heard);

            // Leaving the button while held cancels the long press.
            heard.Clear();
            ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerExitHandler);
            EngineLoop.RunSeconds(1f);
            Assert.Empty(heard);

            // A disabled button gets no events.
            button.enabled = false;
            Assert.False(ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerDownHandler));
        }
    }
}
