/*
 * Builds a multipart/form-data POST body for one file and sends it with WebClient, returning the
 * server's reply. The constructor fixes the file path, target URL and boundary. Upload calls
 * MergeContent, which joins a "type" field, an optional "token" field, the file part and the
 * closing delimiter, all built by the SetFieldValue overloads. Each Upload disposes the previous
 * WebClient and creates a new one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Library.SimpleUpload {
	public class SimpleUploader : IDisposable {
		public string Token {
			get {
				return token;
			}
			set {
				token = value;
			}
		}
		public Encoding RequestEncoding {
			get {
				return requestEncoding;
			}
			set {
				requestEncoding = value;
			}
		}
		public Encoding ResponseEncoding {
			get {
				return responseEncoding;
			}
			set {
				responseEncoding = value;
			}
		}
		
		private readonly string boundary;
		private bool disposed;
		private string token = string.Empty;
		private Encoding requestEncoding = Encoding.UTF8;
		private Encoding responseEncoding = Encoding.UTF8;
		private WebClient webClient;
		private string url = string.Empty;
		private string filePath = string.Empty;
		/// <summary>
		/// The file is not opened here, only later in MergeContent, so the path needs to exist only
		/// when Upload runs.
		/// </summary>
		public SimpleUploader(string filePath, string url) {
			this.url = url;
			this.filePath = filePath;
			// The boundary is a fixed dash-prefixed text followed by the current tick count in
			// hexadecimal, and Upload also sends it in the Content-Type header.
			boundary = "---------------------------CaldeDor.Prototype.Library.SimpleUpload" + DateTime.Now.Ticks.ToString("x");
		}
		~SimpleUploader() {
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
			if (webClient != null) {
				webClient.Dispose();
			}
		}
		private byte[] MergeContent() {
			List<byte> buffer = new List<byte>();
			// The type field carries the extension with its leading dot, such as ".png" for
			// "C:\a\pic.png", or an empty value when the file has no extension.
			buffer.AddRange(SetFieldValue("type", Path.GetExtension(filePath)));
			if (!string.IsNullOrEmpty(token)) {
				buffer.AddRange(SetFieldValue("token", token));
			}
			// The whole file is read into memory in one buffer sized to the stream length.
			// FileShare.ReadWrite allows the read while other handles have the file open for
			// writing.
			using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				byte[] buf = new byte[stream.Length];
				stream.Read(buf, 0, buf.Length);
				buffer.AddRange(SetFieldValue("file", Path.GetFileName(filePath), "application/octet-stream", buf));
			}

			// The boundary followed by "--" ends the body. Every earlier part ends in CRLF, so
			// this delimiter starts on its own line.
			string endHeader = "--" + boundary + "--\r\n";
			buffer.AddRange(requestEncoding.GetBytes(endHeader));

			return buffer.ToArray();
		}
		/// <summary>
		/// Returns true only when UploadData succeeds. responseText then holds the reply
		/// re-serialized as JSON. When the server answers with an error body, that body is returned
		/// with false.
		/// </summary>
		public bool Upload(out string responseText) {
			Close();
			webClient = new WebClient();
			webClient.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);

			byte[] buffer;
			byte[] content = MergeContent();

			try {
				buffer = webClient.UploadData(url, content);

				responseText = responseEncoding.GetString(buffer);

				JObject rj = JsonConvert.DeserializeObject<JObject>(responseText);
				// Only a "success" status is removed, so {"status":"success","url":"x"} becomes
				// {"url":"x"}. Any other status stays in the text.
				if (rj["status"].ToString() == "success") {
					rj.Remove("status");
				}
				responseText = JsonConvert.SerializeObject(rj);

				return true;
			} catch (WebException e) {
				// 超时、域名无法解析或连接被拒绝时没有响应
				if (e.Response == null) {
					// With no response to read, the exception message becomes the returned text.
					responseText = e.Message;
					return false;
				}
				// The error body is copied into buffer and decoded after the catch block, and
				// Upload then returns false.
				using (WebResponse response = e.Response)
				using (Stream stream = response.GetResponseStream())
				using (MemoryStream ms = new MemoryStream()) {
					stream.CopyTo(ms);
					buffer = ms.ToArray();
				}
			}

			responseText = responseEncoding.GetString(buffer);
			return false;
		}
		/// <summary>
		/// Produces a text part. For example, ("token","abc") gives "--" plus the boundary, CRLF,
		/// the Content-Disposition line naming token, a blank line, "abc" and a final CRLF.
		/// </summary>
		private byte[] SetFieldValue(string fieldName, string fieldValue) {
			string fieldTemplate = "--" + boundary +
				"\r\nContent-Disposition: form-data; name=\"{0}\"" +
				"\r\n\r\n{1}";
			string fieldsep = "\r\n";

			string prependHeader = string.Format(fieldTemplate, fieldName, fieldValue);

			List<byte> buffer = new List<byte>();
			buffer.AddRange(requestEncoding.GetBytes(prependHeader));
			buffer.AddRange(requestEncoding.GetBytes(fieldsep));

			return buffer.ToArray();
		}
		/// <summary>
		/// The file part adds filename and Content-Type headers. The raw bytes are appended without
		/// encoding and followed by CRLF.
		/// </summary>
		private byte[] SetFieldValue(string fieldName, string fileName, string contentType, byte[] fileBytes) {
			string fieldTemplate = "--" + boundary +
				"\r\nContent-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" +
				"\r\nContent-Type: {2}" +
				"\r\n\r\n";
			string fieldsep = "\r\n";

			string prependHeader = string.Format(fieldTemplate, fieldName, fileName, contentType);

			List<byte> buffer = new List<byte>();
			buffer.AddRange(requestEncoding.GetBytes(prependHeader));
			buffer.AddRange(fileBytes);
			buffer.AddRange(requestEncoding.GetBytes(fieldsep));

			return buffer.ToArray();
		}
	}
}
