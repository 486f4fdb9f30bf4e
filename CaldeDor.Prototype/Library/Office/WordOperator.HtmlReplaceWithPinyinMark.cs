/*
 * Replaces each PinyinDict key found in the Word document with the inner text of the pinyin tag in
 * its value, and attaches that tag's pinyin attribute as a phonetic guide.
 */
using System;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        private void HtmlReplaceWithPinyinMark()
        {
            // Lazily captures the pinyin attribute and inner text of the first tag, and lets
            // matches span line breaks.
            var pinyinRegex = new Regex(@"<pinyin pinyin=""(?<pinyin>.*?)"">(?<text>.*?)</pinyin>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (var kv in PinyinDict)
            {
                wordApp.Selection.Find.ClearFormatting();
                wordApp.Selection.Find.Text = kv.Key;
                do
                {
                    // Searches forward from the selection and wraps around, selecting each hit
                    // without replacing it.
                    wordApp.Selection.Find.Execute(Type.Missing, false, false, false, false, false, true, 1, true, Type.Missing, 0);
                    if (wordApp.Selection.Find.Found)
                    {
                        var match = pinyinRegex.Match(kv.Value);
                        if (match.Success)
                        {
                            wordApp.Selection.Text = match.Groups["text"].Value;
                            // Applied after the text is replaced, so the guide covers the new
                            // text.
                            wordApp.Selection.Range.PhoneticGuide(match.Groups["pinyin"].Value, 2);
                        }
                    }
                } while (wordApp.Selection.Find.Found);
            }
        }
    }
}
