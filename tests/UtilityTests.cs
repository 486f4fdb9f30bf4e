using System;
using System.IO;
using CaldeDor.Prototype.Utility;
using Microsoft.Win32;
using Xunit;

namespace Allavan.LocalReinforce.Tests
{
    [Collection("service")]
    public class UtilityTests
    {
        [Fact]
        public void CacheEmptyRemovesEveryItem()
        {
            var item = Cache.AddItem();
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), item);
            Assert.NotEqual(item, Cache.AddItem());
            File.WriteAllText(item + "a.txt", "a");
            Assert.True(Cache.Empty());
            Assert.False(Directory.Exists(item));
        }

        [Fact]
        public void PseudoProtocolFixWritesTheProtocol()
        {
            Assert.True(PseudoProtocol.Fix("AllavanTest", "/opt/allavan/a.exe"));
            using (var key = Registry.ClassesRoot.OpenSubKey("AllavanTest"))
            {
                Assert.Equal("URL:AllavanTest Protocol", key.GetValue(""));
                Assert.Equal("/opt/allavan/a.exe", key.GetValue("URL Protocol"));
                using (var command = key.OpenSubKey(@"shell\open\command"))
                    Assert.Equal("\"/opt/allavan/a.exe\" \"%1\"", command.GetValue(""));
            }
            Registry.ClassesRoot.DeleteSubKeyTree("AllavanTest");
        }
    }
}
