/*
 * Replaces each equation in the Word document with a typed placeholder key and stores its MathML,
 * wrapped by MathTag with "block" or "inline", in MathDict under that key. Each equation is
 * selected and copied, the clipboard text is read back with retries, cleaned and extracted, then
 * the equation is deleted and the key is typed in its place.
 */
using System;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator: IDisposable
    {
        
        #region 公式轉MathMustache
        private void WordOMathToMathMustache()
        {
            // Has Word copy equations as MathML instead of linear text, which the Utility.MathML
            // calls then process.
            wordApp.Options.OMathCopyLF = false;
            foreach (dynamic oMath in wordDoc.OMaths)
            {
                bool success = false;
                int count = 0;
                System.Threading.Thread.Sleep(80);
                // Allows MaxCoverTime + 1 tries per equation; for example, 3 gives four tries,
                // after which the equation stays in place.
                while (success == false && count <= MaxCoverTime)
                {
                    try
                    {
                        oMath.Range.Select();
                        wordApp.Selection.Copy();
                        string clipboard = Utility.MathML.GetContent(Utility.MathML.Clean(Utility.Retry.Excute<string>(() => {
                            if (System.Windows.Forms.Clipboard.GetText() == string.Empty)
                            {
                                // An empty clipboard throws so that Retry.Excute can try the read
                                // again.
                                throw new Exception();
                            }
                            else
                            {
                                return System.Windows.Forms.Clipboard.GetText();
                            }
                        }, 10)));

                        // Type 0 is treated as a block equation and any other value as inline.
                        if (oMath.Type == 0)
                        {
                            clipboard = string.Format(MathTag, clipboard, "block");
                        }
                        else
                        {
                            clipboard = string.Format(MathTag, clipboard, "inline");
                        }

                        // The index comes from the current entry count, so the first stored
                        // equation gets 0, the next 1.
                        string key = string.Format(MathMustache, MathDict.Count);
                        MathDict.Add(key, clipboard);

                        wordApp.Selection.Delete();

                        //文跡格式變形
                        wordApp.Selection.Font.EmphasisMark = 0;
                        // The key is typed at the spot left by the deletion, so these settings
                        // keep it from inheriting that text's formatting.
                        wordApp.Selection.Font.Underline = 0;
                        wordApp.Selection.Font.StrikeThrough = false;
                        wordApp.Selection.Font.DoubleStrikeThrough = false;
                        wordApp.Selection.Font.Subscript = false;
                        wordApp.Selection.Font.Superscript = false;

                        wordApp.Selection.TypeText(key);

                        success = true;
                    }
                    catch (Exception)
                    {
                        // 擋掉 掛件Endnotes.PFE
                    }
                    count++;
                }
            }
        }
        #endregion 公式轉MathMustache
    }
}
