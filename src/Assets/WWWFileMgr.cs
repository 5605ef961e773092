/*
 * Merges requests for downloadable files so that each name is downloaded once, however many
 * callers are waiting for it. GetWWWFile and FetchWWWFile keep separate listener lists per name.
 * The first request for a name creates its list and starts a stream download through the owner's
 * ResLoader; later requests only append to the list. When the loader reports back, OnLoadFinish
 * reads the file into bytes for its listeners, while OnFetchFinish hands over the file path
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Network;
using System.IO;

namespace Assets
{
    public class WWWFileMgr
    {
        private ResMgr owner;
        /// <summary>
        /// Callers of GetWWWFile waiting per name; the presence of an entry means a download for
        /// that name is in flight.
        /// </summary>
        private Dictionary<string, List<WWWLoadListener>> funcMap = new Dictionary<string, List<WWWLoadListener>>();
        /// <summary>
        /// Callers of FetchWWWFile waiting per name, kept apart from funcMap so that each kind gets
        /// its own completion handler.
        /// </summary>
        private Dictionary<string, List<WWWFetchListener>> fetchMap = new Dictionary<string, List<WWWFetchListener>>();

        

        public WWWFileMgr(ResMgr owner)
        {
            this.owner = owner;
        }

        private ResLoader Loader
        {
            get { return owner.Loader; }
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
        /// Queued GetWWWFile callbacks are dropped. A download still in flight then finds no entry
        /// in OnLoadFinish and returns without reading the file.
        /// </summary>
        public void Clear()
        {
            funcMap.Clear();
        }

        public void FetchWWWFile(string name,WWWFetchListener listener)
        {
            if(string.IsNullOrEmpty(name))
            {
                return;
            }

            if(listener==null)
            {
                return;
            }

            // Duplicates are not filtered, so a listener added twice for one name is invoked
            // twice.
            if(fetchMap.ContainsKey(name))
            {
                fetchMap[name].Add(listener);
            }
            else
            {
                List<WWWFetchListener> funlist = new List<WWWFetchListener>();
                funlist.Add(listener);
                fetchMap.Add(name, funlist);

                // Example: three FetchWWWFile("a") calls before "a" completes produce one LoadRes
                // call and three callbacks.
                Loader.LoadRes(name, OnFetchFinish, FensaRo.Garrison.Network.DownloadType.Stream, true);
            }


        }


        public void GetWWWFile(string name,WWWLoadListener listener)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (listener == null)
            {
                return;
            }


            if (funcMap.ContainsKey(name))
            {
                funcMap[name].Add(listener);

            }
            else
            {
                List<WWWLoadListener> funList = new List<WWWLoadListener>();
                funList.Add(listener);
                funcMap.Add(name, funList);

                Loader.LoadRes(name, OnLoadFinish, FensaRo.Garrison.Network.DownloadType.Stream, true);
            }

        }

        

        /// <summary>
        /// The file at st.res_path is read whatever st.status says. The resulting array is passed
        /// to every listener, which all receive the same instance.
        /// </summary>
        private void OnLoadFinish(string name, ResLoadStatus st)
        {
            if (funcMap.ContainsKey(name) == false || funcMap[name].Count == 0)
            {
                return;
            }

            byte[] bts=File.ReadAllBytes(st.res_path);
            

            List<WWWLoadListener> callList=funcMap[name];
            // Removed before any listener runs, so a request made from a listener starts a new
            // load.
            funcMap.Remove(name);
            foreach (WWWLoadListener one in callList)
            {
                one.Invoke(name,bts, st.status);
            }
        }

        private void OnFetchFinish(string name, ResLoadStatus st)
        {
            if (fetchMap.ContainsKey(name) == false || fetchMap[name].Count == 0)
            {
                return;
            }

            List<WWWFetchListener> fetchList = fetchMap[name];
            // A FetchWWWFile for this name made from inside a listener therefore starts a new
            // download instead of joining a finished one.
            fetchMap.Remove(name);
            foreach (WWWFetchListener one in fetchList)
            {
                one.Invoke(name, st.res_path, st.status);
            }
        }
    }
}
