/*
 * Recognises lines of the converter's console output with fixed patterns and turns them into event
 * data. ConvertStartRegex finds the duration, the input and output section headers and each video
 * or audio stream line. ParseVideoData and ParseAudioData then pull codec, resolution, frame rate,
 * sample rate and bit rate from one such stream line into whichever half of a shared start event
 * object the caller names. IsConvertProgressData recognises a status line and builds a progress
 * object from its time field, and IsConvertStopData spots the closing size summary. Nothing here
 * holds state beyond the shared pattern tables.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Library.FFmpeg
{
    internal static class RegexEngine
    {
        /// <summary>
        /// Matches the closing summary line that lists kB totals for video, audio, subtitle, other
        /// streams and global headers; all five must appear in this order with exactly this
        /// spacing.
        /// </summary>
        public static readonly Dictionary<ConvertStopEnum, Regex> ConvertStopRegex = new Dictionary<ConvertStopEnum, Regex>()
        {
            { ConvertStopEnum.StopFlag, new Regex(@"video:[0-9]+kB audio:[0-9]+kB subtitle:[0-9]+kB other streams:[0-9]+kB global headers:[0-9]+kB") }
        };
        /// <summary>
        /// The stream patterns capture the rest of a line such as 'Stream #0:0(und): Video: h264
        /// ...', with the bracketed tag optional, and the Parse methods run the field patterns on
        /// that captured line. Duration takes everything up to the first comma, so 'Duration:
        /// 00:01:02.03, start: 0.0' yields '00:01:02.03'. Resolution only matches a 'WxH' that
        /// follows a comma and whitespace.
        /// </summary>
        public static readonly Dictionary<ConvertStartEnum, Regex> ConvertStartRegex = new Dictionary<ConvertStartEnum, Regex>()
        {
            { ConvertStartEnum.Duration, new Regex(@"Duration: (?<duration>[^,]*), ") },
            { ConvertStartEnum.InputFlag, new Regex(@"Input\s*#[0-9]*,") },
            { ConvertStartEnum.OutputFlag, new Regex(@"Output\s*#[0-9]*,") },

            { ConvertStartEnum.Video, new Regex(@"(?<video>Stream\s*#[0-9]*:[0-9]*\(?[^\)]*?\)?: Video:.*)") },
            { ConvertStartEnum.VideoCodec, new Regex(@"Video:\s*(?<videoCodec>[^\s,]+)\s*") },
            { ConvertStartEnum.VideoResolution, new Regex(@"(?<=,\s*)(?<videoResolution>[0-9]+x[0-9]+)") },
            { ConvertStartEnum.VideoFps, new Regex(@"(?<videoFps>[0-9\.]*)\s*fps") },
            { ConvertStartEnum.VideoBitRate, new Regex(@"(?<videoBitRate>[0-9]*)\s*kb/s") },

            { ConvertStartEnum.Audio, new Regex(@"(?<audio>Stream\s*#[0-9]*:[0-9]*\(?[^\)]*?\)?: Audio:.*)") },
            { ConvertStartEnum.AudioCodec, new Regex(@"Audio:\s*(?<audioCodec>[^\s,]+)\s*") },
            { ConvertStartEnum.AudioSampleRate, new Regex(@"(?<audioSampleRate>[0-9\.]*)\s*Hz") },
            { ConvertStartEnum.AudioBitRate, new Regex(@"(?<audioBitRate>[0-9]*)\s*kb/s") },
           
            { ConvertStartEnum.StartFlag, new Regex(@"size=\s*[0-9]*kB time=") }
        };
        /// <summary>
        /// Status-line patterns; because they are not anchored, the Size pattern also matches
        /// inside 'Lsize=' on the final status line.
        /// </summary>
        public static Dictionary<ConvertProgressEnum, Regex> ConvertProgressRegex = new Dictionary<ConvertProgressEnum, Regex>
        {
            // frame=    0 fps=0.0 q=0.0 size=       0kB time=00:00:00.00 bitrate=  25.9kbits/s frame=    0 fps=0.0 q=-1.0 size=       0kB time=00:00:01.10 bitrate= 350.7kbits/s speed=1.62x 
            // frame=  147 fps=140 q=-1.0 Lsize=    1373kB time=00:00:06.11 bitrate=1838.3kbits/s speed=5.84x 
            // frame=  293 fps=139 q=-1.0 Lsize=    3161kB time=00:00:12.21 bitrate=2121.3kbits/s speed=5.81x 
            { ConvertProgressEnum.Frame, new Regex(@"frame=\s*[0-9]*") },
            { ConvertProgressEnum.Fps, new Regex(@"fps=\s*[0-9]*\.?[0-9]*") },
            { ConvertProgressEnum.Size, new Regex(@"size=\s*[0-9]*kB") },
            { ConvertProgressEnum.Time, new Regex(@"time=\s*(?<time>[^ ]*)") },
            { ConvertProgressEnum.Bitrate, new Regex(@"bitrate=\s*[0-9]*\.?[0-9]*kbits/s") }
        };

        /// <summary>
        /// Fills the four video fields of eventArgs from one stream line. Only the exact string
        /// "input" selects the Input fields; any other value, null included, writes the Output
        /// fields. A field that does not match gets a fixed placeholder, for example "NaNxNaN" for
        /// the resolution. For '..., 1280x720, 1205 kb/s, 25 fps' the results are '1280x720',
        /// '1205' and '25', the bit rate coming from the first 'kb/s' in the line.
        /// </summary>
        public static void ParseVideoData(string videoData, string inputOrOutput, ref FFmpegConvertStartEventArgs eventArgs)
        {
            Match mc = ConvertStartRegex[ConvertStartEnum.VideoCodec].Match(videoData);
            Match mr = ConvertStartRegex[ConvertStartEnum.VideoResolution].Match(videoData);
            Match mf = ConvertStartRegex[ConvertStartEnum.VideoFps].Match(videoData);
            Match mb = ConvertStartRegex[ConvertStartEnum.VideoBitRate].Match(videoData);

            if (inputOrOutput == "input")
            {
                eventArgs.InputVideoCodec = mc.Success ? mc.Groups["videoCodec"].Value : "未知";
                eventArgs.InputVideoResolution = mr.Success ? mr.Groups["videoResolution"].Value : "NaNxNaN";
                eventArgs.InputVideoFps = mf.Success ? mf.Groups["videoFps"].Value : "NaN";
                eventArgs.InputVideoBitRate = mb.Success ? mb.Groups["videoBitRate"].Value : "NaN";
            }
            else
            {
                eventArgs.OutputVideoCodec = mc.Success ? mc.Groups["videoCodec"].Value : "未知";
                eventArgs.OutputVideoResolution = mr.Success ? mr.Groups["videoResolution"].Value : "NaNxNaN";
                eventArgs.OutputVideoFps = mf.Success ? mf.Groups["videoFps"].Value : "NaN";
                eventArgs.OutputVideoBitRate = mb.Success ? mb.Groups["videoBitRate"].Value : "NaN";
            }
        }

        /// <summary>
        /// Audio counterpart of ParseVideoData, with the same input/output selection and
        /// placeholders; '..., 44100 Hz, stereo, fltp, 128 kb/s' yields sample rate '44100' and bit
        /// rate '128'.
        /// </summary>
        public static void ParseAudioData(string audioData, string inputOrOutput, ref FFmpegConvertStartEventArgs eventArgs)
        {
            Match mc = ConvertStartRegex[ConvertStartEnum.AudioCodec].Match(audioData);
            Match ms = ConvertStartRegex[ConvertStartEnum.AudioSampleRate].Match(audioData);
            Match mb = ConvertStartRegex[ConvertStartEnum.AudioBitRate].Match(audioData);

            if (inputOrOutput == "input")
            {
                eventArgs.InputAudioCodec = mc.Success ? mc.Groups["audioCodec"].Value : "未知";
                eventArgs.InputAudioSampleRate = ms.Success ? ms.Groups["audioSampleRate"].Value : "NaN";
                eventArgs.InputAudioBitRate = mb.Success ? mb.Groups["audioBitRate"].Value : "NaN";
            }
            else
            {
                eventArgs.OutputAudioCodec = mc.Success ? mc.Groups["audioCodec"].Value : "未知";
                eventArgs.OutputAudioSampleRate = ms.Success ? ms.Groups["audioSampleRate"].Value : "NaN";
                eventArgs.OutputAudioBitRate = mb.Success ? mb.Groups["audioBitRate"].Value : "NaN";
            }
        }

        /// <summary>
        /// Treats data as a status line only when size, time and bitrate all match (audio-only
        /// lines have no frame or fps); otherwise eventArgs stays null and false is returned. Only
        /// the time field is kept: 'time=00:00:06.11' parses to 6.11 seconds of processed duration,
        /// and text that does not parse leaves TimeSpan.Zero. TotalDuration is always set to zero
        /// here.
        /// </summary>
        public static bool IsConvertProgressData(string data, out FFmpegConvertProgressEventArgs eventArgs)
        {
            eventArgs = null;

            Match ms = ConvertProgressRegex[ConvertProgressEnum.Size].Match(data);
            Match mt = ConvertProgressRegex[ConvertProgressEnum.Time].Match(data);
            Match mb = ConvertProgressRegex[ConvertProgressEnum.Bitrate].Match(data);

            if (ms.Success && mt.Success && mb.Success)
            {
                TimeSpan processedDuration;
                TimeSpan.TryParse(mt.Groups["time"].Value, out processedDuration);
                eventArgs = new FFmpegConvertProgressEventArgs()
                {
                    ProcessedDuration = processedDuration,
                    TotalDuration = TimeSpan.Zero,
                };
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the closing size summary appears anywhere in data.
        /// </summary>
        public static bool IsConvertStopData(string data)
        {
            Match ms = ConvertStopRegex[ConvertStopEnum.StopFlag].Match(data);
            return ms.Success;
        }
    }
}
