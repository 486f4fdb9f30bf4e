using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using HtmlAgilityPack;

namespace CaldeDor.Prototype.Utility
{
    public static class Misc
    {
        /// <summary>
        /// 图片文件的base64编码(只有base64部分, 不含data:前缀)
        /// </summary>
        public static string BitmapToBase64String(this string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        /// <summary>
        /// img的src(folder中的图片文件)替换为data URI
        /// </summary>
        public static string HtmlImageSourceToBase64String(string html, string folder)
        {
            return ReplaceImageSource(html, src =>
            {
                if (src.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                {
                    return src;
                }
                // Word的src形如"name.files/image001.png", 按文件名到folder中找
                string path = Path.Combine(folder, Uri.UnescapeDataString(src.Split('/', '\\').Last()));
                if (!File.Exists(path))
                {
                    return src;
                }
                string ext = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
                return string.Format("data:image/{0};base64,{1}", ext == "jpg" ? "jpeg" : ext, path.BitmapToBase64String());
            });
        }

        /// <summary>
        /// img的data URI保存为folder中的图片文件, src指向该文件
        /// </summary>
        public static string HtmlImageSourceToBitmap(string html, string folder)
        {
            return ReplaceImageSource(html, src =>
            {
                Match m = Regex.Match(src, @"^data:image/(\w+)[^,]*;base64,(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!m.Success)
                {
                    return src;
                }
                string path = Path.Combine(folder, Guid.NewGuid().ToString() + "." + m.Groups[1].Value.ToLowerInvariant());
                File.WriteAllBytes(path, Convert.FromBase64String(m.Groups[2].Value));
                return path;
            });
        }

        private static string ReplaceImageSource(string html, Func<string, string> replace)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            var images = doc.DocumentNode.SelectNodes("//img[@src]");
            if (images == null)
            {
                return html;
            }
            foreach (HtmlNode img in images)
            {
                img.SetAttributeValue("src", replace(img.GetAttributeValue("src", "")));
            }
            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// 文本编码为HTML实体
        /// </summary>
        public static string HtmlEntityEncode(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        /// <summary>
        /// 解码HTML中的实体, 标记用的&lt; &gt; &amp; &quot; &#39;保留
        /// </summary>
        public static string HtmlEntityDecode(string html)
        {
            return Regex.Replace(html, @"&(#\d+|#x[0-9a-f]+|[a-z][a-z0-9]*);", m =>
            {
                string s = WebUtility.HtmlDecode(m.Value);
                return s.IndexOfAny(new[] { '<', '>', '&', '"', '\'' }) >= 0 ? m.Value : s;
            }, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 文件是否被占用(存在且不能独占打开)
        /// </summary>
        public static bool IsFileIsUsed(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None)) { }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// 文件名(不含目录)长度不超过max个字符
        /// </summary>
        public static bool ValidFileNameLength(string path, int max)
        {
            return FileName(path).Length <= max;
        }

        /// <summary>
        /// 文件名(不含目录)不含非法字符
        /// </summary>
        public static bool ValidFileNameChar(string path)
        {
            return FileName(path).IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// 去掉文件名(不含目录)中的非法字符
        /// </summary>
        public static string FilterFileNameChar(string path)
        {
            string name = FileName(path);
            return path.Substring(0, path.Length - name.Length) + string.Concat(name.Where(c => !Path.GetInvalidFileNameChars().Contains(c)));
        }

        private static string FileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// 等到文件不被占用, 再回调
        /// </summary>
        public static void WaitForFileAvailable(string path, Action<string> callback)
        {
            while (IsFileIsUsed(path))
            {
                Thread.Sleep(200);
            }
            callback(path);
        }

        /// <summary>
        /// 在后台线程等到文件不被占用, 再回调
        /// </summary>
        public static void AsyncWaitForFileAvailable(string path, Action<string> callback)
        {
            new Thread(() => WaitForFileAvailable(path, callback)) { IsBackground = true }.Start();
        }
    }
}
