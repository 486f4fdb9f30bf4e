using System;
using System.IO;
using System.Linq;
using CaldeDor.Prototype.Utility;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using static Allavan.LocalReinforce.Tests.ServiceFixture;

namespace Allavan.LocalReinforce.Tests
{
    [Collection("service")]
    public class TestPaperTests
    {
        private static readonly string Log = Path.Combine(Path.GetTempPath(), "K12ScorePaper.log");
        private static readonly string[] Fields = { "apiPath", "fileUploadPath", "downloadPath", "schoolToken", "schoolCode", "actionCode", "testId" };
        private static readonly string[] Values = Fields.Select(f => f + " \"x\"").ToArray();

        private static JObject Body(params object[] more)
        {
            return new JObject(Fields.Zip(Values, (f, v) => new JProperty(f, v)), more);
        }

        /// <summary>
        /// Posts with the K12ScorePaper stand-in registered or not; gives the reply's message and the arguments the stand-in got.
        /// </summary>
        private static string Run(string action, JObject body, out string[] args, bool registered = true)
        {
            if (registered)
                PseudoProtocol.Fix("K12ScorePaper", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/K12ScorePaper/K12ScorePaper")));
            else
                Registry.ClassesRoot.DeleteSubKeyTree("K12ScorePaper", false);
            File.Delete(Log);
            var message = Message(Post(action, body));
            args = File.Exists(Log) ? File.ReadAllLines(Log) : null;
            return message;
        }

        [Fact]
        public void TestPaperMakeRunsK12ScorePaper()
        {
            var json = Path.Combine(TempFolder(), "paper.json");
            File.WriteAllText(json, "{\"id\":7}");
            Assert.Equal("K12ScorePaper应用程序未安装", Run("testpapermake", Body(new JProperty("json", json), new JProperty("mode", "1")), out var args, false));
            Assert.Equal("操作已完成", Run("testpapermake", Body(new JProperty("json", json), new JProperty("mode", "1")), out args));
            Assert.Equal(Values.Concat(new[] { json, "1", "" }), args);
            Assert.Equal("操作已完成", Run("testpapermake", Body(new JProperty("json", "{\"id\":7}"), new JProperty("mode", "2"), new JProperty("xml", "<test/>")), out args));
            Assert.Equal(Values.Concat(new[] { args[7], "2", args[9], "" }), args);
            Assert.Equal("{\"id\":7}", File.ReadAllText(args[7]));
            Assert.Equal("<test/>", File.ReadAllText(args[9]));
            Assert.Equal("传入的json文件不存在", Run("testpapermake", Body(new JProperty("json", json + ".json"), new JProperty("mode", "1")), out args));
            Assert.Equal("必要的参数未传或为空", Run("testpapermake", Body(new JProperty("json", json)), out args));
            Assert.Null(args);
        }

        [Fact]
        public void TestPaperScoreRunsK12ScorePaper()
        {
            Assert.Equal("K12ScorePaper应用程序未安装", Run("testpaperscore", Body(), out var args, false));
            Assert.Equal("操作已完成", Run("testpaperscore", Body(), out args));
            Assert.Equal(Values.Concat(new[] { "" }), args);
            Assert.Equal("必要的参数未传或为空", Run("testpaperscore", new JObject(Body().Properties().Skip(1)), out args));
            Assert.Null(args);
        }
    }
}
