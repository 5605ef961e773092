/*
 * Loads scenes that are packed in asset bundles and calls registered callbacks once a scene has
 * finished loading. GetScene looks up the scene's bundle name in the owner's index map, queues the
 * listener under the scene name, gets a bundle and starts the load through SceneManager. The
 * bundle is either the one kept for the current scene or a new one from the owner's
 * AssetBundleMgr. Only one scene bundle is held at a time, and switching to a different bundle
 * hands the old one back to AssetBundleMgr. The queued callbacks fire, and are then discarded,
 * when OnLevelLoaded is called from outside after the load. SceneLoadListener accepts only
 * callback methods that take a string and an int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets
{
    public class SceneBundleMgr
    {
        private ResMgr owner;
        /// <summary>
        /// Pending callbacks per scene name. An entry exists from the first request for a scene
        /// until OnLevelLoaded reports that scene.
        /// </summary>
        private Dictionary<string, List<SceneLoadListener>> scnListenerMap = new Dictionary<string, List<SceneLoadListener>>();
        /// <summary>
        /// True only while OnLevelLoaded runs its callbacks. This lets GetScene answer a request
        /// for that same scene at once instead of adding to the list being iterated.
        /// </summary>
        private bool isSceneLoaded = false;
        /// <summary>
        /// Set by DoLoadLevel when the load is started, not when it completes.
        /// </summary>
        private string loadedSceneName;
        /// <summary>
        /// Bundle of loadedSceneName, released through AssetBundleMgr when a scene from a different
        /// bundle is loaded.
        /// </summary>
        private AssetBundle loadedSceneBundle;

        public SceneBundleMgr(ResMgr owner)
        {
            this.owner = owner;
        }

        private ResLoader Loader
        {
            get { return owner.Loader; }
        }

        private ResIdxMap IdxMap
        {
            get { return owner.ResIdxMap; }
        }

        public void Start()
        {
        }

        public void Shutdown()
        {
            Clear();
        }

        public void Update()
        {
        }

        /// <summary>
        /// Pending callbacks are dropped without being invoked, and the held bundle is released.
        /// </summary>
        public void Clear()
        {
            scnListenerMap.Clear();

            if (loadedSceneBundle != null)
            {
                loadedSceneBundle.Unload(false);
                UnityEngine.GameObject.Destroy(loadedSceneBundle);
                this.loadedSceneBundle = null;
            }
        }


        /// <summary>
        /// Uses loadedSceneName, so it must follow a GetScene that reached DoLoadLevel; a null name
        /// would make Dictionary.ContainsKey throw. Every listener is invoked with the scene name
        /// and status 0.
        /// </summary>
        public void OnLevelLoaded()
        {
            isSceneLoaded = true;
            // The name is copied first, so the Remove below targets this scene even if a listener
            // starts another load that changes loadedSceneName.
            string loadedName = this.loadedSceneName;
            if (scnListenerMap.ContainsKey(loadedName))
            {
                List<SceneLoadListener> list = scnListenerMap[loadedName];
                foreach (SceneLoadListener one in list)
                {
                    one.Invoke(loadedName, 0);
                }
                scnListenerMap.Remove(loadedName);
            }
            isSceneLoaded = false;
        }


        /// <summary>
        /// An empty name or a null listener returns silently. A missing bundle mapping logs an
        /// error and registers nothing.
        /// </summary>
        public void GetScene(string name, SceneLoadListener listener,UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if(string.IsNullOrEmpty(name))
            {
                return;
            }
            if(listener == null)
            {
                return;
            }

            // Only true from inside an OnLevelLoaded callback for this same scene; the listener
            // then runs immediately and is not queued.
            if(name == loadedSceneName && isSceneLoaded)
            {
                listener.Invoke(name, 0);
                return;
            }

            string bdName = IdxMap.GetBundle(name);

            

            if (string.IsNullOrEmpty(bdName))
            {
                Debug.LogError("can not find bundle for scene: " + name);
                return;
            }


            // The listener is registered before the bundle is fetched. If no bundle can be
            // obtained, it stays queued and fires only if this scene loads later.
            AddSceneLoadCallback(name, listener);


            // Example: a second GetScene("A") before "A" finishes reuses the held bundle, adds its
            // listener to the queue for "A", and reloads "A".
            AssetBundle bundle=null;
            if(loadedSceneName==name)
            {
                bundle = loadedSceneBundle;
            }

            if(bundle==null)
            {
                bundle=owner.AssetBundleMgr.CreateSceneBundle(bdName);
            }

            if (bundle != null)
            {
                DoLoadLevel(name, bundle, mode);
            }
            else
            {

            }

        }

        private void AddSceneLoadCallback(string name, SceneLoadListener listener)
        {
            if(listener==null)
            {
                return;
            }

            List<SceneLoadListener> list = null;
            if(scnListenerMap.ContainsKey(name))
            {
               list = scnListenerMap[name];
            }
            else
            {
                list = new List<SceneLoadListener>();
                scnListenerMap.Add(name, list);
            }

            if(!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        /// <summary>
        /// Records the started scene and bundle. The previous bundle is released only after
        /// SceneManager.LoadScene has been called for the new scene.
        /// </summary>
        private void DoLoadLevel(string name,AssetBundle bundle,LoadSceneMode loadSceneMode)
        {
            // From GetScene this branch is reached when the held bundle was reused for
            // loadedSceneName. loadSceneMode is not passed here, so Unity's default single mode
            // applies, and the bundle is kept.
            if(bundle==this.loadedSceneBundle)
            {
                SceneManager.LoadScene(name);
                this.loadedSceneName = name;
            }
            else
            {
                SceneManager.LoadScene(name, loadSceneMode);

                if (loadedSceneBundle != null)
                {
                    owner.AssetBundleMgr.UnloadSceneBundle(loadedSceneBundle.name);
                    loadedSceneBundle = null;
                }
                loadedSceneName = name;
                loadedSceneBundle = bundle;
            }
        }

        /// <summary>
        /// Loads a bundle straight from the loader's cache path and returns null when the loader
        /// has no path for it.
        /// </summary>
        private AssetBundle GetBundle(string bdName)
        {
            string path = Loader.GetCachePath(bdName);
            if(string.IsNullOrEmpty(path))
            {
                return null;
            }

            AssetBundle asb= AssetBundle.LoadFromFile(path);
            GameObject.DontDestroyOnLoad(asb);
            return asb;
        }



    }


    public class SceneLoadListener : LoadListener
    {
        public SceneLoadListener(object target, string methodName)
            : base(target, methodName)
        {
        }

        public SceneLoadListener(object target, System.Reflection.MethodInfo method)
            : base(target, method)
        {
        }



        /// <summary>
        /// The checks match how OnLevelLoaded and GetScene call the listener: scene name first, int
        /// status second. The base class's checks run only if both types match.
        /// </summary>
        protected override bool CheckParam(System.Reflection.MethodInfo info)
        {
            System.Reflection.ParameterInfo[] infoList = info.GetParameters();
            if (infoList == null || infoList.Length != 2)
            {
                LogParamError();
                return false;
            }
            if (infoList[0].ParameterType != typeof(string))
            {
                LogParamError();
                return false;
            }

            if (infoList[1].ParameterType != typeof(int))
            {
                LogParamError();
                return false;
            }


            return base.CheckParam(info);
        }

        private void LogParamError()
        {
        }
    }
}
