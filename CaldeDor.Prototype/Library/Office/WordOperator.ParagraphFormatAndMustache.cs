/*
 * Adjusts paragraph spacing in the open Word document and expands placeholder codes in HTML text.
 * The Word helpers work on the shared wordApp selection and wordDoc frames, and ReplaceMustache
 * runs three lookup dictionaries over a string in turn.
 */
using System;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Library.Office
{
    #region == WordOperator ==

    /// <summary>
    /// Word 操作器
    /// </summary>
    public partial class WordOperator : IDisposable
    {
        #region -- Word 方法 --

        /// <summary>设置段间距 - 普通(网站), 行距为0</summary>
        private void WordNormalWebStyleLineSpaceZero()
        {
            var normalWeb = WordGetStyle("普通(网站)");
            // The style lookup may return null, and then no spacing is changed.
            if (normalWeb != null)
            {
                // Points, automatic spacing and line-unit spacing are all set to zero before and
                // after.
                normalWeb.ParagraphFormat.SpaceAfter = 0;
                normalWeb.ParagraphFormat.SpaceAfterAuto = 0;
                normalWeb.ParagraphFormat.SpaceBefore = 0;
                normalWeb.ParagraphFormat.SpaceBeforeAuto = 0;
                normalWeb.ParagraphFormat.LineUnitBefore = 0;
                normalWeb.ParagraphFormat.LineUnitAfter = 0;
            }
        }

        /// <summary>段落格式 - 重置</summary>
        private void WordParagraphFormatReset()
        {
            // Reset applies to the whole story, and the selection stays covering the entire main
            // text afterward.
            wordApp.Selection.WholeStory();
            wordApp.Selection.ParagraphFormat.Reset();
        }

        /// <summary>文本框 - 重置段落格式</summary>
        private void WordFrameParagraphFormatReset()
        {
            foreach (var item in wordDoc.Frames)
            {
                // An exception on one frame is ignored so the remaining frames still get reset.
                try
                {
                    item.Range.ParagraphFormat.Reset();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion -- Word 方法 --

        #region -- 辅助方法 --

        /// <summary>替换占位代码</summary>
        private string ReplaceMustache(string html)
        {
            // Replacements run pinyin, then emphasis, then math, so each later pass also sees text
            // produced by earlier ones.
            foreach (var pair in PinyinDict)
            {
                html = html.Replace(pair.Key, pair.Value);
            }

            foreach (var pair in EmphasisMarkDict)
            {
                html = html.Replace(pair.Key, pair.Value);
            }

            foreach (var pair in MathDict)
            {
                html = html.Replace(pair.Key, pair.Value);
            }

            return html;
        }

        #endregion -- 辅助方法 --
    }

    #endregion == WordOperator ==
}
