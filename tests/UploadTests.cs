using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using CaldeDor.Prototype.Library.FFmpeg;
using CaldeDor.Prototype.Library.Update;
using Newtonsoft.Json.Linq;
using Xunit;
using static Allavan.LocalReinforce.Tests.ServiceFixture;

namespace Allavan.LocalReinforce.Tests
{
    /// <summary>
    /// The platform's web server stand-in (stubs/server) on port 8089 with its own folder.
    /// </summary>
    public class PlatformFixture : IDisposable
    {
        public const string Url = "http://localhost:8089/";
        public readonly string Folder = TempFolder();
        private readonly Process server;

        public PlatformFixture()
        {
            // FFmpegWrapper looks beside the program, here the test host: Debian's ffmpeg stands there.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "ThirdParty"));
            Process.Start("ln", $"-sf /usr/bin/ffmpeg \"{Application.StartupPath}/ThirdParty/ffmpeg.exe\"").WaitForExit();
            var stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/server"));
            File.Copy(Path.Combine(stubs, "setup"), Path.Combine(Folder, "setup"));
            server = Process.Start(new ProcessStartInfo("python3", $"\"{stubs}/server.py\" --folder \"{Folder}\" --port 8089 --token t0k --version 1.2.0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            server.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            server.Kill();
        }

        public static JObject Upload(string action, string filePath, string token = "t0k", string uploadUrl = Url + "upload")
        {
            return Post(action, new JObject(new JProperty("filePath", filePath), new JProperty("uploadUrl", uploadUrl), new JProperty("uploadToken", token)));
        }

        public static string Ffmpeg(string name, string args)
        {
            var path = Path.Combine(TempFolder(), name);
            Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -f lavfi {args} \"{path}\"") { UseShellExecute = false }).WaitForExit();
            return path;
        }
    }

    [Collection("service")]
    public class UploadTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture platform;

        public UploadTests(PlatformFixture platform)
        {
            this.platform = platform;
        }

        [Fact]
        public void FileUploadStoresTheFile()
        {
            var path = Path.Combine(TempFolder(), "a.bin");
            File.WriteAllBytes(path, new byte[] { 0, 13, 10, 45, 45, 255 });
            var reply = PlatformFixture.Upload("fileupload", path);
            Assert.Equal("success", (string)reply["status"]);
            var url = (string)JObject.Parse((string)reply["data"]["data"])["data"]["url"];
            Assert.Equal(File.ReadAllBytes(path), new WebClient().DownloadData(url));

            reply = PlatformFixture.Upload("fileupload", path, "wrong");
            Assert.Equal("error", (string)reply["status"]);
            Assert.Contains("授权令牌无效", (string)reply["data"]["data"]);

            // Nothing answers on port 1: the uploader's own error, not an internal one.
            reply = PlatformFixture.Upload("fileupload", path, uploadUrl: "http://localhost:1/upload");
            Assert.Equal("error", (string)reply["status"]);
            Assert.False(string.IsNullOrEmpty((string)reply["data"]["data"]));
        }

        [Fact]
        public void VideoConvertUploadAnswersM3u8()
        {
            var clip = PlatformFixture.Ffmpeg("clip.avi", "-i testsrc=duration=2:size=160x120 -f lavfi -i sine=duration=2");
            var reply = PlatformFixture.Upload("videoconvertupload", clip);
            Assert.Equal("success", (string)reply["status"]);
            var url = (string)reply["data"]["url"];
            Assert.EndsWith("/clip/default.m3u8", url);
            Assert.Equal((long)reply["data"]["fileSize"], new WebClient().DownloadData(url.Replace("/default.m3u8", ".mp4")).Length);
        }

        [Fact]
        public void AudioConvertUploadAnswersMp3()
        {
            var wav = PlatformFixture.Ffmpeg("tone.wav", "-i sine=duration=2");
            var reply = PlatformFixture.Upload("audioconvertupload", wav);
            Assert.Equal("success", (string)reply["status"]);
            var url = (string)reply["data"]["url"];
            Assert.EndsWith("/tone.mp3", url);
            Assert.Equal((long)reply["data"]["fileSize"], new WebClient().DownloadData(url).Length);
            Assert.Equal("必要的参数未传或为空", Message(PlatformFixture.Upload("audioconvertupload", wav, uploadUrl: "")));
        }

        [Fact]
        public void FFmpegWrapperClosesOnceAndThenIsIdle()
        {
            var wav = PlatformFixture.Ffmpeg("idle.wav", "-i sine=duration=1");
            using (var wrapper = new FFmpegWrapper())
            {
                Assert.False(wrapper.IsWorking);
                var stopped = new ManualResetEventSlim();
                wrapper.OnConvertStop += delegate { stopped.Set(); };
                wrapper.AudioConvert(new FileInfo(wav), new FileInfo(wav + ".mp3"));
                Assert.True(stopped.Wait(30000));
                wrapper.Close();
                Assert.False(wrapper.IsWorking);
                wrapper.Close();
            }
        }

        [Fact]
        public void ImageFetchOfHttpUrl()
        {
            using (var bitmap = new Bitmap(2, 2))
            {
                bitmap.SetPixel(1, 0, Color.Blue);
                bitmap.Save(Path.Combine(platform.Folder, "blue.png"), ImageFormat.Png);
            }
            var reply = Post("imagefetch", new JObject(new JProperty("url", PlatformFixture.Url + "blue.png")));
            using (var image = new Bitmap(new MemoryStream(Convert.FromBase64String((string)reply["data"]["base64"]))))
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void TestExportFromHttpUrls()
        {
            File.WriteAllText(Path.Combine(platform.Folder, "t.json"), "{}");
            File.WriteAllText(Path.Combine(platform.Folder, "t.xml"), "<test/>");
            var package = Path.Combine(TempFolder(), "t.test");
            var reply = Post("testexport", new JObject(new JProperty("jsonFileUrl", PlatformFixture.Url + "t.json"),
                new JProperty("xmlFileUrl", PlatformFixture.Url + "t.xml"), new JProperty("filePath", package)));
            Assert.Equal("success", (string)reply["status"]);
            Assert.True(File.Exists(package));
        }

        [Fact]
        public void UpdaterQueriesAndDownloadsTheSetup()
        {
            string version, setupUrl;
            var updater = new Updater();
            Assert.True(updater.QueryVersion(PlatformFixture.Url + "update", out version));
            Assert.Equal("1.2.0", version);
            Assert.True(updater.QuerySetupUrl(PlatformFixture.Url + "update", out setupUrl));
            var done = new ManualResetEventSlim();
            UpdateDownloadCompleteEventArgs result = null;
            updater.OnDownloadComplete += (sender, e) => { result = e; done.Set(); };
            updater.Download(setupUrl);
            Assert.True(done.Wait(30000));
            Assert.Equal(UpdateDownloadStatus.Success, result.Status);
            Assert.Equal(File.ReadAllText(Path.Combine(platform.Folder, "setup")), File.ReadAllText(result.SetupPath));
        }
    }
}
