using System;
using System.Linq;
using System.IO.Compression;

namespace System.IO
{
    /// <summary>
    /// Describes current asynchronous stream operation state.  This class is intend to be used 
    /// in classes like WebDownload
    /// </summary>
    public class AsyncStreamOperationState
    {
        /// <summary>
        /// The stream and buffer are held as given, so the caller keeps ownership and must not
        /// reuse the buffer while an operation is pending.
        /// </summary>
        private Stream m_fs;
        private byte[] m_buf;

        /// <summary>
        /// Internal so only code in this assembly builds the state that travels through an
        /// asynchronous read.
        /// </summary>
        internal AsyncStreamOperationState(Stream stream, byte[] buffer)
        {
            this.m_fs = stream;
            this.m_buf = buffer;
        }

        /// <summary>
        /// Gets the network stream used for receiving the response from the Internet resource.
        /// </summary>
        public Stream FileStream { get { return this.m_fs; } }

        /// <summary>
        /// Returns bytes read from current held stream.
        /// </summary>
        public byte[] Buffer { get { return this.m_buf; } }
    }
}
