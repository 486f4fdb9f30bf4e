/*
 * Runs a local HTTP endpoint that turns POST requests into mission objects and returns each
 * mission's outcome as JSON. The constructor checks that the port has no active TCP listener.
 * StartServer binds a localhost prefix and arms an asynchronous accept loop, and AcceptContext
 * hands each accepted request to its own background STA thread running HandleContext.
 * HandleContext validates the Action and Version headers and decodes the body by its content type
 * into a JObject or raw bytes, then picks a mission by the lowercased Action header and writes the
 * reply when that mission raises OnMissionComplete. Every reply, success or error, goes out
 * through ResponseWrite as status 200 with CORS headers, and errors are marked only by
 * "status":"error" in the body.
 */
using CaldeDor.Prototype.Mission;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Configuration;

namespace CaldeDor.Prototype.Network
{
    public class HttpServer
    {
        /// <summary>
        /// Raised on the request's handler thread when a client sends a version newer than the
        /// configured one, after the NeedUpdate error has already been written to that client.
        /// </summary>
        public event EventHandler<EventArgs> OnVersionOld;

        /// <summary>
        /// Created by StartServer; StopServer and AcceptContext both act on this instance, so
        /// StopServer relies on StartServer having run first.
        /// </summary>
        private HttpListener server;
        /// <summary>
        /// Port validated by the constructor and later used to build the listener prefix.
        /// </summary>
        private int serverPort;

        /// <summary>
        /// Validates but does not bind: the port is only checked here, and the listener is opened
        /// later by StartServer.
        /// </summary>
        public HttpServer(int port)
        {
            if (!HttpListener.IsSupported)
                throw new ApplicationException(HttpServerMessage.ExceptionNotSupported);
            // A port that already has an active TCP listener is rejected, with the port number
            // formatted into the message.
            if (!IsPortAvailable(port))
                throw new ArgumentException(string.Format(HttpServerMessage.ExceptionPortNotAvailable, port));

            serverPort = port;
        }

        /// <summary>
        /// Scans the machine's active TCP listeners for the given port, returning false on the
        /// first match and true if none is found.
        /// </summary>
        private bool IsPortAvailable(int port)
        {
            //用户操作冲突全局锁
            bool isPortAvailable = true;

            // A named mutex is shared by every process on the machine, so concurrent checks made
            // under this name run one after another.
            using (Mutex portCheckMutex = new Mutex(false, "CaldeDor.Prototype.Network.HttpServer"))
            {
                try
                {
                    portCheckMutex.WaitOne();

                    //检查该端口
                    IPEndPoint[] tcpListeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
                    // Only listening endpoints are compared, so a port used solely by outgoing or
                    // established connections still counts as available.
                    foreach (var listener in tcpListeners)
                    {
                        if (listener.Port == port)
                        {
                            isPortAvailable = false;
                            break;
                        }
                    }
                }
                finally
                {
                    // Released in finally so a failure while reading the listener table does not
                    // leave the named mutex held.
                    portCheckMutex.ReleaseMutex();
                }
            }

            return isPortAvailable;
        }

        public void StartServer()
        {
            // A new listener is built on each start, so the prefix list begins empty every time.
            server = new HttpListener();
            server.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
            // The prefix host is localhost, so the listener matches only requests addressed to
            // localhost on the checked port.
            server.Prefixes.Add("http://localhost:" + serverPort + "/");
            server.Start();
            // Arms the first asynchronous accept and passes the listener as the async state;
            // AcceptContext arms every later one.
            server.BeginGetContext(new AsyncCallback(AcceptContext), server);
        }

        public void StopServer()
        {
            // Stopping completes the pending accept, which invokes AcceptContext with a listener
            // that is no longer listening.
            server.Stop();
        }

