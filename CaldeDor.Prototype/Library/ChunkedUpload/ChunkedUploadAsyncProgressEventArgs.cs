/*
 * Carries the progress of a chunked upload: bytes sent out of the total, and the current chunk out
 * of the total chunks.
 */
using System;

namespace CaldeDor.Prototype.Library.ChunkedUpload
{
    public class ChunkedUploadAsyncProgressEventArgs : EventArgs
    {
        public long BytesSent { get; internal set; }
        public long TotalBytesToSend { get; internal set; }
        public int CurrentChunk { get; internal set; }
        public int TotalChunks { get; internal set; }
    }
}
