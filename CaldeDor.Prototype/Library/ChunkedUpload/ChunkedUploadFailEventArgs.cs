/*
 * Carries the exception message of a failed chunked upload.
 */
using System;

namespace CaldeDor.Prototype.Library.ChunkedUpload
{
    public class ChunkedUploadFailEventArgs : EventArgs
    {
        public string ExceptionMessage { get; internal set; }
    }
}
