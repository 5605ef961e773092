using UnityEngine;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// DownloadMgr.Prepare reads only android_res_server_url of the three server URLs. A task_limit
    /// or download_retry_count of zero or below selects the defaults 2 and 3.
    /// </summary>
    public class DownloadMgrConfig
    {
        /// <summary>
        /// 创建下载任务用的工厂类
        /// </summary>
        public DownloadTaskFactory fact;

        /// <summary>
        /// ios 资源服务器的地址( 按机型划分 )
        /// </summary>
		public string iphone_res_server_url = string.Empty;

        /// <summary>
        /// android 资源服务器的地址( 按机型划分 )
        /// </summary>
		public string android_res_server_url = string.Empty;

        /// <summary>
        /// mac 资源服务器的地址( 按机型划分 )
        /// </summary>
		public string mac_res_server_url = string.Empty;

        /// <summary>
        /// 下载重试次数
        /// </summary>
        public int download_retry_count;
        /// <summary>
        /// 同时下载任务数
        /// </summary>
        public int task_limit;

        /// <summary>
        /// 服务器大版本
        /// </summary>
        public int otaVer;
   
    }
}
