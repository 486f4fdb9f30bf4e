/*
 * Replaces each key of EmphasisMarkDict found in the Word document with the text inside that
 * entry's emphasismark tags, typed with an emphasis mark, searching each key again until Find
 * reports no hit.
 */
using System;
using System.Collections.Generic;
using CaldeDor.Prototype.Library;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Library.Office
{
    /// <summary>
    /// WORD操作（カスタマイズ用）
    /// </summary>
    public partial class WordOperator : IDisposable
    {
            #region 編集 - HTML出力用

            /// <summary>
            /// HTML出力編集その２：傍点くくりをWORDの傍点付き文字で置き換え
            /// </summary>
            private void HtmlReplaceWithEmphasisMark()
            {
                Regex InsideHtmlregex;
                Match InsideHtmlmatch;
                // The lazy group with Singleline stops at the first closing tag, even across
                // lines; "<emphasismark>ABC</emphasismark>" yields "ABC".
                InsideHtmlregex = new Regex("<emphasismark>(?<mark>.*?)</emphasismark>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                foreach (KeyValuePair<string, string> mark in EmphasisMarkDict)
                {
                    // 検索する前にクリア
                    wordApp.Selection.Find.ClearFormatting();
                    wordApp.Selection.Find.Text = mark.Key;

                    do
                    {
                        // Searches forward; Wrap 1 continues past the document end, and Replace 0
                        // only selects the hit so the code below can rewrite it.
                        wordApp.Selection.Find.Execute(Type.Missing, false, false, false, false, false, true, 1, true, Type.Missing, 0);
                        if (wordApp.Selection.Find.Found)
                        {
                            // Matches the entry's value, not the found text.
                            InsideHtmlmatch = InsideHtmlregex.Match(mark.Value);
                            if (InsideHtmlmatch.Success)
                            {
                                // Deleting the key first leaves an empty selection, so the
                                // emphasis font applies to the typed text.
                                wordApp.Selection.Delete();
                                wordApp.Selection.Font.EmphasisMark = 1;
                                wordApp.Selection.TypeText(InsideHtmlmatch.Groups["mark"].Value);
                            }
                        }
                    } while (wordApp.Selection.Find.Found);
                }
            }

            #endregion
    }
}
