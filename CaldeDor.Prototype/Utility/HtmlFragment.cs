using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Utility
{
    public static class HtmlFragment
    {
        /// <summary>
        /// 剪贴板HTML格式(CF_HTML)中的HTML
        /// </summary>
        /// <param name="fragmentOnly">true: 只取StartFragment与EndFragment之间的片段; false: 取StartHTML至EndHTML的整个HTML文档</param>
        public static string GetFromClipboard(bool fragmentOnly)
        {
            string data = Clipboard.GetText(TextDataFormat.Html);
            if (fragmentOnly)
            {
                // 有<!--StartFragment-->标记时按标记取, 否则按头部偏移
                Match m = Regex.Match(data, "<!--StartFragment-->(.*)<!--EndFragment-->", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                return m.Success ? m.Groups[1].Value : Part(data, "StartFragment", "EndFragment");
            }
            string html = Part(data, "StartHTML", "EndHTML");
            return Regex.IsMatch(html, "<html", RegexOptions.IgnoreCase) ? html : "<html><body>" + html + "</body></html>";
        }

        /// <summary>
        /// 按头部的字节偏移(UTF-8)截取; 没有偏移(或为-1)时取头部之后的全部
        /// </summary>
        private static string Part(string data, string start, string end)
        {
            Match m = Regex.Match(data, start + @":(\d+)\s+" + end + @":(\d+)");
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            if (m.Success)
            {
                int s = int.Parse(m.Groups[1].Value), e = int.Parse(m.Groups[2].Value);
                if (s <= e && e <= bytes.Length)
                {
                    return Encoding.UTF8.GetString(bytes, s, e - s);
                }
            }
            int i = data.IndexOf('<');
            return i < 0 ? "" : data.Substring(i);
        }
    }
}
