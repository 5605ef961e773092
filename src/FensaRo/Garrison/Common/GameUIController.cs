/*
 * Caches UI prefabs under their short name, the text after the last "/", and instantiates them
 * under a given parent. LoadUIAssets must finish before AppendUIElement is called, because lookups
 * go straight to the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using UnityEngine.EventSystems;

namespace FensaRo.Garrison.Common {
	public class GameUIController : MonoBehaviour {
		protected Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();
		protected List<string> loadList = new List<string>();
		//获取UI节点
		//Add UI Element
		protected ScreenElement AppendUIElement(string path, Transform parent)
		{
			// Strips the folder part. A name that has not been loaded throws from the dictionary
			// lookup.
			path = path.Substring(path.LastIndexOf("/") + 1);
			GameObject obj = GameObject.Instantiate<GameObject>(prefabDict[path]);
			obj.transform.SetParent(parent, false);
			return obj.GetComponent<ScreenElement>();
		}

        public virtual long GetUIMask(long mask)
        {
            return 0;
        }

		protected IEnumerator LoadUIAssets()
		{
			// Coroutine that requests every name in loadList not yet cached, with each callback
			// adding its asset to the cache. It then polls once per frame until every name is
			// present and waits one more end of frame. It never finishes if a load never calls
			// back.
			for (int i = 0; i < loadList.Count; i++) {
                string assetName = loadList[i].Substring(loadList[i].LastIndexOf("/") + 1);
                if (prefabDict.ContainsKey(assetName)) continue;
				UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>(assetName, (UnityEngine.Object obj, bool result) => {
					prefabDict.Add(assetName, obj as GameObject);//运行缓存
				}, this);

			}

			bool loadFinish = false;
			while (!loadFinish) {
				int i;
				for (i = 0; i < loadList.Count; i++) {
					if (!prefabDict.ContainsKey(loadList [i].Substring(loadList [i].LastIndexOf ("/") + 1)))
						break;
				}
				if (i >= loadList.Count) {
					loadFinish = true;
					break;
				}
				yield return null;
			}
			yield return new WaitForEndOfFrame ();
        }

        public void UnloadUIAssets()
        {
            // Releases each cached name through the asset manager, but the dictionary entries
            // remain.
            foreach(var prefabs in prefabDict)
            {
                UnitySingleton<AssetsMgr>.Instance.UnloadAsset(prefabs.Key, false);
            }
        }
	}
}
