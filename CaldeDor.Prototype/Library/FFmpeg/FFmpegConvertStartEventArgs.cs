/*
 * Carries the stream details ffmpeg prints before converting: codec, resolution, frame rate and bit
 * rate of the video, and codec, sample rate and bit rate of the audio, for the input and the output.
 */
using System;

namespace CaldeDor.Prototype.Library.FFmpeg
{
    public class FFmpegConvertStartEventArgs : EventArgs
    {
        public string InputVideoCodec { get; internal set; }
        public string InputVideoResolution { get; internal set; }
        public string InputVideoFps { get; internal set; }
        public string InputVideoBitRate { get; internal set; }
        public string InputAudioCodec { get; internal set; }
        public string InputAudioSampleRate { get; internal set; }
        public string InputAudioBitRate { get; internal set; }
        public string OutputVideoCodec { get; internal set; }
        public string OutputVideoResolution { get; internal set; }
        public string OutputVideoFps { get; internal set; }
        public string OutputVideoBitRate { get; internal set; }
        public string OutputAudioCodec { get; internal set; }
        public string OutputAudioSampleRate { get; internal set; }
        public string OutputAudioBitRate { get; internal set; }
    }
}
