/*
 * Builds the pieces of an ffmpeg command line. Each method returns one option group followed by a
 * space, so FFmpegWrapper joins the pieces by plain concatenation; Output comes last. The bit rate
 * and sample rate enums hold ffmpeg's own numbers (VideoBitRate.Low = 600 gives "-b:v 600k"), and
 * AudioSampleRate.Default writes nothing, so the input's rate is kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CaldeDor.Prototype.Library.FFmpeg
{
    public static class FFmpegArgumentsBuilder
    {
        /// <summary>
        /// 输入文件
        /// </summary>
        public static string Input(FileInfo input)
        {
            return string.Format("-i \"{0}\" ", input.FullName);
        }

        /// <summary>
        /// 合并输入：写出concat列表文件，按顺序拼接各输入
        /// </summary>
        public static string InputConcat(List<FileInfo> inputList)
        {
            string listFilePath = Path.GetTempFileName();
            List<string> lines = new List<string>();
            foreach (FileInfo input in inputList)
            {
                lines.Add("file '" + input.FullName.Replace("'", "'\\''") + "'");
            }
            File.WriteAllLines(listFilePath, lines);
            return string.Format("-f concat -safe 0 -i \"{0}\" ", listFilePath);
        }

        /// <summary>
        /// 开始时间，放在Input之前
        /// </summary>
        public static string Seek(TimeSpan beginTime)
        {
            return string.Format(CultureInfo.InvariantCulture, "-ss {0:0.###} ", beginTime.TotalSeconds);
        }

        /// <summary>
        /// 禁用通道
        /// </summary>
        public static string Disable(Channel channel)
        {
            switch (channel)
            {
                case Channel.Video:
                    return "-vn ";
                case Channel.Audio:
                    return "-an ";
                default:
                    return "-vn -an ";
            }
        }

        public static string Video(VideoCodec codec)
        {
            return codec == VideoCodec.H264 ? "-c:v libx264 " : "-c:v copy ";
        }

        public static string Video(VideoCodec codec, VideoBitRate bitRate)
        {
            return Video(codec) + string.Format("-b:v {0}k ", (int)bitRate);
        }

        public static string Audio(AudioCodec codec)
        {
            switch (codec)
            {
                case AudioCodec.Aac:
                    return "-c:a aac ";
                case AudioCodec.Mp3:
                    return "-c:a libmp3lame ";
                default:
                    return "-c:a copy ";
            }
        }

        public static string Audio(AudioCodec codec, AudioBitRate bitRate)
        {
            return Audio(codec) + string.Format("-b:a {0}k ", (int)bitRate);
        }

        public static string Audio(AudioCodec codec, AudioBitRate bitRate, AudioSampleRate sampleRate, AudioChannel channel)
        {
            string args = Audio(codec, bitRate);
            if (sampleRate != AudioSampleRate.Default)
            {
                args += string.Format("-ar {0} ", (int)sampleRate);
            }
            return args + string.Format("-ac {0} ", (int)channel);
        }

        /// <summary>
        /// 是否覆盖已存在的输出文件
        /// </summary>
        public static string OverWrite(bool overWrite)
        {
            return overWrite ? "-y " : "-n ";
        }

        /// <summary>
        /// 输出文件
        /// </summary>
        public static string Output(FileInfo output)
        {
            return string.Format("\"{0}\"", output.FullName);
        }
    }
}
