/*
 * Checks for and downloads application updates over HTTP. QueryVersion and QuerySetupUrl fetch a
 * JSON document synchronously and read data.version or data.download from it. Download then
 * fetches the setup file asynchronously into an Update folder under the startup directory,
 * reporting through OnDownloadProgress and OnDownloadComplete. Each of these three operations
 * first calls Close, which cancels and disposes the previous WebClient before a new one is
 * created.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Library.Update {
	public class UpdateDownloadProgressEventArgs : EventArgs {
		public long TotalBytesToReceive { get; internal set; }
		public long BytesReceived { get; internal set; }
	}
	public class UpdateDownloadCompleteEventArgs : EventArgs {
		public UpdateDownloadStatus Status { get; internal set; }
		public string SetupPath { get; internal set; }
	}
	public class Updater : IDisposable {
		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check.
		/// </summary>
		public event EventHandler<UpdateDownloadProgressEventArgs> OnDownloadProgress = (sender, e) => { };
		public event EventHandler<UpdateDownloadCompleteEventArgs> OnDownloadComplete = (sender, e) => { };

		/// <summary>
		/// The trailing backslash lets file names be appended directly.
		/// </summary>
		private readonly string UpdateDirectory = Application.StartupPath + "\\Update\\";
		private bool disposed;

		public bool IsWorking {
			get {
				return webClient != null && webClient.IsBusy;
			}
		}
		
		private WebClient webClient;

		public Updater() {
			// The folder is created up front so DownloadFileAsync has somewhere to write.
			if (!Directory.Exists(UpdateDirectory)) {
				Directory.CreateDirectory(UpdateDirectory);
			}
		}
		~Updater() {
			Dispose(false);
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public void Dispose(bool disposing) {
			if (!disposed) {
				// dispose of managed resources
				if (disposing) {
					Close();
				}

				disposed = true;
			}
		}
		public void Close() {
			if (webClient != null && webClient.IsBusy) {
				webClient.CancelAsync();
			}
			if (webClient != null) {
				webClient.Dispose();
			}
		}
		public void Download(string setupUrl) {
			Close();
			webClient = new WebClient();
			webClient.DownloadProgressChanged += (sender, e) => {
				OnDownloadProgress(this, new UpdateDownloadProgressEventArgs{
					TotalBytesToReceive = e.TotalBytesToReceive,
					BytesReceived = e.BytesReceived
				});
			};
			webClient.DownloadFileCompleted += (sender, e) => {
				// Success requires no error and no cancellation. Any other outcome, including a
				// cancel from Close, reports Error without a SetupPath.
				if (e.Error == null & !e.Cancelled) {
					OnDownloadComplete(this, new UpdateDownloadCompleteEventArgs{
						Status = UpdateDownloadStatus.Success,
						SetupPath = UpdateDirectory + Path.GetFileName(setupUrl)
					});
				} else {
					webClient.CancelAsync();
					OnDownloadComplete(this, new UpdateDownloadCompleteEventArgs{
						Status = UpdateDownloadStatus.Error
					});
				}
			};
			webClient.DownloadFileAsync(new Uri(setupUrl), UpdateDirectory + Path.GetFileName(setupUrl));
		}
		/// <summary>
		/// Any failure yields false and an empty string: a network error, invalid JSON, a missing
		/// data or version key, or an empty version.
		/// </summary>
		public bool QueryVersion(string updateUrl, out string versionString) {
			Close();
			webClient = new WebClient();
			webClient.Encoding = Encoding.UTF8;

			try {
				string result = webClient.DownloadString(updateUrl);

				try {
					JObject resultJson = JsonConvert.DeserializeObject<JObject>(result);
					if (string.IsNullOrEmpty(resultJson["data"]["version"].ToString())) {
						versionString = string.Empty;
						return false;
					} else {
						versionString = resultJson["data"]["version"].ToString();
						return true;
					}
				} catch {
					versionString = string.Empty;
					return false;
				}
			} catch {
				versionString = string.Empty;
				return false;
			}
		}
		/// <summary>
		/// Works like QueryVersion but reads data.download inside a single try block.
		/// </summary>
		public bool QuerySetupUrl(string updateUrl, out string setupUrl) {
			Close();
			webClient = new WebClient();
			webClient.Encoding = Encoding.UTF8;

			try {
				JObject resultJson = JsonConvert.DeserializeObject<JObject>(webClient.DownloadString(updateUrl));

				if (string.IsNullOrEmpty(resultJson["data"]["download"].ToString())) {
					setupUrl = string.Empty;
					return false;
				} else {
					setupUrl = resultJson["data"]["download"].ToString();
					return true;
				}
			} catch {
				setupUrl = string.Empty;
				return false;
			}
		}
	}
}
