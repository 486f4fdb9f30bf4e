/*
 * Runs one audio job. The caller sets FilePath, UploadUrl and UploadToken, then calls
 * MissionStart, which checks them and shows the form modally over the current foreground window.
 * Loading the form starts an FFmpeg conversion of the input into an .mp3 in a cache work folder.
 * When conversion stops and the output file is available, the upload of that file begins. Both
 * stages report progress through handlers that update the form with Invoke, and the result goes to
 * the caller through OnMissionComplete.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using CaldeDor.Prototype.Utility;
using CaldeDor.Prototype.Library.FFmpeg;
using CaldeDor.Prototype.Library.ChunkedUpload;

namespace CaldeDor.Prototype.Mission
{
	public partial class AudioConvertUpload : Form, IMission
	{
		#region ************************ Member ************************

		/// <summary>
		/// Null until AudioConvert runs, so the closing handler checks for null before reading
		/// IsWorking.
		/// </summary>
		private FFmpegWrapper ffmpegWrapper;
		/// <summary>
		/// Null until conversion has stopped and AudioUpload runs, so closing during conversion
		/// only finds the wrapper.
		/// </summary>
		private ChunkedUploader chunkedUpload;
		private string inputFilePath;
		private string outputFilePath;

		#endregion

		#region ************************ Constructor ************************

		/// <summary>
		/// Empty strings as defaults make a caller that sets nothing get an error event from the
		/// checks instead of a null reference.
		/// </summary>
		public AudioConvertUpload()
		{
			InitializeComponent();
			FilePath = String.Empty;
			UploadUrl = String.Empty;
			UploadToken = String.Empty;
		}

		#endregion

		#region ************************ Property ************************

		public String FilePath { get; set; }
		public String UploadUrl { get; set; }
		public String UploadToken { get; set; }

		#endregion

		#region ************************ Event ************************

		/// <summary>
		/// The empty default handler lets the event be raised without a null check, even with no
		/// subscribers.
		/// </summary>
		public event EventHandler<MissionCompleteEventArgs> OnMissionComplete = (sender, e) => { };

		#endregion

		#region ************************ Method ************************

		/// <summary>
		/// UploadToken is not checked. The address must be an absolute, well-formed URI, so a
		/// relative path such as /upload returns false.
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
				// Each failed check raises an error event and returns before the form is shown.
				// Only full success reaches ShowDialog, which blocks until the form closes.
				if (!MissionCheckParam())
				{
					OnMissionComplete(this, new MissionCompleteEventArgs
					{
						Status = MissionStatus.Error,
						Data = new JObject(new JProperty("message", MissionMessage.EssentialParamNullOrEmpty))
					});
					return;
				}
				if (!FileFormat.IsFormat<AudioFormat>(FilePath))
				{
					OnMissionComplete(this, new MissionCompleteEventArgs
					{
						Status = MissionStatus.Error,
						Data = new JObject(new JProperty("message", MissionMessage.FileFormatError))
					});
					return;
				}
				if (Misc.IsFileIsUsed(FilePath))
				{
					OnMissionComplete(this, new MissionCompleteEventArgs
					{
						Status = MissionStatus.Error,
						Data = new JObject(new JProperty("message", String.Format(MissionMessage.FileOpened, FilePath)))
					});
					return;
				}
				var workPath = Cache.AddItem();
				inputFilePath = FilePath;
				// The parts are joined by plain concatenation, so the work path must end with a
				// separator. An input of C:\a\song.wav gives the work path followed by song.mp3.
				outputFilePath = workPath + System.IO.Path.GetFileNameWithoutExtension(inputFilePath) + ".mp3";
				labelInputFileName.Text = String.Format("文件名称 : {0}", System.IO.Path.GetFileName(inputFilePath));
				ForegroundWindow.ResetCurrentWindow();
				Icon = ForegroundWindow.CurrentWindowIcon;
				ShowDialog(ForegroundWindow.CurrentWindow);
			}
			catch (Exception err)
			{
				// Any exception during the checks or setup is logged and reported as an internal
				// error.
				ExceptionLog.Log(err);
				OnMissionComplete(this, new MissionCompleteEventArgs
				{
					Status = MissionStatus.Error,
					Data = new JObject(new JProperty("message", MissionMessage.ExceptionError))
				});
			}
		}

		private void AudioConvertUploadLoad(Object sender, EventArgs e)
		{
			// At Load the window handle exists, which the Invoke calls in the stage handlers need.
			// The modal timer then ticks every 10 ms, keeping the owner window disabled and this
			// form focused.
			this.AudioConvert();
			timerModal.Enabled = true;
		}

		private void TimerCloseTick(Object sender, EventArgs e)
		{
			timerModal.Enabled = false;
			ForegroundWindow.EnableCurrentWindow(true);
			this.Close();
		}

		private void TimerModalTick(Object sender, EventArgs e)
		{
			ForegroundWindow.EnableCurrentWindow(false);
			this.Focus();
		}

		private void AudioConvertUploadFormClosing(Object sender, FormClosingEventArgs e)
		{
			// The prompt appears only while a stage is working. Cancel keeps the dialog open.
			// Confirming stops the modal timer, re-enables the owner window, disposes both workers
			// and reports a cancellation error.
			if ((ffmpegWrapper != null && ffmpegWrapper.IsWorking) || (chunkedUpload != null && chunkedUpload.IsWorking))
			{
				if (MessageBox.Show(MissionNotification.MissionConvertUpload, "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				e.Cancel = false;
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
				OnMissionComplete(this, new MissionCompleteEventArgs
				{
					Status = MissionStatus.Error,
					Data = new JObject(new JProperty("message", MissionMessage.OperationCanceled))
				});
			}
		}

		private void AudioConvert()
		{
			ffmpegWrapper = new FFmpegWrapper();
			ffmpegWrapper.OnConvertStart += (sender, e) =>
			{
				this.Invoke(new Action(()=> 
				{
					labelInputFileInfo.Text = String.Format("转码前 : 音频 : {0},{1}Hz,{2}Kbit/s", e.InputAudioCodec, e.InputAudioSampleRate, e.InputAudioBitRate);
					labelOutputFileInfo.Text = String.Format("转码后 : 音频 : {0},{1}Hz,{2}Kbit/s", e.OutputAudioCodec, e.OutputAudioSampleRate, e.OutputAudioBitRate);
				}));
			};
			ffmpegWrapper.OnConvertProgress += (sender, e) =>
			{
				this.Invoke(new Action(()=> 
				{
					// Example: 30,000 ms processed of 120,000 ms gives 25, so the bar shows 25 and
					// the label shows 25.00%; at most 100, and 0 when the total is unknown.
					var progress = e.TotalDuration.TotalMilliseconds > 0 ? Math.Min((e.ProcessedDuration.TotalMilliseconds / e.TotalDuration.TotalMilliseconds) * 100d, 100d) : 0d;
					progressBarConvert.Value = Convert.ToInt32(progress);
					labelConvert.Text = String.Format("正在转码....{0}", Math.Round(progress, 2).ToString("F2") + "%");
				}));
			};
			ffmpegWrapper.OnConvertStop += (sender, e) =>
			{    
				this.Invoke(new Action(() =>
				{
					progressBarConvert.Value = 100;
					labelConvert.Text = "转码完毕";
				}));
                // The upload starts only when WaitForFileAvailable calls back for the output path,
                // which chains the second stage to the first.
                Misc.WaitForFileAvailable(outputFilePath, (path) => AudioUpload());
            };
			ffmpegWrapper.AudioConvert(new System.IO.FileInfo(inputFilePath), new System.IO.FileInfo(outputFilePath));
		}

		private void AudioUpload()
		{
			chunkedUpload = new ChunkedUploader(outputFilePath, UploadUrl, 4194304)
            {
                Token = UploadToken
            };
			chunkedUpload.OnUploadProgress += (sender, e) => 
			{
				this.Invoke(new Action(()=>
				{
					// Example: 6,291,456 of 10,485,760 bytes sent gives 60, shown as 60.00%.
					progressBarUpload.Value = Convert.ToInt32((Double)e.BytesSent / e.TotalBytesToSend * 100);
					labelUpload.Text = String.Format("正在上传({0}/{1})....{2}", e.CurrentChunk, e.TotalChunks, (Math.Round((((Double)e.BytesSent / e.TotalBytesToSend) * 100), 2).ToString("F2") + "%"));
				}));
			};
			chunkedUpload.OnUploadComplete += (sender, e) =>
			{
				JObject info = null;
				try
				{
					info = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Result);
				}
				catch (Newtonsoft.Json.JsonException)
				{
				}
				// The response must be JSON with a msg field. Only the exact text success counts,
				// and then data.url and the local mp3's length in bytes are reported; any other
				// reply is a failed upload.
				if (info != null && info["msg"] != null && info["msg"].ToString() == "success")
				{
					OnMissionComplete(this, new MissionCompleteEventArgs
					{
						Status = MissionStatus.Success,
						Data = new JObject(
							new JProperty("url", info["data"]["url"].ToString()),
							new JProperty("fileSize", new System.IO.FileInfo(outputFilePath).Length)
						)
					});
				}
				else
				{
					OnMissionComplete(this, new MissionCompleteEventArgs
					{
						Status = MissionStatus.Error,
						Data = new JObject(new JProperty("message", String.Format(MissionMessage.FileUploadFail, String.Empty)))
					});
				}
				// OnMissionComplete above is raised outside Invoke. This UI update then enables
				// timerClose, which closes the form after its 1000 ms interval.
				this.Invoke(new Action(()=> 
				{
					progressBarUpload.Value = 100;
					labelUpload.Text = "上传完毕";
					timerClose.Enabled = true;
				}));
			};
			chunkedUpload.UploadAsync();
		}

		#endregion
	}
}
