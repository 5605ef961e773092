using FensaRo.Garrison.Network;

namespace Assets
{
    /// <summary>
    /// Where the asset bundles come from: asset_map_file names the file mapping asset names to
    /// bundles; loaderConf says where the bundle list and bundles are found and kept.
    /// </summary>
    public class ResMgrConfig
    {
        public class LoaderConfig
        {
            /// <summary>Bundle list file: one line per file, "name size sha1 dep1,dep2".</summary>
            public string config_index_file;
            /// <summary>Folder of the files shipped with the game.</summary>
            public string local_res_url;
            /// <summary>Folder where downloaded files are kept.</summary>
            public string cache_folder;
            /// <summary>Whether to fetch the bundle list from the server and download what differs.</summary>
            public bool download_res_list;
            public DownloadMgrConfig download_mgr_conf = new DownloadMgrConfig();
        }

        public string asset_map_file;
        public LoaderConfig loaderConf = new LoaderConfig();
    }
}