        /// <summary>
        /// Callback of the accept loop: completes one accept, immediately posts the next, then
        /// handles the accepted request on a new thread so a slow mission never delays accepting.
        /// </summary>
        private void AcceptContext(IAsyncResult ar)
        {
            // The listener arrives as the async state given to BeginGetContext.
            var httpListener = ar.AsyncState as HttpListener;
            //StopServer结束了等待中的请求
            if (!httpListener.IsListening)
                return;
            var httpListenerContext = httpListener.EndGetContext(ar);
            // Re-arming before the request is handled keeps the server accepting while this one is
            // processed; without it only one request would ever be served.
            httpListener.BeginGetContext(new AsyncCallback(AcceptContext), httpListener);
            // Background threads do not keep the process alive, so requests still in progress are
            // abandoned when the application exits.
            var handleThread = new Thread(new ParameterizedThreadStart(HandleContext)) { IsBackground = true };
            // The apartment must be set before Start; a single-threaded apartment lets missions on
            // this thread use COM components that require STA, such as the clipboard or common
            // dialogs.
            handleThread.SetApartmentState(ApartmentState.STA);
            handleThread.Start(httpListenerContext);
        }

        /// <summary>
        /// Processes one request end to end; each failing check writes one JSON error and returns
        /// before any later step runs.
        /// </summary>
        private void HandleContext(object context)
        {
            // The context arrives as object because ParameterizedThreadStart passes a single
            // untyped argument.
            var request = (context as HttpListenerContext).Request;
            var response = (context as HttpListenerContext).Response;

            //不接受非POST请求
            if (request.HttpMethod != "POST")
            {
                // Any method other than POST, an OPTIONS preflight included, gets an empty 200
                // body that still carries the CORS headers ResponseWrite adds.
                ResponseWrite(response, string.Empty);
                return;
            }

            //验证请求是否正确
            Version version;
            // The Action header must be present and Version must parse as a System.Version such as
            // 2.1.0; a missing or malformed value yields the BadRequest error.
            if (request.Headers["Action"] == null || !Version.TryParse(request.Headers["Version"], out version))
            {
                ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                    new JProperty("status", "error"),
                    new JProperty("data", new JObject(
                        new JProperty("message", HttpServerMessage.BadRequest)
                    ))
                )));
                return;
            }

            //兼容性判断
            var currentVersion = new Version(ConfigurationManager.AppSettings["version"]);
            // Only a version whose third component is 0 is compared. Example: configured 2.0.5 and
            // requested 2.1.0 gives Build 0 and 2.0.5 < 2.1.0, so NeedUpdate is returned. A
            // request of 2.1.3 (Build 3) or 2.1 (Build -1, two parts) skips the check and
            // proceeds.
            if (version.Build == 0 && currentVersion.CompareTo(version) < 0)
            {
                ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                    new JProperty("status", "error"),
                    new JProperty("data", new JObject(
                        new JProperty("message", HttpServerMessage.NeedUpdate)
                    ))
                )));
                // Raised only after the reply is written, and only if a handler is attached.
                if (OnVersionOld != null)
                    OnVersionOld(this, EventArgs.Empty);
                return;
            }

            //获取请求
            var requestString = string.Empty;
            // Starts as an empty array rather than null, so FileToHtml receives zero bytes when
            // the body was read as text.
            var requestBytes = new byte[] {};
            // Splits a Content-Type into the media type before ';' and an optional, possibly
            // quoted charset parameter. Example: application/json; charset="gbk" gives contentType
            // application/json and charset gbk.
            var regex = new Regex(@"\s*(?<contentType>[^;]+)\s*(;\s*charset\s*=\s*""?(?<charset>[^\s""]+)""?\s*)?", RegexOptions.IgnoreCase);
            // A missing Content-Type is matched as the empty string, which leaves contentType
            // empty and later falls through to ContentTypeNotAllowed.
            var match = regex.Match(request.ContentType ?? string.Empty);
            var requestContentType = match.Groups["contentType"].Value;
            // Without a charset parameter the body is decoded as UTF-8.
            var requestCharset = match.Groups["charset"].Success ? match.Groups["charset"].Value : "utf-8";
            Encoding requestEncoding;
            // An unknown charset name makes GetEncoding throw ArgumentException, which is reported
            // as ContentTypeNotAllowed rather than as a parse error.
            try
            {
                requestEncoding = Encoding.GetEncoding(requestCharset);
            }
            catch (ArgumentException)
            {
                ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                    new JProperty("status", "error"),
                    new JProperty("data", new JObject(
                        new JProperty("message", HttpServerMessage.ContentTypeNotAllowed)
                    ))
                )));
                return;
            }
            // Media types are compared lowercased, so APPLICATION/JSON is accepted. Form and JSON
            // bodies are read as text, the Office types in HttpServerMime as raw bytes, and
            // anything else is rejected before the body is read.
            if (requestContentType.ToLowerInvariant() == "application/x-www-form-urlencoded")
            {
                requestString = RequestReadString(request, requestEncoding);
            }
            else if(requestContentType.ToLowerInvariant() == "application/json")
            {
                requestString = RequestReadString(request, requestEncoding);
            }
            else if(HttpServerMime.Types.Contains(requestContentType.ToLowerInvariant()))
            {
                // For a binary body requestJson stays empty, so every action except filetohtml
                // would see empty parameters.
                requestBytes = RequestReadBytes(request);
            }
            else
            {
                ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                    new JProperty("status", "error"),
                    new JProperty("data", new JObject(
                        new JProperty("message", HttpServerMessage.ContentTypeNotAllowed)
                    ))
                )));
                return;
            }

            //格式化请求
            var requestJson = new JObject();
            // The bare catch turns any failure here into a single BodyParseError, including
            // malformed JSON, a form field without '=' and a repeated form key, since JObject.Add
            // rejects duplicate names.
            try
            {
                // An empty body skips parsing and leaves requestJson as an empty object.
                if (requestContentType.ToLowerInvariant() == "application/x-www-form-urlencoded" && !string.IsNullOrEmpty(requestString))
                {
                    // Example: a=1&b=x+y%21 becomes {"a":"1","b":"x y!"}; '+' turns into a space
                    // and percent-escapes are turned into bytes read with the request's encoding.
                    foreach (var kv in requestString.Split('&'))
                    {
                        // pair[0] is the name and pair[1] the value; any text after a second '='
                        // is not kept.
                        var pair = kv.Split('=');
                        requestJson.Add(new JProperty(
                            HttpUtility.UrlDecode(pair[0], requestEncoding),
                            HttpUtility.UrlDecode(pair[1], requestEncoding)));
                    }
                }

                if (requestContentType.ToLowerInvariant() == "application/json" && !string.IsNullOrEmpty(requestString))
                {
                    // A JSON body replaces the empty object, so its top-level properties become
                    // the parameters read by the actions below.
                    requestJson = JsonConvert.DeserializeObject<JObject>(requestString);
                }
            }
            catch
            {
                ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                    new JProperty("status", "error"),
                    new JProperty("data", new JObject(
                        new JProperty("message", HttpServerMessage.BodyParseError)
                    ))
                )));
                return;
            }

            //执行任务
            switch (request.Headers["Action"].ToLowerInvariant())
            {
                // The Action header is lowercased before matching, so FileToHtml and filetohtml
                // select the same case. Each case copies its parameters with Convert.ToString,
                // which gives an empty string for an absent key. It subscribes the reply handler
                // and only then starts the mission, so a completion raised inside MissionStart is
                // not missed.
                case "filetohtml":
                    // The only action fed from the raw body bytes and the parsed media type; for a
                    // form or JSON body Bytes is the empty array.
                    var fileToHtml = new FileToHtml
                    {
                        Bytes = requestBytes,
                        MimeType = requestContentType
                    };
                    // The response for this request is written only from this handler, with status
                    // set to the lowercased string form of e.Status and data passed through
                    // unchanged.
                    fileToHtml.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLowerInvariant()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    fileToHtml.MissionStart();
                    break;
                case "imagefetch":
                    // For a binary or empty body requestJson has no url key, so Url becomes an
                    // empty string.
                    var imageFetch = new ImageFetch
                    {
                        Url = Convert.ToString(requestJson["url"])
                    };
                    imageFetch.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLowerInvariant()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    imageFetch.MissionStart();
                    break;
                case "openfiledialog":
                    // Convert.ToBoolean of a missing multiselect key gives false, so single
                    // selection is the default.
                    var openFileDialog = new FileDialog
                    {
                        Accept = Convert.ToString(requestJson["accept"]),
                        DefaultFileName = Convert.ToString(requestJson["defaultFileName"]),
                        Multiselect = Convert.ToBoolean(requestJson["multiselect"]),
                        FileDialogType = "open"
                    };
                    openFileDialog.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLowerInvariant()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    openFileDialog.MissionStart();
                    break;
                case "savefiledialog":
                    // Same dialog mission as openfiledialog but in save mode, with no multiselect
                    // flag.
                    var saveFileDialog = new FileDialog
                    {
                        Accept = Convert.ToString(requestJson["accept"]),
                        DefaultFileName = Convert.ToString(requestJson["defaultFileName"]),
                        FileDialogType = "save"
                    };
                    saveFileDialog.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    saveFileDialog.MissionStart();
                    break;
                case "folderdialog":
                    // Folder mode takes no parameters from the body.
                    var folderDialog = new FileDialog
                    {
                        FileDialogType = "folder"
                    };
                    folderDialog.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    folderDialog.MissionStart();
                    break;
                case "wordtohtml":
                    var wordToHtml = new WordToHtml
                    {
                        FilePath = Convert.ToString(requestJson["filePath"])
                    };
                    wordToHtml.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    wordToHtml.MissionStart();
                    break;
                case "htmltoword":
                    var htmlToWord = new HtmlToWord
                    {
                        FilePath = Convert.ToString(requestJson["filePath"]),
                        Html = Convert.ToString(requestJson["html"])
                    };
                    htmlToWord.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    htmlToWord.MissionStart();
                    break;
                case "clipboardpaste":
                    // Takes no body parameters; the clipboard work relies on the STA thread set up
                    // in AcceptContext.
                    var clipboardPaste = new ClipboardPaste();
                    clipboardPaste.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    clipboardPaste.MissionStart();
                    break;
                case "exceltohtml":
                    var excelToHtml = new ExcelToHtml
                    {
                        FilePath = Convert.ToString(requestJson["filePath"]),
                        SheetName = Convert.ToString(requestJson["sheetName"])
                    };
                    excelToHtml.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    excelToHtml.MissionStart();
                    break;
                case "powerpointtohtml":
                    var powerPointToHtml = new PowerPointToHtml
                    {
                        FilePath = Convert.ToString(requestJson["filePath"])
                    };
                    powerPointToHtml.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    powerPointToHtml.MissionStart();
                    break;
                case "officeonlineedit":
                    var officeOnlineEdit = new OfficeOnlineEdit
                    {
                        FileUrl = Convert.ToString(requestJson["fileUrl"]),
                        FileName = Convert.ToString(requestJson["fileName"]),
                        UploadUrl = Convert.ToString(requestJson["uploadUrl"]),
                        UploadToken = Convert.ToString(requestJson["uploadToken"])
                    };
                    officeOnlineEdit.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    officeOnlineEdit.MissionStart();
                    break;
                case "fileupload":
                    var fileUpload = new FileUpload
                    {
                        FilePath = Convert.ToString(requestJson["filePath"]),
                        UploadUrl = Convert.ToString(requestJson["uploadUrl"]),
                        UploadToken = Convert.ToString(requestJson["uploadToken"])
                    };
                    fileUpload.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    fileUpload.MissionStart();
                    break;
                case "videoconvertupload":
                    var videoConvertUpload = new VideoConvertUpload
                    {
                        FilePath = Convert.ToString(requestJson["filePath"]),
                        UploadUrl = Convert.ToString(requestJson["uploadUrl"]),
                        UploadToken = Convert.ToString(requestJson["uploadToken"])
                    };
                    videoConvertUpload.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    videoConvertUpload.MissionStart();
                    break;
                case "testpapermake":
                    // The largest parameter set; every value arrives as a string from the top
                    // level of the JSON body, and a nested object or array given for json becomes
                    // its JSON text through Convert.ToString.
                    var testPaperMake = new TestPaperMake
                    {
                        ApiPath = Convert.ToString(requestJson["apiPath"]),
                        FileUploadPath = Convert.ToString(requestJson["fileUploadPath"]),
                        DownloadPath = Convert.ToString(requestJson["downloadPath"]),
                        SchoolToken = Convert.ToString(requestJson["schoolToken"]),
                        SchoolCode = Convert.ToString(requestJson["schoolCode"]),
                        ActionCode = Convert.ToString(requestJson["actionCode"]),
                        TestId = Convert.ToString(requestJson["testId"]),
                        Json = Convert.ToString(requestJson["json"]),
                        Mode = Convert.ToString(requestJson["mode"]),
                        Xml = Convert.ToString(requestJson["xml"])
                    };
                    testPaperMake.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    testPaperMake.MissionStart();
                    break;
                case "testpaperscore":
                    var testPaperScore = new TestPaperScore
                    {
                        ApiPath = Convert.ToString(requestJson["apiPath"]),
                        FileUploadPath = Convert.ToString(requestJson["fileUploadPath"]),
                        DownloadPath = Convert.ToString(requestJson["downloadPath"]),
                        SchoolToken = Convert.ToString(requestJson["schoolToken"]),
                        SchoolCode = Convert.ToString(requestJson["schoolCode"]),
                        ActionCode = Convert.ToString(requestJson["actionCode"]),
                        TestId = Convert.ToString(requestJson["testId"])
                    };
                    testPaperScore.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    testPaperScore.MissionStart();
                    break;
                case "testexport":
                    var testExport = new TestExport
                    {
                        XmlFileUrl = Convert.ToString(requestJson["xmlFileUrl"]),
                        JsonFileUrl = Convert.ToString(requestJson["jsonFileUrl"]),
                        FilePath = Convert.ToString(requestJson["filePath"])
                    };
                    testExport.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    testExport.MissionStart();
                    break;
                case "testimport":
                    var testImport = new TestImport
                    {
                        FilePath = Convert.ToString(requestJson["filePath"])
                    };
                    testImport.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    testImport.MissionStart();
                    break;
                case "audioconvertupload":
                    var audioConvertUpload = new AudioConvertUpload
                    {
                        FilePath = Convert.ToString(requestJson["filePath"]),
                        UploadUrl = Convert.ToString(requestJson["uploadUrl"]),
                        UploadToken = Convert.ToString(requestJson["uploadToken"])
                    };
                    audioConvertUpload.OnMissionComplete += (sender, e) =>
                    {
                        ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                            new JProperty("status", e.Status.ToString().ToLower()),
                            new JProperty("data", e.Data)
                        )));
                    };
                    audioConvertUpload.MissionStart();
                    break;
                default:
                    // Any unrecognised Action, an empty one included, is answered with success and
                    // a fixed message without starting a mission.
                    ResponseWrite(response, JsonConvert.SerializeObject(new JObject(
                        new JProperty("status", "success"),
                        new JProperty("data", new JObject(
                            new JProperty("message", "运行中")
                        ))
                    )));
                    break;
            }
        }

        /// <summary>读取请求的文本正文</summary>
        /// <param name="request">请求</param>
        /// <param name="charset">用于解析文本的字符集</param>
        /// <returns>文本正文</returns>
        private string RequestReadString(HttpListenerRequest request, Encoding charset)
        {
            // Disposing the reader also closes the request's input stream, so the body can be read
            // only once.
            using (StreamReader sr = new StreamReader(request.InputStream, charset))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>读取请求的字节正文</summary>
        /// <param name="request">请求</param>
        /// <returns>字节正文</returns>
        private byte[] RequestReadBytes(HttpListenerRequest request)
        {
            // Copies the whole body into memory; an empty body gives a zero-length array.
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes a complete 200 reply with a UTF-8 JSON content type and CORS headers, then closes
        /// the output, which ends the request. Status, description and headers are set before the
        /// body because they are sent with its first bytes.
        /// </summary>
        private void ResponseWrite(HttpListenerResponse response, string content)
        {
            response.StatusCode = 200;
            response.StatusDescription = "OK";
            response.ProtocolVersion = new Version(1, 1);
            response.ContentType = "application/json; charset=utf-8";
            // Lets a browser send the custom Action and Version headers that HandleContext
            // requires, along with Content-Type, on cross-origin POSTs.
            response.Headers["Access-Control-Allow-Headers"] = "Content-Type,Action,Version";
            response.Headers["Access-Control-Allow-Methods"] = "POST";
            // The allowed origin comes from the allowOrigin app setting, read afresh for every
            // reply.
            response.Headers["Access-Control-Allow-Origin"] = ConfigurationManager.AppSettings["allowOrigin"];
            // Disposing the writer flushes the text into the output stream.
            using (StreamWriter sw = new StreamWriter(response.OutputStream, Encoding.UTF8))
            {
                sw.Write(content);
            }
            response.OutputStream.Close();
        }
    }
}
