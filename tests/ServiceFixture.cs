using System;
using System.IO;
using System.Net;
using System.Text;
using CaldeDor.Prototype.Network;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Allavan.LocalReinforce.Tests
{
    /// <summary>
    /// The program's HttpServer on port 1177, started once for every test that posts to it.
    /// </summary>
    public class ServiceFixture
    {
        public int VersionOldCount;

        public ServiceFixture()
        {
            var server = new HttpServer(1177);
            server.OnVersionOld += delegate { VersionOldCount++; };
            server.StartServer();
        }

        public static JObject Post(string action, string body, string contentType = "application/json", string version = "1.0.1")
        {
            var request = (HttpWebRequest)WebRequest.Create("http://localhost:1177/");
            request.Method = "POST";
            request.ContentType = contentType;
            request.Timeout = 60000;
            if (action != null)
                request.Headers["Action"] = action;
            if (version != null)
                request.Headers["Version"] = version;
            var bytes = Encoding.UTF8.GetBytes(body);
            using (var stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        public static JObject Post(string action, JObject body)
        {
            return Post(action, body.ToString());
        }

        public static string Message(JObject reply)
        {
            return (string)reply["data"]["message"];
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "allavan-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
