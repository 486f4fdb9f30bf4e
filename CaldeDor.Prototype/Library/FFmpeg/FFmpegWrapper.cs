/*
 * Runs the bundled ffmpeg.exe as a hidden child process with redirected streams, building its
 * command line from FFmpegArgumentsBuilder pieces for each tool method. The constructor first
 * makes sure the executable exists, unpacking the build that matches the OS bitness, and on XP or
 * Server 2003 runs the fix tool against it. Each tool call starts a new process and parses its
 * standard error line by line as the lines arrive. Lines before the start marker fill the start
 * details and raise OnConvertStart once; later lines raise stop or progress events. Close and
 * Dispose stop whichever process was started last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Library.FFmpeg
{
    public class FFmpegWrapper : IDisposable
    {
        #region 成员变量

        /// <summary>
        /// Holds only the most recently started process; every tool call closes the one before, and Close,
        /// IsWorking and the event handlers act on it.
        /// </summary>
        protected Process ffmpegProcess;                     // ffmpeg进程        
        private readonly string FFmpegFilePath = Application.StartupPath + "\\ThirdParty\\ffmpeg.exe";
        private readonly string FFmpegFixFilePath = Application.StartupPath + "\\ThirdParty\\FixFFmpeg.exe";
        /// <summary>
        /// The {0} placeholder is filled with "x64" or "x86" in EnsureFFmpegFileExists to pick the
        /// compressed build.
        /// </summary>
        private readonly string FFmpegGzipFilePath = Application.StartupPath + "\\ThirdParty\\{0}\\ffmpeg.exe.gz";
        /// <summary>
        /// Guards Dispose(bool) so the close step runs at most once.
        /// </summary>
        private bool disposed = false;
        #endregion

        #region 公有接口

        public bool IsWorking
        {
            // Reads the current process; false before a tool method has started one or after Close.
            get { return ffmpegProcess != null && !ffmpegProcess.HasExited; }
        }

        /// <summary>
        /// 开始转码事件
        /// </summary>
        public event EventHandler<FFmpegConvertStartEventArgs> OnConvertStart;
        /// <summary>
        /// 转码进度事件
        /// </summary>
        public event EventHandler<FFmpegConvertProgressEventArgs> OnConvertProgress;
        /// <summary>
        /// 结束转码事件
        /// </summary>
        public event EventHandler<FFmpegConvertStopEventArgs> OnConvertStop;

        #endregion

        public FFmpegWrapper()
        {
            EnsureFFmpegFileExists();
        }

        ~FFmpegWrapper()
        {
            // Passes false, so the finalizer never calls Close and never touches the process
            // object.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its body once; only the explicit Dispose() path closes the running process.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Close();
                }
                disposed = true;
            }
        }

        public void Close()
        {
            // Nothing to stop when no tool method has run yet.
            if (ffmpegProcess == null)
                return;
            if (!ffmpegProcess.HasExited)
            {
                // Sends 'q' on standard input, which ffmpeg reads as a stop request (the key its
                // "Press [q] to stop" line advertises). The async reads are then cancelled so no
                // further events fire, and the process is killed.
                ffmpegProcess.StandardInput.Write('q');
                ffmpegProcess.CancelOutputRead();
                ffmpegProcess.CancelErrorRead();
                ffmpegProcess.Kill();
            }
            // Runs whether or not the process had already exited, releasing its handles either
            // way.
            ffmpegProcess.Dispose();
            ffmpegProcess = null;
        }

        public void EnsureFFmpegFileExists()
        {
            // Decompresses only when the executable is missing, so an existing ffmpeg.exe is never
            // replaced.
            if (!File.Exists(FFmpegFilePath))
            {
                // For example, on a 64-bit OS the source is
                // StartupPath\ThirdParty\x64\ffmpeg.exe.gz, expanded to
                // StartupPath\ThirdParty\ffmpeg.exe.
                Utility.Gzip.Decompress(string.Format(FFmpegGzipFilePath, Environment.Is64BitOperatingSystem ? "x64" : "x86"), FFmpegFilePath);
            }
            if (Utility.EnvironmentFeature.GetWindowsVersion() == Utility.EnvironmentFeature.WindowsVersion.WindowsXP || 
                Utility.EnvironmentFeature.GetWindowsVersion() == Utility.EnvironmentFeature.WindowsVersion.Windows2003)
            {
                // Any failure while starting or running the fix tool is swallowed, so construction
                // continues with the unpatched executable.
                try
                {
                    using (Process FFmpegFixProcess = new Process())
                    {
                        // Paths are wrapped in quotes so a startup folder containing spaces stays
                        // one argument.
                        FFmpegFixProcess.StartInfo.FileName = "\"" + FFmpegFixFilePath + "\"";
                        FFmpegFixProcess.StartInfo.Arguments = "\"" + FFmpegFilePath + "\"";
                        FFmpegFixProcess.StartInfo.UseShellExecute = false;
                        FFmpegFixProcess.StartInfo.RedirectStandardInput = true;
                        FFmpegFixProcess.StartInfo.RedirectStandardOutput = true;
                        FFmpegFixProcess.StartInfo.RedirectStandardError = true;
                        FFmpegFixProcess.StartInfo.CreateNoWindow = true;
                        FFmpegFixProcess.Start();
                        // Blocks until the fix tool ends, so the patched file is in place before
                        // any conversion can start.
                        FFmpegFixProcess.WaitForExit();
                    }
                }
                catch
                {
                }
            }
        }

        #region Tools
        public void AudioConvert(FileInfo input, FileInfo output)
        {
            // Drops the video stream and encodes the audio as MP3 at 22050 Hz mono, overwriting
            // any existing output file.
            string args = FFmpegArgumentsBuilder.Input(input) +
                           FFmpegArgumentsBuilder.Disable(Channel.Video) +
                           FFmpegArgumentsBuilder.Audio(AudioCodec.Mp3, AudioBitRate.Default, AudioSampleRate.Hz22050, AudioChannel.Mono) +
                           FFmpegArgumentsBuilder.OverWrite(true) +
                           FFmpegArgumentsBuilder.Output(output);
            RunffmpegProcess(args);
        }

        public void Convert(FileInfo input, FileInfo output)
        {
            // Re-encodes to H.264 with the low video bit rate and AAC audio, overwriting the
            // output.
            string args = FFmpegArgumentsBuilder.Input(input) +
                           FFmpegArgumentsBuilder.Video(VideoCodec.H264, VideoBitRate.Low) +
                           FFmpegArgumentsBuilder.Audio(AudioCodec.Aac, AudioBitRate.Default) +
                           FFmpegArgumentsBuilder.OverWrite(true) +
                           FFmpegArgumentsBuilder.Output(output);
            RunffmpegProcess(args);
        }

        public void Convert(FileInfo input, FileInfo output, TimeSpan BeginTime)
        {
            // Seek comes before Input, so ffmpeg applies the start time to the input. This
            // overload also uses the default video bit rate, not the low one.
            string args = FFmpegArgumentsBuilder.Seek(BeginTime) +
                           FFmpegArgumentsBuilder.Input(input) +
                           FFmpegArgumentsBuilder.Video(VideoCodec.H264, VideoBitRate.Default) +
                           FFmpegArgumentsBuilder.Audio(AudioCodec.Aac, AudioBitRate.Default) +
                           FFmpegArgumentsBuilder.OverWrite(true) +
                           FFmpegArgumentsBuilder.Output(output);
            RunffmpegProcess(args);
        }

        /// <summary>
        /// 合并视频
        /// </summary>
        /// <param name="inputList">合并输入</param>
        /// <param name="outputPath">输出目录</param>
        public void Combine(List<FileInfo> inputList, FileInfo outputPath)
        {
            // Both codecs are Copy, so the clips are joined without re-encoding and the output
            // keeps the inputs' stream formats.
            string args = FFmpegArgumentsBuilder.InputConcat(inputList) +
                          FFmpegArgumentsBuilder.Video(VideoCodec.Copy) +
                          FFmpegArgumentsBuilder.Audio(AudioCodec.Copy) +
                          FFmpegArgumentsBuilder.OverWrite(true) +
                          FFmpegArgumentsBuilder.Output(outputPath);
            RunffmpegProcess(args);
        }
        #endregion

        /// <summary>
        /// Returns as soon as reading starts without waiting for exit; all results arrive through
        /// the three events.
        /// </summary>
        private void RunffmpegProcess(string args)
        {
            ProcessStartInfo StartInfo = new ProcessStartInfo()
            {
                FileName = FFmpegFilePath,
                Arguments = args,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            Close();
            ffmpegProcess = Process.Start(StartInfo);            

            // These locals are captured by the handler below and keep their values across line
            // callbacks for this one run only.
            bool started = false;                                          // 标志位
            bool inputFlag = false;
            bool outputFlag = false;
            FFmpegConvertStartEventArgs convertStartEventArgs = new FFmpegConvertStartEventArgs();
            FFmpegConvertStopEventArgs convertStopEventArgs = new FFmpegConvertStopEventArgs();
            // Stays zero unless a duration line is parsed, and that zero then reaches every
            // progress event.
            TimeSpan totalDuration = new TimeSpan();
            ffmpegProcess.ErrorDataReceived += (sender, e) =>
            {
                // A null line marks the end of the error stream.
                if (e.Data == null)
                    return;
                FFmpegConvertProgressEventArgs convertProgressEventArgs;

                #region 开始
                if (!started)
                {
                    // Each flag latches true once its marker line is seen and is not re-tested
                    // after that.
                    if (!inputFlag)
                        inputFlag = RegexEngine.ConvertStartRegex[ConvertStartEnum.InputFlag].Match(e.Data).Success;    // Input(0.45-0.50%)
                    if (!outputFlag)
                        outputFlag = RegexEngine.ConvertStartRegex[ConvertStartEnum.OutputFlag].Match(e.Data).Success;  // Output #0, mp4, to 'd:\tbktest\test\3419.mp4':

                    if (inputFlag)
                    {
                        Match MatchDuration = RegexEngine.ConvertStartRegex[ConvertStartEnum.Duration].Match(e.Data);
                        if (MatchDuration.Success)                                           // Duration: 00:11:58.94, start: 0.042000, bitrate: 1898 kb/s
                        {
                            // For example, "00:11:58.94" parses to 11 minutes 58.94 seconds; if
                            // parsing fails, totalDuration is left at zero.
                            TimeSpan.TryParse(MatchDuration.Groups["duration"].Value, out totalDuration);
                        }
                        Match MatchVideoData = RegexEngine.ConvertStartRegex[ConvertStartEnum.Video].Match(e.Data);
                        if (MatchVideoData.Success)                                          // Stream #0:0: Video: rv40(000000D4), yuv420p, 640x480, 1607 kb/s, 29.92 fps, 29.92 tbr, 1k tbn, 1k tbc
                        {
                            // The "input" tag tells the parser to fill the input side of the start
                            // details.
                            RegexEngine.ParseVideoData(MatchVideoData.Groups["video"].Value, "input", ref convertStartEventArgs);
                        }
                        Match MatchAudioData = RegexEngine.ConvertStartRegex[ConvertStartEnum.Audio].Match(e.Data);
                        if (MatchAudioData.Success)                                          // Stream #0:1: Audio: rv40, 8000 Hz, mono, fltp, 291 kb/s
                        {
                            RegexEngine.ParseAudioData(MatchAudioData.Groups["audio"].Value, "input", ref convertStartEventArgs);
                        }
                    }

                    if (outputFlag)
                    {
                        inputFlag = false;                                                   //当outputFlag为True的时候inputFlag必为True，所以需要设为False，防止再次进入input循环中
                        Match MatchVideoData = RegexEngine.ConvertStartRegex[ConvertStartEnum.Video].Match(e.Data);
                        if (MatchVideoData.Success)                                          // Stream #0:0: Video: mpeg4 (FMP4 / 0x34504D46), yuv420p, 640x368, q=2-31, 1000 kb/s, 29.92 fps, 29.92 tbr, 14k tbn, 29.92 tbc
                        {
                            // The same video and audio patterns are reused here, with the "output"
                            // tag sending results to the output side.
                            RegexEngine.ParseVideoData(MatchVideoData.Groups["video"].Value, "output", ref convertStartEventArgs);
                        }
                        Match MatchAudioData = RegexEngine.ConvertStartRegex[ConvertStartEnum.Audio].Match(e.Data);
                        if (MatchAudioData.Success)                                          // Stream #0:1: Audio: acc
                        {
                            RegexEngine.ParseAudioData(MatchAudioData.Groups["audio"].Value, "output", ref convertStartEventArgs);
                        }
                    }

                    Match MatchStartFlag = RegexEngine.ConvertStartRegex[ConvertStartEnum.StartFlag].Match(e.Data);
                    if (MatchStartFlag.Success)                                              // size=       0kB time=00:00:00.00 ...: the first status line, after "Output #0"
                    {
                        if (OnConvertStart != null)
                        {
                            OnConvertStart(this, convertStartEventArgs);
                        }
                        // From here on every line skips this block and goes to the stop and
                        // progress checks.
                        started = true;
                    }
                    // Returns so header lines are never tested as stop or progress lines.
                    return;
                }
                #endregion

                #region 停止
                // Stop is checked before progress, so a line that passes the stop test never
                // raises a progress event.
                if (RegexEngine.IsConvertStopData(e.Data))
                {
                    if (OnConvertStop != null)
                    {
                        OnConvertStop(this, convertStopEventArgs);
                    }
                    return;
                }
                #endregion

                #region 进度
                if (RegexEngine.IsConvertProgressData(e.Data, out convertProgressEventArgs))
                {
                    convertProgressEventArgs.TotalDuration = totalDuration;
                    // Clamps overshoot: with a total of 00:11:58.94 and a reported 00:12:00,
                    // processed becomes 00:11:58.94, so processed never exceeds total. When total
                    // is zero, any positive processed time is clamped to zero.
                    if (convertProgressEventArgs.TotalDuration.TotalMilliseconds < convertProgressEventArgs.ProcessedDuration.TotalMilliseconds)
                    {
                        convertProgressEventArgs.ProcessedDuration = convertProgressEventArgs.TotalDuration;
                    }
                    if (OnConvertProgress != null)
                    {
                        OnConvertProgress(this, convertProgressEventArgs);
                    }
                }
                #endregion

            };
            // Reading starts only after the handler is attached, so early header lines reach it.
            // Standard output is read too, even though no handler is attached to it.
            ffmpegProcess.BeginErrorReadLine();
            ffmpegProcess.BeginOutputReadLine();
        }

    }
}
