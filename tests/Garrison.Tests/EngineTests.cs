using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Garrison.Tests
{
    /// <summary>The engine stand-in's frame loop: lifecycle order, coroutines, scene switches.</summary>
    [Collection("Engine")]
    public class EngineTests
    {
        public class Probe : MonoBehaviour
        {
            public static readonly List<string> Log = new List<string>();
            public Text label;
            [SerializeField] GameObject panel;
            public GameObject Panel => panel;

            void Awake() => Log.Add("Awake");
            void OnEnable() => Log.Add("OnEnable");
            void Start() { Log.Add("Start"); StartCoroutine(Wait()); }
            void Update() { if (!Log.Contains("Update")) Log.Add("Update"); }
            void OnDisable() => Log.Add("OnDisable");
            void OnDestroy() => Log.Add("OnDestroy");

            IEnumerator Wait()
            {
                yield return new WaitForSeconds(0.5f);
                Log.Add("waited " + Time.time.ToString("F2"));
            }
        }

        public EngineTests()
        {
            EngineLoop.Reset();
            Probe.Log.Clear();
        }

        [Fact]
        public void LifecycleRunsInUnityOrder()
        {
            GameObject go = new GameObject("probe");
            Probe p = go.AddComponent<Probe>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, Probe.Log);
            Assert.NotNull(p.label);
            Assert.False(p.Panel.activeSelf);
            Assert.Same(go.transform, p.label.transform.parent);

            EngineLoop.RunFrame();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, Probe.Log);
            EngineLoop.RunSeconds(0.4f);
            Assert.DoesNotContain(Probe.Log, l => l.StartsWith("waited"));
            EngineLoop.RunSeconds(0.2f);
            Assert.True(Probe.Log.Contains("waited 0.52"), string.Join(",", Probe.Log));


            go.SetActive(false);
            Object.Destroy(go);
            Assert.True(go);
            EngineLoop.RunFrame();
            Assert.False(go);
            Assert.Equal(new[] { "OnDisable", "OnDestroy" }, Probe.Log.GetRange(Probe.Log.Count - 2, 2).ToArray());
        }

        [Fact]
        public void SceneSwitchKeepsOnlyDontDestroyOnLoad()
        {
            SceneManager.RegisterBuilder("TestA", () => { new GameObject("a").AddComponent<Probe>(); new GameObject("kept"); });
            SceneManager.RegisterBuilder("TestB", () => new GameObject("b"));
            SceneManager.LoadScene("TestA");
            EngineLoop.RunFrame();
            Assert.Equal("TestA", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("a"));
            Object.DontDestroyOnLoad(GameObject.Find("kept"));

            SceneManager.LoadScene("TestB", LoadSceneMode.Single);
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find("a"));
            Assert.NotNull(GameObject.Find("kept"));
            Assert.NotNull(GameObject.Find("b"));
            Assert.Equal("TestB", SceneManager.GetActiveScene().name);
            Assert.Contains("OnDestroy", Probe.Log);

            SceneManager.LoadScene("TestA", LoadSceneMode.Additive);
            EngineLoop.RunFrame();
            Assert.NotNull(GameObject.Find("b"));
            Assert.NotNull(GameObject.Find("a"));
        }
    }
}
