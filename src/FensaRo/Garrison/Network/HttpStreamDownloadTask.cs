/*
 * Streams a download straight into Folder/ResName in 2048-byte chunks, inflating zlib data on the
 * way when IsCompressed is set. Start opens the network stream; OnOpenReadCompleted retries a
 * failed open up to RetryCount extra times, then creates the file and starts a chain of BeginRead
 * calls. Each ReadCallBack writes one chunk and asks for the next until a zero-byte read closes
 * the streams and reports 0. An exception while reading closes everything, deletes the partial
 * file and reports -2 with no retry; the status carries no data because the result is on disk.
 */
using System;
using System.IO;
using System.Net;
using FensaRo.Garrison.Common;
using Ionic.Zlib;

namespace FensaRo.Garrison.Network
{
    /// <summary>
    /// 文件流下载，边下边写；
    /// </summary>
    public class HttpStreamDownloadTask : DownloadTask
    {
        private int retry;

        private bool finished;

        private float progress;

        private WebClient client = new WebClient();

        private const int BUF_SIZE = 2048;

        private byte[] buf = new byte[BUF_SIZE];

        /// <summary>
        /// Shared by the callbacks: s is the stream written to, either fs itself or zs wrapping fs.
        /// </summary>
        private Stream networkStream;

        private FileStream fs;
        private ZlibStream zs;
        private Stream s;

        public override bool IsDone
        {
            get
            {
                return finished;
            }
        }

        public override float Progress
        {
            get
            {
                return progress;
            }
        }

        public override void Start()
        {
            retry = 0;

            // Streams from an earlier run are dropped here, not closed.
            networkStream = null;  
            fs = null;
            zs = null;
            s = null;


            client.OpenReadCompleted += new OpenReadCompletedEventHandler(OnOpenReadCompleted);
            client.OpenReadAsync(new Uri(Path.Combine(RemoteUrl, ResName)));
        }

       

        public override void Release()
        {
            client.CancelAsync();
        }

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // A cancelled open reports -1.
            if (e.Cancelled)
            {
                DownloadStatus st = new DownloadStatus();
                st.status = -1;
                FireFinishEvent(st);

                finished = true;
            }
            else if (e.Error != null)
            {
                if (retry < RetryCount)
                {
                    retry++;
                    client.OpenReadAsync(new Uri(Path.Combine(RemoteUrl, ResName)));
                }
                else
                {
                    DownloadStatus st = new DownloadStatus();
                    st.status = -2;
                    st.error = new DownloadException("Http Download Task Exceptioin", e.Error);
                    FireFinishEvent(st);
                    finished = true;
                }
            }
            else if (e.Result.CanRead)
            {
                networkStream = e.Result;
                string fullPath = Path.Combine(Folder, ResName);
                // Any earlier copy of the file is deleted before writing starts.
                if (File.Exists(fullPath))
                    File.Delete(fullPath);

                fs = File.Create(fullPath, BUF_SIZE);

                if(IsCompressed)
                {
                    // The third argument leaves fs open when zs closes, which is why ReadCallBack
                    // closes fs itself in the compressed case.
                    zs = new ZlibStream(fs, CompressionMode.Decompress, true);
                    s = zs;
                }
                else
                {
                    s = fs;
                }
                
                networkStream.BeginRead(buf, 0, BUF_SIZE, new AsyncCallback(ReadCallBack), networkStream);
            }
        }


        /// <summary>
        /// 读取流
        /// </summary>
        /// <param name="ar"></param>
        private void ReadCallBack(IAsyncResult ar)
        {
            try
            {
            int num = networkStream.EndRead(ar);
            // A read of 0 bytes means the stream has ended; s is closed first so the zlib stream
            // can flush its last inflated bytes into fs before fs is closed.
            if (num == 0)
            {
               
                s.Flush();
                s.Close();
                s.Dispose();

                if(IsCompressed)
                {
                    fs.Flush();
                    fs.Close();
                    fs.Dispose();
                }
       
                networkStream.Close();

                DownloadStatus st = new DownloadStatus();
                st.status = 0;
                FireFinishEvent(st);

                finished = true;
                return;
            }
            // Each chunk is written before the next read is requested, so buf is not refilled
            // while it is still being written out.
            s.Write(buf, 0, num);
            networkStream.BeginRead(buf, 0, BUF_SIZE, new AsyncCallback(ReadCallBack), networkStream);
            }
            catch (Exception ex)
            {
                // Each close sits in its own try, so one failure, or a stream that is still null,
                // does not stop the rest of the cleanup.
                try { s.Close(); } catch (Exception) { }
                try { fs.Close(); } catch (Exception) { }
                try { networkStream.Close(); } catch (Exception) { }
                // The part written so far would pass for a whole download at the next load.
                try { File.Delete(Path.Combine(Folder, ResName)); } catch (Exception) { }

                DownloadStatus st = new DownloadStatus();
                st.status = -2;
                st.error = new DownloadException("Http Download Task Exceptioin", ex);
                FireFinishEvent(st);
                finished = true;
            }
        }
    }
}
