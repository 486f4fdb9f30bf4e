using System.IO;
using System.Text;
using CaldeDor.Prototype.Library;
using Xunit;

namespace Allavan.LocalReinforce.Tests
{
    public class HtmlSanitizerTests
    {
        private static string Sanitize(string html)
        {
            using (var sanitizer = new HtmlSanitizer())
                return sanitizer.SanitizeString(html);
        }

        [Fact]
        public void TagsAreFlattenedRenamedOrDropped()
        {
            Assert.Equal("<p align=\"center\">T</p>",
                Sanitize("<html><body><div><h2 align=\"center\" class=\"x\">T</h2></div></body></html>"));
            Assert.Equal("<p>a<b>b</b>c</p>",
                Sanitize("<html><body><p style=\"x\">a<span class=\"y\"><b>b</b></span><a href=\"z\">c</a></p></body></html>"));
            Assert.Equal("<p>x</p>",
                Sanitize("<html><body><script>alert(1)</script><p>x</p><style>p{}</style></body></html>"));
            Assert.Equal("<p>a</p><p>b</p>", Sanitize("<p class=\"x\">a</p><div><p>b</p></div>"));
        }

        [Fact]
        public void EmptyElementsAndCommentsGoAttributesAreFiltered()
        {
            Assert.Equal("<p>k</p><br><img src=\"a.png\" width=\"3\">",
                Sanitize("<html><body><p> </p><b></b><!-- c --><p>k</p><br><img src=\"a.png\" width=\"3\" onclick=\"x\"></body></html>"));
            Assert.Equal("<table border=\"1\"><tr><td colspan=\"2\"></td></tr></table>",
                Sanitize("<html><body><table border=\"1\" style=\"s\"><tbody><tr><td colspan=\"2\" class=\"c\"></td></tr></tbody></table></body></html>"));
        }

        [Fact]
        public void TextIsEntityEncodedAndFilesAreRead()
        {
            Assert.Equal("<p>&lt;a&gt; &amp; b</p>", Sanitize("<html><body><p>&lt;a&gt; &amp; b</p></body></html>"));
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<html><body><h1>文</h1></body></html>", Encoding.UTF8);
            using (var sanitizer = new HtmlSanitizer())
            {
                Assert.Contains("<p>", sanitizer.SanitizeFile(path, Encoding.UTF8));
                File.WriteAllText(path, "<h1>t</h1>", Encoding.UTF8);
                Assert.Equal("<p>t</p>", sanitizer.SanitizeFile(path, Encoding.UTF8));
                Assert.Equal(string.Empty, sanitizer.SanitizeFile(path + ".missing", Encoding.UTF8));
            }
            using (var sanitizer = new HtmlSanitizer { EncodeHtmlEntities = false, RemoveComments = false })
                Assert.Equal("<p>a &amp; b<!-- c --></p>", sanitizer.SanitizeString("<html><body><p>a &amp; b<!-- c --></p></body></html>"));
        }
    }
}
