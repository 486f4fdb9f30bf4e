/*
 * For each entry of MathDict, writes the value, passed through MathML.AddEqFormater, as UTF-8 text
 * to a file named after the key in the cache folder. It then uses Word's Find to locate each
 * occurrence of the key and replaces it with the equation MathType converts from that file via the
 * clipboard.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Web;
using Microsoft.Win32;
using System.Drawing.Imaging;
using HtmlAgilityPack;
using CaldeDor.Prototype.Library.MathType;
using CaldeDor.Prototype.Utility;
namespace CaldeDor.Prototype.Library.Office
{
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.Security.Cryptography;
    using Aspose.Words;
    using System.Data;

    public partial class WordOperator:IDisposable
    {
        private void HtmlReplaceWithEQ(string cache)
        {
            foreach (KeyValuePair<string,string> kv in MathDict)
            {
                string s = MathML.AddEqFormater(kv.Value);
                // The path is built by plain concatenation, so cache "C:\tmp\" and key "EQ1" give
                // "C:\tmp\EQ1.txt".
                string filePath = cache + kv.Key + ".txt";
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(s);
                    fs.Write(data, 0, data.Length);
                }
                wordApp.Selection.Find.ClearFormatting();
                wordApp.Selection.Find.Text = kv.Key;
                Thread.Sleep(5);
                bool success = false;
                // Runs at most MaxCoverTime + 1 attempts; an exception from Word or MathType is
                // swallowed and the next attempt starts searching again.
                for (int i = 0; !success && i <= MaxCoverTime; i++)
                {
                    try
                    {
                        do
                        {
                            // Searches forward without case, whole-word or wildcard matching,
                            // wrapping around the document (Wrap 1) and replacing nothing, so the
                            // loop ends only when no placeholder is found.
                            wordApp.Selection.Find.Execute(Type.Missing, false, false, false, false, false, true, 1, true, Type.Missing, 0);
                            if (wordApp.Selection.Find.Found)
                            {
                                using (EquationConverter equation = new EquationConverter())
                                {
                                    if (equation.Convert(new EquationInputFileText(filePath, "MathML"), new EquationOutputClipboardText()))
                                    {
                                        // Deleting the found placeholder before pasting puts the
                                        // clipboard equation in its place, so the next Find cannot
                                        // match it again.
                                        wordApp.Selection.Delete();
                                        wordApp.Selection.Paste();
                                        equation.CloseMathtype();
                                    }
                                    else
                                    {
                                        // 占位符未被替换，继续查找只会再次找到它
                                        break;
                                    }
                                }
                            }
                        } while (wordApp.Selection.Find.Found);
                        // Reached both when Find stops matching and after the break, so neither
                        // case is retried.
                        success = true;
                    }
                    catch (Exception ex)
                    { }
                }

            }
        }
    }
}
