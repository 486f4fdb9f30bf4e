/*
 * Carries the progress of a conversion: the time processed so far out of the input's duration.
 */
using System;

namespace CaldeDor.Prototype.Library.FFmpeg
{
    public class FFmpegConvertProgressEventArgs : EventArgs
    {
        public TimeSpan ProcessedDuration { get; internal set; }
        public TimeSpan TotalDuration { get; internal set; }
    }
}
