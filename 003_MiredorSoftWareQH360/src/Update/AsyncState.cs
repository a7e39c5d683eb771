/*
 * Carries the state shared by a download loop and its asynchronous read callback: the HTTP source
 * stream, the file target stream, the read buffer and its size, and two events.
 */
using System.IO;
using System.Threading;

namespace Miredor.SoftWare.QH360.Update
{
    public class AsyncState
    {
        private Stream httpStream;
        public Stream HttpStream
        {
            get { return httpStream; }
            set { httpStream = value; }
        }

        private Stream fileStream;
        public Stream FileStream
        {
            get { return fileStream; }
            set { fileStream = value; }
        }

        private byte[] buffer;

        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        private int bufferSize;

        public int BufferSize
        {
            get { return bufferSize; }
            set { bufferSize = value; }
        }

        private int readBuffer;

        public int ReadBuffer
        {
            get { return readBuffer; }
            set { readBuffer = value; }
        }

        /// <summary>
        /// Set once reading ends, either at the end of the stream or when a read or write fails.
        /// </summary>
        private AutoResetEvent completeHandle;

        public AutoResetEvent CompleteHandle
        {
            get { return completeHandle; }
            set { completeHandle = value; }
        }

        /// <summary>
        /// Set on each completed read so the waiting thread restarts its timeout.
        /// </summary>
        private AutoResetEvent readHandle;

        public AutoResetEvent ReadHandle
        {
            get { return readHandle; }
            set { readHandle = value; }
        }
    }
}
