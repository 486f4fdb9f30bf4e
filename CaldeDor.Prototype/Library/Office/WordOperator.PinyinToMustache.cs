/*
 * Replaces phonetic-guide equation fields in the open Word document with numbered placeholder
 * text, recording each placeholder's replacement markup in PinyinDict. Each field's code is tried
 * against two patterns, and a matching field is selected, deleted and overwritten with its
 * placeholder.
 */
namespace CaldeDor.Prototype.Library.Office
{
    using System;
    using System.Drawing;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Manipulate the Word file by calling Word Object Library which contains non-cross-platform code and thus usable in Windows only.
    /// </summary>
    public partial class WordOperator : IDisposable
    {
        private void WordPinyinToMustache()
        {
            var simplePattern = new Regex(@"^\s*EQ\s*\\\*\s*jc\d\s*\\\*\s*""Font:\S*?""\s*\\\*\s*hps\d*?\s*\\o\s*(|\\ad|\\al|\\ar)\(\\s\s*\\up\s*\d*?\((?<pinyin>.*?)\),(?<text>\S*?)\)$", RegexOptions.IgnoreCase);
            var complexPattern = new Regex(@"^\s*EQ\s*\\\*\s*jc\d\s*\\\*\s*hps\d*?\s*\\o\s*(|\\ad|\\al|\\ar)\(\\s\s*\\up\s*\d*?\((?<pinyin>.*?)\),(?<text>\S*?)\)$", RegexOptions.IgnoreCase);
            // Field codes stay shown while the fields are scanned and are toggled back at the end.
            wordDoc.Fields.ToggleShowCodes();
            foreach (var fld in wordDoc.Fields)
            {
                // Fields of any other type are left untouched.
                if (fld.Type == 49)
                {
                    fld.Select();
                    Match m = simplePattern.Match(fld.Code.Text);

                    if (m.Success)
                    {
                        var pinyinInlayTag = string.Format(PinyinTag, m.Groups["text"], m.Groups["pinyin"]);
                        // The key comes from the current entry count, so the first match gets 0
                        // and the next gets 1.
                        var pinyinMustache = string.Format(PinyinMustache, PinyinDict.Count);
                        PinyinDict.Add(pinyinMustache, pinyinInlayTag);
                        wordApp.Selection.Delete();
                        wordApp.Selection.TypeText(pinyinMustache);
                    }
                    else
                    {
                        // Tried only when the font-switch pattern fails; a field that matches
                        // neither pattern stays as it is.
                        m = complexPattern.Match(fld.Code.Text);
                        if (m.Success)
                        {
                            var pinyinInlayTag = string.Format(PinyinTag, m.Groups["text"], m.Groups["pinyin"]);
                            var pinyinMustache = string.Format(PinyinMustache, PinyinDict.Count);
                            PinyinDict.Add(pinyinMustache, pinyinInlayTag);
                            wordApp.Selection.Delete();
                            wordApp.Selection.TypeText(pinyinMustache);
                        }
                    }
                }
            }
            wordDoc.Fields.ToggleShowCodes();
        }
    }
}
