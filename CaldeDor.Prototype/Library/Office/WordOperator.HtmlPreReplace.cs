/*
 * Replaces each math, emphasismark and pinyin element in an HTML string with a numbered
 * placeholder built from the matching mustache format. It records each placeholder and its
 * original markup in MathDict, EmphasisMarkDict or PinyinDict, and it also checks a Word document
 * for inline shapes wider than a given width. The three passes run in that order, each on the
 * previous pass's output. The counter restarts at zero for each pass, so keys from different
 * passes are told apart only by their format strings.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        /// <summary>
        /// Returns at the first inline shape whose Width exceeds pageContainerWidth; shapes are
        /// read late-bound through dynamic, so both widths must use the same unit.
        /// </summary>
        private bool HasLargeImage(dynamic wordDoc, float pageContainerWidth)
        {
            foreach(var shape in wordDoc.InlineShapes)
            {
                if (shape.Width > pageContainerWidth)
                {
                    return true;
                }
            }
            return false;
        }

        private string HtmlPreReplace(string html)
        {
            // The lazy match with Singleline ends each element at its first closing tag, even
            // across line breaks.
            string reStr = "<math.*?</math>";
            var matches = (from Match t in Regex.Matches(html, reStr, RegexOptions.IgnoreCase | RegexOptions.Singleline)
                           select new { t.Value, t.Index }).ToList();
            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;
            for (int i = 0; i < matches.Count; i++)
            {
                // Copies the text between the previous match and this one; for "a<math>x</math>b"
                // the match has Index 1 and length 13, so "a" is copied and lastIndex becomes 14.
                sb.Append(html.Substring(lastIndex, matches[i].Index - lastIndex));
                sb.Append(string.Format(MathMustache, i));
                lastIndex = matches[i].Index + matches[i].Value.Length;
                MathDict.Add(string.Format(MathMustache, i), matches[i].Value);
            }
            // Appends the tail only when text remains after the last match; in that example, "b"
            // at index 14.
            if(lastIndex <= html.Length - 1)
            {
                sb.Append(html.Substring(lastIndex));
            }

            html = sb.ToString();
            reStr = "<emphasismark.*?</emphasismark>";
            matches = (from Match t in Regex.Matches(html, reStr, RegexOptions.IgnoreCase | RegexOptions.Singleline)
                       select new { t.Value, t.Index }).ToList();
            sb = new StringBuilder();
            lastIndex = 0;
            for (int i = 0; i < matches.Count; i++)
            {
                sb.Append(html.Substring(lastIndex, matches[i].Index - lastIndex));
                sb.Append(string.Format(EmphasisMarkMustache, i));
                lastIndex = matches[i].Index + matches[i].Value.Length;
                EmphasisMarkDict.Add(string.Format(EmphasisMarkMustache, i), matches[i].Value);
            }
            if(lastIndex <= html.Length - 1)
            {
                sb.Append(html.Substring(lastIndex));
            }

            html = sb.ToString();
            reStr = "<pinyin.*?</pinyin>";
            matches = (from Match t in Regex.Matches(html, reStr, RegexOptions.IgnoreCase | RegexOptions.Singleline)
                       select new { t.Value, t.Index }).ToList();
            sb = new StringBuilder();
            lastIndex = 0;
            for (int i = 0; i < matches.Count; i++)
            {
                sb.Append(html.Substring(lastIndex, matches[i].Index - lastIndex));
                sb.Append(string.Format(PinyinMustache, i));
                lastIndex = matches[i].Index + matches[i].Value.Length;
                PinyinDict.Add(string.Format(PinyinMustache, i), matches[i].Value);
            }
            if(lastIndex <= html.Length - 1)
            {
                sb.Append(html.Substring(lastIndex));
            }

            return sb.ToString();
        }
    }
}
