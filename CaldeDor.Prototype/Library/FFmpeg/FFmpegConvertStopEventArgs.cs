/*
 * Marks the end of a conversion; it carries no data.
 */
using System;

namespace CaldeDor.Prototype.Library.FFmpeg
{
    public class FFmpegConvertStopEventArgs : EventArgs
    {
    }
}
