/*
 * Carries the result text of a finished chunked upload.
 */
using System;

namespace CaldeDor.Prototype.Library.ChunkedUpload
{
    public class ChunkedUploadAsyncCompleteEventArgs : EventArgs
    { 
        public string Result { get; internal set; }
    }
}
