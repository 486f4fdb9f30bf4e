/*
 * For each MathDict entry, finds the key text through Word's selection and replaces every
 * occurrence with the namespaced value by pasting it from the clipboard. Failed clipboard or Word
 * calls are retried, then ignored.
 */
using System;
using System.Collections.Generic;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Library.Office
{
    /// <summary>
    /// Wordを操作するクラス
    /// </summary>
    public partial class WordOperator : IDisposable
    {
        /// <summary>
        /// 数式のHTMLのの順方向置換処理
        /// </summary>
        private void HtmlReplaceWithOMath() {
            foreach (KeyValuePair<string, string> pair in MathDict) {
                string omath = MathML.AddOMathNamespace(pair.Value);
                wordApp.Selection.Find.ClearFormatting();
                wordApp.Selection.Find.Text = pair.Key;

                do
                {
                    // Searches forward with wrap 1 (wdFindContinue) and replace 0 (wdReplaceNone),
                    // so it only selects the next match for the steps below.
                    wordApp.Selection.Find.Execute(
                        Type.Missing, false, false, false, false, 
                        false, true, 1, true, 
                        Type.Missing, 0);
                    if (wordApp.Selection.Find.Found) {
                        bool ret = false;
                        bool deleted = false;
                        // Makes up to MaxCoverTime + 1 attempts, and exceptions are swallowed, so
                        // a busy clipboard just means another try.
                        for (int i = 0; !ret && i <= MaxCoverTime; i++) {
                            try {
                                System.Windows.Forms.Clipboard.Clear();
                                System.Windows.Forms.Clipboard.SetText(omath);
                                // Deletes only once, so a retry after a failed paste doesn't
                                // delete text beyond the match.
                                if (!deleted) {
                                    wordApp.Selection.Delete();
                                    deleted = true;
                                }
                                wordApp.Selection.Paste();
                                ret = true;
                            } catch (Exception) { }
                        }
                        // If the match was never deleted, stop this key, since Find would keep
                        // landing on the same text.
                        if (!deleted) {
                            break;
                        }
                    }
                } while (wordApp.Selection.Find.Found);
            }
        }        
    }
}
