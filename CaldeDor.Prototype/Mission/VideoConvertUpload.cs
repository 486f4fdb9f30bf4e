/*
 * Checks the configured source path and upload address, then shows itself as a modal dialog over
 * the current foreground window. Loading the dialog starts an FFmpeg conversion to an MP4 in a
 * cache folder. When conversion stops and the output file is available, a chunked upload of that
 * file begins. Both stages report progress through callbacks, which are marshalled to the UI
 * thread with Invoke. The result goes to OnMissionComplete as a validation or internal error, a
 * cancellation, or the server's upload reply.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CaldeDor.Prototype.Utility;
using CaldeDor.Prototype.Library.FFmpeg;
using CaldeDor.Prototype.Library.ChunkedUpload;

#endregion

namespace CaldeDor.Prototype.Mission
{
    public partial class VideoConvertUpload : Form, IMission
    {
        #region Members

        /// <summary>
        /// Created in VideoConvert when the dialog loads. Until then it is null, which the closing
        /// handler checks before using it.
        /// </summary>
        FFmpegWrapper ffmpegWrapper;
        /// <summary>
        /// Created only after conversion has stopped and the output file is available, so it stays
        /// null if the dialog closes during conversion.
        /// </summary>
        ChunkedUploader chunkedUpload;

        string inputFilePath;
        /// <summary>
        /// Built as the temp folder plus the source file name with an .mp4 extension, so "clip.avi"
        /// becomes "&lt;tempFolder&gt;clip.mp4". Both the upload and the reported fileSize read
        /// this path.
        /// </summary>
        string outputFilePath;

        #endregion

        #region Properties

        public string FilePath { get; set; }

        public string UploadUrl { get; set; }

        public string UploadToken { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Starts with an empty delegate, so the event can be raised without a null check even when
        /// nothing is subscribed.
        /// </summary>
        public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = delegate { };

        #endregion

        #region Constructors

        public VideoConvertUpload()
        {
            InitializeComponent();

            FilePath = String.Empty;
            UploadUrl = String.Empty;
            UploadToken = String.Empty;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true only when FilePath is not blank and UploadUrl is a well-formed absolute
        /// URI. UploadToken is not checked.
        /// </summary>
        public bool MissionCheckParam()
        {
            if (String.IsNullOrWhiteSpace(FilePath))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(UploadUrl) || !Uri.IsWellFormedUriString(UploadUrl, UriKind.Absolute))
            {
                return false;
            }

            return true;
        }

        public void MissionStart()
        {
            try
            {
                // Each failed check reports an error and returns before the dialog is shown, so no
                // conversion is started.
                if (!MissionCheckParam())
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs() { Status = MissionStatus.Error, Data = new JObject(new JProperty("message", MissionMessage.EssentialParamNullOrEmpty)) });
                    return;
                }

                if (!FileFormat.IsFormat<VideoFormat>(FilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs() { Status = MissionStatus.Error, Data = new JObject(new JProperty("message", MissionMessage.FileFormatError)) });
                    return;
                }

                if (Misc.IsFileIsUsed(FilePath))
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs() { Status = MissionStatus.Error, Data = new JObject(new JProperty("message", String.Format(MissionMessage.FileOpened, FilePath))) });
                    return;
                }

                var tempFolder = Cache.AddItem();

                inputFilePath = FilePath;
                outputFilePath = tempFolder + Path.GetFileNameWithoutExtension(inputFilePath) + ".mp4";

                labelInputFileName.Text = String.Format("文件名称 : {0}", Path.GetFileName(inputFilePath));

                // ShowDialog blocks until the dialog closes; the Load handler starts the work
                // while it is open.
                ForegroundWindow.ResetCurrentWindow();
                Icon = ForegroundWindow.CurrentWindowIcon;
                ShowDialog(ForegroundWindow.CurrentWindow);
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);

                OnMissionComplete(this, new MissionCompleteEventArgs() { Status = MissionStatus.Error, Data = new JObject(new JProperty("message", MissionMessage.ExceptionError)) });
            }
        }
        #endregion

        #region Form Event Handles

        void VideoConvertUploadLoad(object sender, EventArgs e)
        {
            // Conversion starts from Load rather than from MissionStart because the form's handle
            // exists by then, which the Invoke calls in the callbacks need.
            VideoConvert();

            timerModal.Enabled = true;
        }

        void TimerCloseTick(object sender, EventArgs e)
        {
            timerModal.Enabled = false;
            ForegroundWindow.EnableCurrentWindow(true);
            Close();
        }

        /// <summary>
        /// Runs every 10 ms, disabling the foreground window and refocusing this dialog so it stays
        /// in front of that window.
        /// </summary>
        void TimerModalTick(object sender, EventArgs e)
        {
            ForegroundWindow.EnableCurrentWindow(false);

            Focus();
        }

        void VideoConvertUploadFormClosing(object sender, FormClosingEventArgs e)
        {
            // The confirmation prompt appears only while a stage is working. Button2 (Cancel) is
            // the default, so pressing Enter keeps the dialog open.
            if ((ffmpegWrapper != null && ffmpegWrapper.IsWorking) || (chunkedUpload != null && chunkedUpload.IsWorking))
            {
                if (MessageBox.Show(MissionNotification.MissionConvertUpload, "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                {
                    e.Cancel = true;

                    return;
                }

                e.Cancel = false;

                // The timer is stopped first so that its next tick does not disable the window
                // again after it is re-enabled.
                timerModal.Enabled = false;
                ForegroundWindow.EnableCurrentWindow(true);

                if (ffmpegWrapper != null)
                {
                    ffmpegWrapper.Dispose();
                }

                if (chunkedUpload != null)
                {
                    chunkedUpload.Dispose();
                }

                OnMissionComplete(this, new MissionCompleteEventArgs() { Status = MissionStatus.Error, Data = new JObject(new JProperty("message", MissionMessage.OperationCanceled)) });
            }
        }

        #endregion

        #region Private Methods

        void VideoConvert()
        {
            ffmpegWrapper = new FFmpegWrapper();
            ffmpegWrapper.OnConvertStart += (sender, e) =>
            {
                Invoke(new Action(() =>
                {
                    labelInputFileInfo.Text = String.Format("转码前 : 视频 : {0},{1},{2}Fps,{3}Kbit/s; 音频 : {4},{5}Hz,{6}Kbit/s", e.InputVideoCodec, e.InputVideoResolution, e.InputVideoFps, e.InputVideoBitRate, e.InputAudioCodec, e.InputAudioSampleRate, e.InputAudioBitRate);
                    labelOutputFileInfo.Text = String.Format("转码后 : 视频 : {0},{1},{2}Fps,{3}Kbit/s; 音频 : {4},{5}Hz,{6}Kbit/s", e.OutputVideoCodec, e.OutputVideoResolution, e.OutputVideoFps, e.OutputVideoBitRate, e.OutputAudioCodec, e.OutputAudioSampleRate, e.OutputAudioBitRate);
                }));
            };

            ffmpegWrapper.OnConvertProgress += (sender, e) =>
            {
                Invoke(new Action(() =>
                {
                    // Processed time over total time, times 100, at most 100 and 0 when the total is
                    // unknown. For example, 30 s of a 120 s video gives 25, shown on the bar as 25 and
                    // in the label as "25.00%".
                    var percentage = e.TotalDuration.TotalMilliseconds > 0 ? Math.Min((e.ProcessedDuration.TotalMilliseconds / e.TotalDuration.TotalMilliseconds) * 100, 100) : 0;

                    progressBarConvert.Value = Convert.ToInt32(percentage);
                    labelConvert.Text = String.Format("正在转码....{0}", Math.Round(percentage, 2).ToString("F2") + "%");
                }));
            };

            ffmpegWrapper.OnConvertStop += (sender, e) =>
            {
                Invoke(new Action(() =>
                {
                    progressBarConvert.Value = 100;
                    labelConvert.Text = "转码完毕";
                }));

                // The upload starts only once the output file can be opened. Its callback runs
                // VideoUpload.
                Misc.WaitForFileAvailable(outputFilePath, (string path) =>
                {
                    VideoUpload();
                });
            };

            ffmpegWrapper.Convert(new FileInfo(inputFilePath), new FileInfo(outputFilePath));
        }

        void VideoUpload()
        {
            // The chunk size is 1024 * 4096 = 4,194,304 bytes.
            chunkedUpload = new ChunkedUploader(outputFilePath, UploadUrl, 1024 * 4096) { Token = UploadToken };
            chunkedUpload.OnUploadProgress += (sender, e) =>
            {
                Invoke(new Action(() =>
                {
                    // Bytes sent over total bytes, times 100. For example, 4,194,304 of 16,777,216
                    // bytes gives 25.
                    progressBarUpload.Value = Convert.ToInt32(((double)e.BytesSent / e.TotalBytesToSend) * 100);
                    labelUpload.Text = String.Format("正在上传({0}/{1})....{2}", e.CurrentChunk, e.TotalChunks, Math.Round((double)e.BytesSent / e.TotalBytesToSend * 100, 2).ToString("F2") + "%");
                }));
            };

            chunkedUpload.OnUploadComplete += (sender, e) =>
            {
                // The server reply is parsed as JSON, and the upload counts as successful only
                // when its msg field equals "success"; any other reply is a failed upload.
                JObject result = null;
                try
                {
                    result = JsonConvert.DeserializeObject<JObject>(e.Result);
                }
                catch (JsonException)
                {
                }

                if (result != null && result["msg"] != null && result["msg"].ToString() == "success")
                {
                    // The reported URL has ".mp4" removed and "/default.m3u8" appended, so
                    // ".../abc.mp4" becomes ".../abc/default.m3u8". fileSize is the local output
                    // file's length in bytes.
                    OnMissionComplete(this, new MissionCompleteEventArgs()
                    {
                        Status = MissionStatus.Success,
                        Data = new JObject(new JProperty("url", result["data"]["url"].ToString().Replace(".mp4", "") + "/default.m3u8"),
                                           new JProperty("fileSize", new FileInfo(outputFilePath).Length))
                    });
                }
                else
                {
                    OnMissionComplete(this, new MissionCompleteEventArgs() { Status = MissionStatus.Error, Data = new JObject(new JProperty("message", String.Format(MissionMessage.FileUploadFail, string.Empty))) });
                }

                // Runs after either outcome: it fills the bar and enables timerClose, whose 1000
                // ms tick closes the dialog.
                Invoke(new Action(() =>
                {
                    progressBarUpload.Value = 100;
                    labelUpload.Text = "上传完毕";

                    timerClose.Enabled = true;
                }));
            };

            // Returns immediately; the result arrives through OnUploadComplete.
            chunkedUpload.UploadAsync();
        }

        #endregion
    }
}
