using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace FensaRo.Garrison.Common
{
    public static class ClientUtils
    {
        /// <summary>
        /// persistentDataPath with a trailing '/', the root of the client's own files.
        /// </summary>
        public static string GetApplicationDataFolder()
        {
            return Application.persistentDataPath.TrimEnd('/', '\\') + "/";
        }

        /// <summary>
        /// Loads a scene; async loads it in the background (the load is returned), otherwise at once.
        /// </summary>
        public static AsyncOperation PushScene(string sceneName, LoadSceneMode mode, bool async = true)
        {
            Debug.LogFormat("load scene {0} ({1})", sceneName, mode);
            if (async)
            {
                return SceneManager.LoadSceneAsync(sceneName, mode);
            }
            SceneManager.LoadScene(sceneName, mode);
            return null;
        }

        public static void QuitApplication()
        {
            Debug.Log("quit application");
            Application.Quit();
        }

        /// <summary>
        /// Downloads url into fullpath, creating its folder. A failed download is logged and leaves
        /// any older file in place.
        /// </summary>
        public static IEnumerator SaveInfoFile(string fullpath, string url)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogErrorFormat("failed to download {0}: {1}", url, request.error);
                    yield break;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(fullpath));
                File.WriteAllBytes(fullpath, request.downloadHandler.data);
            }
        }
    }
}
