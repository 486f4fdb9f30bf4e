using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using Xunit;
using static Allavan.LocalReinforce.Tests.ServiceFixture;

namespace Allavan.LocalReinforce.Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        private readonly ServiceFixture service;

        public ServiceTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void StatusAndRequestChecks()
        {
            var reply = Post("status", "{}");
            Assert.Equal("success", (string)reply["status"]);
            Assert.Equal("运行中", Message(reply));
            Assert.Equal("请求无效", Message(Post(null, "{}")));
            Assert.Equal("请求无效", Message(Post("status", "{}", version: null)));
            Assert.Equal("请求无效", Message(Post("status", "{}", version: "latest")));
            Assert.Equal("运行中", Message(Post("status", "{}", "application/json; charset=\"utf-8\"")));
            Assert.Equal("请求的ContentType无效", Message(Post("status", "{}", "application/json; charset=utf-9")));
            Assert.Equal("请求的ContentType无效", Message(Post("status", "{}", "text/plain")));
            reply = Post("status", "{not json", "application/json");
            Assert.Equal("error", (string)reply["status"]);
            Assert.Equal("请求的主体内容无法解析", Message(reply));
            Assert.Equal("运行中", Message(Post("status", "a=1&b=2", "application/x-www-form-urlencoded")));
        }

        [Fact]
        public void PreflightNamesOnlyThePlatformOrigin()
        {
            var request = (HttpWebRequest)WebRequest.Create("http://localhost:1177/");
            request.Method = "OPTIONS";
            request.Headers["Origin"] = "http://localhost:8088";
            using (var response = request.GetResponse())
                Assert.Equal("http://localhost:8088", response.Headers["Access-Control-Allow-Origin"]);
        }

        [Fact]
        public void NewerVersionAsksForUpdate()
        {
            int before = service.VersionOldCount;
            Assert.Equal("运行中", Message(Post("status", "{}", version: "9.9.1")));
            Assert.Equal(before, service.VersionOldCount);
            Assert.Equal("程序正在进行必要的更新，请更新完毕后重试", Message(Post("status", "{}", version: "9.9.0")));
            // The reply is written before OnVersionOld is raised.
            for (int i = 0; i < 100 && service.VersionOldCount == before; i++)
                Thread.Sleep(20);
            Assert.Equal(before + 1, service.VersionOldCount);
        }

        [Fact]
        public void ImageFetchOfFileUrl()
        {
            var path = Path.Combine(TempFolder(), "red.png");
            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(path, ImageFormat.Png);
            }
            var reply = Post("imagefetch", new JObject(new JProperty("url", new Uri(path).AbsoluteUri)));
            Assert.Equal("success", (string)reply["status"]);
            using (var stream = new MemoryStream(Convert.FromBase64String((string)reply["data"]["base64"])))
            using (var image = new Bitmap(stream))
            {
                Assert.Equal(new Size(3, 2), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(1, 1).ToArgb());
            }
        }

        [Fact]
        public void TestExportThenImport()
        {
            var folder = TempFolder();
            File.WriteAllText(Path.Combine(folder, "q.json"), "{\"id\":7}");
            File.WriteAllText(Path.Combine(folder, "q.xml"), "<test id=\"7\"/>");
            var package = Path.Combine(folder, "paper.test");
            var reply = Post("testexport", new JObject(
                new JProperty("jsonFileUrl", new Uri(Path.Combine(folder, "q.json")).AbsoluteUri),
                new JProperty("xmlFileUrl", new Uri(Path.Combine(folder, "q.xml")).AbsoluteUri),
                new JProperty("filePath", package)));
            Assert.Equal("success", (string)reply["status"]);
            Assert.True(File.Exists(package));

            reply = Post("testimport", new JObject(new JProperty("filePath", package)));
            Assert.Equal("success", (string)reply["status"]);
            Assert.Equal("{\"id\":7}", (string)reply["data"]["json"]);
            Assert.Equal("<test id=\"7\"/>", File.ReadAllText((string)reply["data"]["xmlFilePath"]));
            Assert.Equal("{\"id\":7}", File.ReadAllText((string)reply["data"]["jsonFilePath"]));

            Assert.Equal("文件格式错误", Message(Post("testexport", new JObject(
                new JProperty("jsonFileUrl", "file:///a.json"), new JProperty("xmlFileUrl", "file:///a.xml"),
                new JProperty("filePath", Path.Combine(folder, "paper.zip"))))));
            Assert.Equal("必要的参数未传或为空", Message(Post("testimport", "{}")));
        }

        [Fact]
        public void TestImportRefusesEntryOutsideItsFolder()
        {
            var folder = TempFolder();
            var package = Path.Combine(folder, "evil.test");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("test.json", "{}");
                zip.AddEntry("test.xml", "<test/>");
                zip.AddEntry("../../escaped.txt", "out");
                zip.Save(package);
            }
            var reply = Post("testimport", new JObject(new JProperty("filePath", package)));
            Assert.Equal("error", (string)reply["status"]);
            Assert.Equal("文件格式错误", Message(reply));
        }

        [Fact]
        public void OfficeJobChecksComeBeforeTheOfficeCheck()
        {
            var folder = TempFolder();
            Assert.Equal("文件格式错误", Message(Post("wordtohtml", new JObject(new JProperty("filePath", Path.Combine(folder, "a.txt"))))));
            var longName = Path.Combine(folder, new string('长', 251) + ".docx");
            Assert.Equal("文件名长度超过255个字节", Message(Post("wordtohtml", new JObject(new JProperty("filePath", longName)))));
            var word = Path.Combine(folder, "a.docx");
            File.WriteAllText(word, "x");
            Assert.Equal("Microsoft Office与Kingsoft Office均未安装", Message(Post("wordtohtml", new JObject(new JProperty("filePath", word)))));
        }
    }
}
