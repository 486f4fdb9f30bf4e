/*
 * Uploads a file in chunks on a background thread, one multipart POST per chunk, built like
 * SimpleUploader's: the fields token (when set), name (the file name), chunk (the chunk's index,
 * from 0) and chunks (the chunk count), then the chunk's bytes as the file part "file". Progress
 * is raised after each chunk, and the server's reply to the last chunk completes the upload. Any
 * error ends the upload with OnUploadFail. Dispose cancels the upload; no event follows it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace CaldeDor.Prototype.Library.ChunkedUpload
{
    public class ChunkedUploader : IDisposable
    {
        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        public bool IsWorking
        {
            get { return isWorking; }
        }

        public event EventHandler<ChunkedUploadAsyncProgressEventArgs> OnUploadProgress;
        public event EventHandler<ChunkedUploadAsyncCompleteEventArgs> OnUploadComplete;
        public event EventHandler<ChunkedUploadFailEventArgs> OnUploadFail;

        private readonly string boundary;
        private readonly int chunkSize;
        private volatile bool disposed;
        private volatile bool isWorking;
        private string token = string.Empty;
        private Encoding requestEncoding = Encoding.UTF8;
        private Encoding responseEncoding = Encoding.UTF8;
        private WebClient webClient;
        private string url = string.Empty;
        private string filePath = string.Empty;

        public ChunkedUploader(string filePath, string url, int chunkSize)
        {
            this.url = url;
            this.filePath = filePath;
            this.chunkSize = chunkSize;
            boundary = "---------------------------CaldeDor.Prototype.Library.ChunkedUpload" + DateTime.Now.Ticks.ToString("x");
        }

        ~ChunkedUploader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            // CancelAsync also aborts the request a synchronous UploadData is waiting on.
            if (webClient != null)
            {
                webClient.CancelAsync();
                webClient.Dispose();
            }
        }

        /// <summary>
        /// Returns at once; the outcome arrives through OnUploadComplete or OnUploadFail.
        /// </summary>
        public void UploadAsync()
        {
            isWorking = true;
            webClient = new WebClient();
            new Thread(Upload) { IsBackground = true }.Start();
        }

        private void Upload()
        {
            string responseText = null;
            string exceptionMessage = null;
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int totalChunks = (int)Math.Max(1, (stream.Length + chunkSize - 1) / chunkSize);
                    for (int chunk = 0; chunk < totalChunks && !disposed; chunk++)
                    {
                        byte[] buf = new byte[Math.Min(chunkSize, stream.Length - stream.Position)];
                        stream.Read(buf, 0, buf.Length);

                        webClient.Headers[HttpRequestHeader.ContentType] = "multipart/form-data; boundary=" + boundary;
                        responseText = responseEncoding.GetString(webClient.UploadData(url, MergeContent(chunk, totalChunks, buf)));

                        if (!disposed && OnUploadProgress != null)
                        {
                            OnUploadProgress(this, new ChunkedUploadAsyncProgressEventArgs()
                            {
                                BytesSent = stream.Position,
                                TotalBytesToSend = stream.Length,
                                CurrentChunk = chunk + 1,
                                TotalChunks = totalChunks
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                exceptionMessage = e.Message;
            }
            isWorking = false;

            if (disposed)
                return;
            if (exceptionMessage != null)
            {
                if (OnUploadFail != null)
                {
                    OnUploadFail(this, new ChunkedUploadFailEventArgs() { ExceptionMessage = exceptionMessage });
                }
            }
            else if (OnUploadComplete != null)
            {
                OnUploadComplete(this, new ChunkedUploadAsyncCompleteEventArgs() { Result = responseText });
            }
        }

        private byte[] MergeContent(int chunk, int chunks, byte[] chunkBytes)
        {
            List<byte> buffer = new List<byte>();
            if (!string.IsNullOrEmpty(token))
            {
                buffer.AddRange(SetFieldValue("token", token));
            }
            buffer.AddRange(SetFieldValue("name", Path.GetFileName(filePath)));
            buffer.AddRange(SetFieldValue("chunk", chunk.ToString()));
            buffer.AddRange(SetFieldValue("chunks", chunks.ToString()));
            buffer.AddRange(SetFieldValue("file", Path.GetFileName(filePath), "application/octet-stream", chunkBytes));

            string endHeader = "--" + boundary + "--\r\n";
            buffer.AddRange(requestEncoding.GetBytes(endHeader));

            return buffer.ToArray();
        }

        private byte[] SetFieldValue(string fieldName, string fieldValue)
        {
            string fieldTemplate = "--" + boundary +
                "\r\nContent-Disposition: form-data; name=\"{0}\"" +
                "\r\n\r\n{1}\r\n";

            return requestEncoding.GetBytes(string.Format(fieldTemplate, fieldName, fieldValue));
        }

        private byte[] SetFieldValue(string fieldName, string fileName, string contentType, byte[] fileBytes)
        {
            string fieldTemplate = "--" + boundary +
                "\r\nContent-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" +
                "\r\nContent-Type: {2}" +
                "\r\n\r\n";

            List<byte> buffer = new List<byte>();
            buffer.AddRange(requestEncoding.GetBytes(string.Format(fieldTemplate, fieldName, fileName, contentType)));
            buffer.AddRange(fileBytes);
            buffer.AddRange(requestEncoding.GetBytes("\r\n"));

            return buffer.ToArray();
        }
    }
}
