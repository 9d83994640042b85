/*
 * Fetches HTTP resources either all at once, into a byte array or a string, or in the background
 * into a caller-supplied stream tracked by a DownloadInfo. The one-shot readers share
 * ReadResponseBytes, which buffers the whole body in memory. The background path runs _bgdownload
 * through a delegate's BeginInvoke. It can resume from the stream's current length with a Range
 * request, copies the body in readlen-sized chunks, keeps the DownloadInfo counters and status up
 * to date, raises progressChanged per chunk and raises downloadFinished at most once per run. A
 * stop flag on the item, read under its _stoplock between chunks, ends a run early.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Proxy;
using System.Net.NetworkInformation;
using System.Net.Cache;
using System.Timers;
using System_Extension_Library.System;
using System_Extension_Library.System.Net.Download;

namespace System.Net.Download
{
    public static class DownloadEx
    {
        /// <summary>
        /// routeTime is in milliseconds and covers creating the request through reading the last
        /// body byte; closing the response is not included.
        /// </summary>
        public static byte[] ReadAllBytes(string url, out Double routeTime)
        {
            DateTime totalBegin = DateTime.Now;
            WebRequest request = WebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            byte[] bytes = ReadResponseBytes(response);
            routeTime = (DateTime.Now - totalBegin).TotalMilliseconds;
            response.Close();
            return bytes;
        }

        public static byte[] ReadAllBytes(string url)
        {
            WebRequest request = WebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            byte[] bytes = ReadResponseBytes(response);
            response.Close();
            return bytes;
        }

        /// <summary>
        /// Holds the entire body in memory. The response stream is not closed here; the callers
        /// release it when they close the response.
        /// </summary>
        private static byte[] ReadResponseBytes(HttpWebResponse response)
        {
            Stream s = response.GetResponseStream();
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Decodes with the given encoding only, so a charset the server declares is not consulted;
        /// routeTime includes the decoding as well as the transfer.
        /// </summary>
        public static String ReadAllText(string url, Encoding encoding, out Double routeTime)
        {
            DateTime totalBegin = DateTime.Now;
            WebRequest request = WebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            String text = encoding.GetString(ReadResponseBytes(response));
            routeTime = (DateTime.Now - totalBegin).TotalMilliseconds;
            response.Close();
            return text;
        }

        public static String ReadAllText(string url, Encoding encoding)
        {
            WebRequest request = WebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            String text = encoding.GetString(ReadResponseBytes(response));
            response.Close();
            return text;
        }

        /// <summary>
        /// Runs one download attempt for item on a background thread; continuous turns on resume,
        /// so a stream that already holds bytes gets only the rest requested. The stop, completion
        /// and error exits each stop the timeout watcher and record status, stop time and
        /// accumulated time.
        /// </summary>
        private static void _bgdownload(DownloadInfo item, Boolean continuous, DownloadCallback downloadFinished, DownloadCallback progressChanged)
        {
            Int32 readlen = item._readlen;
            Stream totalsr = item._stream;
            item._dcount++;
            Proxy.Proxy proxy = item._proxy;
            item._status = DownloadState.Downloading;
            item._begintime = DateTime.Now;
            item._timeoutWatcher.Start();

            HttpWebRequest request;
            HttpWebResponse response = null;
            Stream recvstream = null;
            Int32 len = 0;

            try
            {
                // Stores the negated interface byte counter so that adding the counter again after
                // the transfer leaves the bytes received during the download, e.g. -5000 then
                // +12000 gives 7000. A failing read only marks that figure unusable.
                item._envbytes = -NetworkInterfaceExtension.TotalBytesReceived;
                item._envfail = false;
            }
            catch
            {
                item._envfail = true;
            }

            try
            {
                request = (HttpWebRequest)WebRequest.Create(item.RequestURL);
                if (proxy != null)
                {
                    request.Proxy = (IWebProxy)proxy;
                }
                if (continuous)
                {
                    if (totalsr.Length != 0)
                    {
                        // The stream length becomes both the starting offset and the bytes already
                        // finished, and the Range header asks for everything from there on, e.g.
                        // 4096 bytes present requests bytes 4096 onward.
                        item._beginlen = item._finishlen = (Int32)totalsr.Length;
                        request.AddRange((Int32)totalsr.Length);
                    }
                    else
                    {
                        item._beginlen = item._finishlen = 0;
                    }
                }
                else
                {
                    item._beginlen = item._finishlen = 0;
                }
                DateTime begin = DateTime.Now;
                item._response = response = (HttpWebResponse)request.GetResponse();
                if (item._beginlen != 0 && response.StatusCode != HttpStatusCode.PartialContent)
                {
                    // The server ignored the range and sends the whole body, which replaces the
                    // bytes already in the stream.
                    totalsr.SetLength(0);
                    item._beginlen = item._finishlen = 0;
                }
                // _restime is the time until the response headers arrived; begin is set again
                // before the body is read, so body transfer is not in it.
                item._restime = (Int32)(DateTime.Now - begin).TotalMilliseconds;
                if (progressChanged != null)
                {
                    progressChanged(item);
                }
                //get the lenth of the object to be download
                recvstream = response.GetResponseStream();
                BinaryReader recv = new BinaryReader(recvstream);
                // ContentLength is -1 when the server sends no length, so both unknown-length and
                // empty bodies end the run through the catch block as an error.
                len = (Int32)response.ContentLength;
                if (len <= 0)
                {
                    throw new WebException(DownloadResources.ERR_DownloadEx_EmptyContent);
                }
                // A non-positive chunk size reads the whole body as one chunk.
                if (readlen <= 0)
                {
                    readlen = len;
                }
                item._len = item._finishlen + len;
                item._timeoutWatcher.Reset();
                item._begintime = DateTime.Now;
                begin = DateTime.Now;
                Int32 i = 0;
                // Whole chunks are copied here and any shorter tail after the loop, e.g. len 10000
                // with readlen 4096 writes two chunks and leaves 1808 for the tail;
                // progressChanged fires per whole chunk, not for the tail.
                while (len >= readlen)
                {
                    len -= readlen;
                    totalsr.Write(recv.ReadBytes(readlen), 0, readlen);
                    item._finishlen += readlen;
                    // The stop flag is checked only between chunks, so a stop request takes effect
                    // only after the current chunk has been read and written.
                    lock (item._stoplock)
                    {
                        if (item._stop)
                        {
                            item._timeoutWatcher.Stop();
                            item._status = DownloadState.TimeoutOrStopped;
                            item._stoptime = DateTime.Now;
                            if (response != null)
                            {
                                response.Close();
                            }
                            if (recvstream != null)
                            {
                                recvstream.Close();
                            }
                            item._totaltime += item.LastDownloadTime;
                            if (!item._callbackcalled)
                            {
                                item._callbackcalled = true;
                                if (downloadFinished != null)
                                {
                                    downloadFinished(item);
                                }
                            }
                            return;
                        }
                    }
                    item._timeoutWatcher.Reset();
                    // Every fifth chunk, speed is the bytes of those five chunks over the
                    // milliseconds they took, e.g. 5 × 4096 bytes in 20 ms gives 1024 bytes per
                    // millisecond.
                    if (++i % 5 == 0)
                    {
                        item._speed = (readlen * 5) / (DateTime.Now - begin).TotalMilliseconds;
                        begin = DateTime.Now;
                    }

                    if (progressChanged != null)
                    {
                        progressChanged(item);
                    }
                }
                if (len != 0)
                {
                    item._finishlen += len;
                    totalsr.Write(recv.ReadBytes(len), 0, len);
                }
                item._timeoutWatcher.Stop();
                if (!item._envfail)
                {
                    try
                    {
                        item._envbytes += NetworkInterfaceExtension.TotalBytesReceived;
                    }
                    catch
                    {
                        item._envfail = true;
                    }
                }
                response.Close();
                recvstream.Close();
                totalsr.Flush();
                item._status = DownloadState.Completed;
                item._stoptime = DateTime.Now;
                item._totaltime += item.LastDownloadTime;
                // _callbackcalled is checked and set under _stoplock on the stop, completion and
                // error paths alike, which keeps downloadFinished from firing twice in one run.
                lock (item._stoplock)
                {
                    if (!item._callbackcalled)
                    {
                        item._callbackcalled = true;
                        if (downloadFinished != null)
                        {
                            downloadFinished(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // HTTP error statuses thrown by GetResponse and the empty-content case land here
                // too; the exception is kept on the item for the callback to inspect.
                item._timeoutWatcher.Stop();
                item._exp = e;
                if (response != null)
                {
                    response.Close();
                }
                if (recvstream != null)
                {
                    recvstream.Close();
                }
                item._status = DownloadState.Error;
                item._stoptime = DateTime.Now;
                item._totaltime += item.LastDownloadTime;
                lock (item._stoplock)
                {
                    if (!item._callbackcalled)
                    {
                        item._callbackcalled = true;
                        if (downloadFinished != null)
                        {
                            downloadFinished(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restarts an existing item, always in resume mode, so its stream's current length decides
        /// where the transfer continues; clearing _stop and _callbackcalled lets a stopped or
        /// finished item run and report again.
        /// </summary>
        public static void BeginDownload(DownloadInfo item, DownloadCallback downloadFinished, DownloadCallback progressChanged = null)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new InvalidOperationException(GeneralResources.ERR_NetworkNotAvailable);
            }
            item._callback = downloadFinished;
            item._stop = item._callbackcalled = false;
            Action bgChunkedLoad = () =>
                {
                    _bgdownload(item, true, downloadFinished, progressChanged);
                };
            bgChunkedLoad.BeginInvoke(null, null);
        }

        /// <summary>
        /// Creates the DownloadInfo and starts the transfer in the background, returning the item
        /// at once so the caller can track it. Unlike the other overload, a missing network raises
        /// a plain Exception.
        /// </summary>
        public static DownloadInfo BeginDownload(string url, Stream stream, Int32 readlen, bool continuous, Proxy.Proxy proxy, int timeout, DownloadCallback downloadFinished, DownloadCallback progressChanged)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception(GeneralResources.ERR_NetworkNotAvailable);
            }
            Action bgChunkedLoad = null;
            DownloadInfo item = new DownloadInfo(url, proxy, stream, readlen, timeout, downloadFinished);
            bgChunkedLoad = () =>
            {
                _bgdownload(item, continuous, downloadFinished, progressChanged);
            };
            bgChunkedLoad.BeginInvoke(null, null);
            return item;
        }
    }
}
