/*
 * Keeps the cache folder in step with a bundle list and answers path lookups. Prepare stores the
 * config and maps, then either requests the list through DownloadMgr or passes the locally found
 * list straight to UseList. UseList registers every entry's dependencies, picks the entries to
 * fetch into pending and starts their downloads. The download callbacks given here only enqueue
 * closures on finished, and Update runs those on its caller's thread, so pending and the counters
 * change there. FinishIfDone sets IsReady once pending is empty and then stores the server list in
 * the cache. Prepare must run before any other method, because conf and downloadMgr are set only
 * there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FensaRo.Garrison.Network;
using FensaRo.Utils;
using UnityEngine;

namespace Assets
{
    /// <summary>
    /// Finds and fetches resource files. Files are looked up in the cache folder, then in the
    /// shipped folder. When asked to, Prepare fetches the server's bundle list and downloads every
    /// file whose local copy is missing or differs from the list's SHA1 (or that the version map
    /// puts on the server) into the cache; without a server list the shipped list is used.
    /// Download callbacks arrive on worker threads and are handled in Update.
    /// </summary>
    public class ResLoader
    {
        /// <summary>
        /// One parsed list line. After Parse, sha1 is lower-cased or null, and deps is never null.
        /// </summary>
        private class Entry
        {
            public string name;
            public long size;
            public string sha1;
            public string[] deps;
        }

        private ResMgrConfig.LoaderConfig conf;
        private VersionMap versionMap;
        private BundleDepMap depMap;
        private DownloadMgr downloadMgr;
        /// <summary>
        /// Download callbacks run on worker threads and only add closures here; Update takes them
        /// off on its own thread, so the lock-free queue is the only state those threads touch.
        /// </summary>
        private readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
        /// <summary>
        /// Names whose download UseList started and OnFileDownloaded has not yet handled;
        /// FinishIfDone waits for this to be empty.
        /// </summary>
        private readonly HashSet<string> pending = new HashSet<string>();
        /// <summary>
        /// Raw bytes of the server list, held back so that FinishIfDone writes them to the cache
        /// only after the downloads end.
        /// </summary>
        private byte[] serverList;
        /// <summary>
        /// Sum of the list sizes of downloads that ended with status 0, not a count of bytes
        /// actually received.
        /// </summary>
        private long downloadedBytes;

        public bool IsReady { get; private set; }
        public int NewAssetsCount { get; private set; }
        public long DownloadSize { get; private set; }

        public long GetDownloadedSize()
        {
            // Finished files plus what DownloadMgr reports for work in flight; for example 300
            // finished and 50 received gives 350. Before Prepare it returns downloadedBytes alone.
            return downloadedBytes + (downloadMgr == null ? 0 : downloadMgr.GetBytesRecieved());
        }

        public void Prepare(ResMgrConfig.LoaderConfig conf, VersionMap versionMap, BundleDepMap depMap)
        {
            this.conf = conf;
            this.versionMap = versionMap;
            this.depMap = depMap;
            IsReady = false;
            NewAssetsCount = 0;
            DownloadSize = 0;
            downloadedBytes = 0;
            // Creates the cache folder before anything is written there; an existing folder is
            // left as it is.
            Directory.CreateDirectory(conf.cache_folder);
            downloadMgr = new DownloadMgr();
            downloadMgr.Prepare(conf.download_mgr_conf);
            // The list is fetched only when downloads are enabled and a server is named. Otherwise
            // the local list is used with fromServer false, so nothing is fetched and FinishIfDone
            // can set IsReady during this call.
            if (conf.download_res_list && !string.IsNullOrEmpty(downloadMgr.Server))
            {
                // Fetched without a SHA1 to check against; the callback is queued so that
                // OnListDownloaded runs later, in Update.
                downloadMgr.Download(conf.cache_folder, conf.config_index_file, (name, st) => finished.Enqueue(() => OnListDownloaded(st)),
                    versionMap.GetFileVer(conf.config_index_file), null, DownloadType.NonStream, false);
            }
            else
            {
                UseList(ReadLocalList(), false);
            }
        }

        public void Update()
        {
            if (downloadMgr != null)
            {
                // If Update is never called, queued callbacks never run and IsReady stays false on
                // the server path.
                downloadMgr.Update();
            }
            Action action;
            // Runs every queued action, including any added while the loop is running.
            while (finished.TryDequeue(out action))
            {
                action();
            }
        }

        public void Shutdown()
        {
            if (downloadMgr != null)
            {
                downloadMgr.Shutdown();
            }
        }

        /// <summary>
        /// The cached copy of a file if there is one, else the shipped copy if there is one, else
        /// where the cached copy would be.
        /// </summary>
        public string GetCachePath(string name)
        {
            // A null name becomes empty, so Path.Combine returns the folder itself, and
            // File.Exists reports false for a folder.
            string cached = Path.Combine(conf.cache_folder, name ?? string.Empty);
            if (File.Exists(cached))
            {
                return cached;
            }
            string shipped = Path.Combine(conf.local_res_url, name ?? string.Empty);
            // When neither copy exists, the cache path is returned, because that is where LoadRes
            // writes a download.
            return File.Exists(shipped) ? shipped : cached;
        }

        /// <summary>
        /// Calls back with the local path of a file, downloading it into the cache first when no
        /// local copy exists.
        /// </summary>
        public void LoadRes(string name, Action<string, ResLoadStatus> callback, DownloadType type, bool compressed)
        {
            string path = GetCachePath(name);
            if (File.Exists(path))
            {
                // A local hit calls back at once, inside this call, with status 0.
                callback(name, new ResLoadStatus { res_path = path, status = 0 });
                return;
            }
            downloadMgr.Download(conf.cache_folder, name, (n, st) => finished.Enqueue(() =>
            {
                // The callback always gets the cache path and the download's status, whether or
                // not bytes were written.
                string target = Path.Combine(conf.cache_folder, name);
                if (st.status == 0 && st.result != null)
                {
                    // Bytes are written only when the status is 0 and there is a result.
                    File.WriteAllBytes(target, st.result);
                }
                callback(name, new ResLoadStatus { res_path = target, status = st.status });
            }), versionMap.GetFileVer(name), null, type, compressed);
        }

        private void OnListDownloaded(DownloadStatus st)
        {
            // On a failed list fetch, the local list is used without downloads, so IsReady can
            // still be set.
            if (st.status != 0 || st.result == null)
            {
                Debug.LogWarningFormat("no bundle list from the server ({0}), using the shipped one", st.error == null ? st.status.ToString() : st.error.Message);
                UseList(ReadLocalList(), false);
                return;
            }
            serverList = st.result;
            // The list text is decoded as UTF-8.
            UseList(Parse(Encoding.UTF8.GetString(st.result)), true);
        }

        private List<Entry> ReadLocalList()
        {
            // GetCachePath lets a list saved in the cache by FinishIfDone take precedence over the
            // shipped one; when neither exists the list is empty.
            string path = GetCachePath(conf.config_index_file);
            return File.Exists(path) ? Parse(File.ReadAllText(path)) : new List<Entry>();
        }

        private void UseList(List<Entry> entries, bool fromServer)
        {
            // The first pass registers deps and totals NewAssetsCount and DownloadSize before any
            // download starts, so the totals are complete once UseList returns.
            foreach (Entry entry in entries)
            {
                depMap.Set(entry.name, entry.deps);
                // Only a server list causes downloads. An entry is taken when the version map puts
                // it on the server, or when no local copy matches; for example a 100-byte file
                // with a mismatching hash adds 1 to the count and 100 to DownloadSize.
                if (fromServer && (versionMap.IsOnServer(entry.name) || !HasLocalCopy(entry)))
                {
                    pending.Add(entry.name);
                    NewAssetsCount++;
                    DownloadSize += entry.size;
                }
            }
            foreach (Entry entry in entries)
            {
                if (!pending.Contains(entry.name))
                {
                    continue;
                }
                // Each lambda captures e, so its callback reports the entry it was started for.
                Entry e = entry;
                downloadMgr.Download(conf.cache_folder, e.name, (name, st) => finished.Enqueue(() => OnFileDownloaded(e, st)),
                    versionMap.GetFileVer(e.name), e.sha1, DownloadType.Stream, false);
            }
            // Covers the case where nothing was added to pending, which lets IsReady be set right
            // away.
            FinishIfDone();
        }

        private bool HasLocalCopy(Entry entry)
        {
            // The cache folder is checked first, then the shipped folder; the first match ends the
            // search.
            foreach (string folder in new[] { conf.cache_folder, conf.local_res_url })
            {
                string path = Path.Combine(folder, entry.name);
                // An entry without a sha1 counts as present if its file exists. Otherwise the
                // whole file is read and its SHA1 string must equal the list's value.
                if (File.Exists(path) && (string.IsNullOrEmpty(entry.sha1) ||
                    NMCompress.ComputeSHA1(File.ReadAllBytes(path)) == entry.sha1))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnFileDownloaded(Entry entry, DownloadStatus st)
        {
            // Failed files also leave pending, so IsReady becomes true even when some downloads
            // failed; only successful files add their size to downloadedBytes.
            pending.Remove(entry.name);
            if (st.status == 0)
            {
                downloadedBytes += entry.size;
            }
            else
            {
                Debug.LogErrorFormat("failed to download {0}: {1}", entry.name, st.error == null ? st.status.ToString() : st.error.Message);
            }
            FinishIfDone();
        }

        private void FinishIfDone()
        {
            // The IsReady check means the list is saved only once.
            if (pending.Count > 0 || IsReady)
            {
                return;
            }
            if (serverList != null)
            {
                // Saved only after every download it asked for has ended, so until then
                // ReadLocalList still finds the older list.
                File.WriteAllBytes(Path.Combine(conf.cache_folder, conf.config_index_file), serverList);
            }
            IsReady = true;
        }

        /// <summary>
        /// One line per file: "name size sha1 dep1,dep2" (sha1 and deps may be "-" or left out).
        /// </summary>
        private static List<Entry> Parse(string text)
        {
            List<Entry> entries = new List<Entry>();
            // Lines split on '\n'; Trim removes a trailing '\r'.
            foreach (string raw in text.Split('\n'))
            {
                // A null separator splits on any whitespace, and RemoveEmptyEntries merges runs of
                // spaces or tabs.
                string[] parts = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Blank lines and lines starting with # are skipped.
                if (parts.Length == 0 || parts[0].StartsWith("#"))
                {
                    continue;
                }
                // For example "ui/main 2048 ABCD12 core,font" gives name ui/main, size 2048, sha1
                // "abcd12" and deps [core, font].
                Entry entry = new Entry { name = parts[0], deps = new string[0] };
                if (parts.Length > 1)
                {
                    // A size that does not parse leaves 0, because TryParse sets its output to 0
                    // on failure.
                    long.TryParse(parts[1], out entry.size);
                }
                if (parts.Length > 2 && parts[2] != "-")
                {
                    // Lower-cased, so the case of hex digits in the list does not matter.
                    entry.sha1 = parts[2].ToLowerInvariant();
                }
                if (parts.Length > 3 && parts[3] != "-")
                {
                    entry.deps = parts[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                entries.Add(entry);
            }
            return entries;
        }
    }
}
