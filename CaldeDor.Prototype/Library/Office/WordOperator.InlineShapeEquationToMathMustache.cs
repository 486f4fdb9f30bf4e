/*
 * Replaces each embedded equation object in the open Word document with a numbered placeholder,
 * storing its MathML (wrapped in MathTag) in MathDict under that key. For each inline shape of
 * type 1 or 2 whose OLE class type contains "Equation", it copies the shape via the clipboard,
 * converts the copied object to MathML text, deletes the shape and types the key in its place.
 */
using System;
using System.Linq;
using System.Text;
using Aspose.Words;
using CaldeDor.Prototype.Library.MathType;
using CaldeDor.Prototype.Utility;
using HtmlAgilityPack;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        void WordInlineShapeEquationToMathMustache()
        {
            foreach (dynamic shape in wordDoc.InlineShapes)
            {
                if ((shape.Type == 1 || shape.Type == 2) && shape.OLEFormat.ClassType.Contains("Equation"))
                {
                    bool success = false;
                    int attemptCount = 0;
                    System.Threading.Thread.Sleep(80);
                    // Attempts count from 0 through MaxCoverTime inclusive, so there are up to
                    // MaxCoverTime + 1 tries; any exception is swallowed and counts as a failed
                    // try.
                    while (!success && attemptCount <= MaxCoverTime)
                    {

                        try
                        {
                            shape.Select();
                            wordApp.Selection.Copy();
                            
                            using (EquationConverter converter = new EquationConverter())
                            {
                                if (converter.Convert(new EquationInputClipboardEmbeddedObject(), new EquationOutputClipboardText("MathJax-MathML.tdl")))
                                {
                                    string math = MathML.GetContent(MathML.Clean(System.Windows.Forms.Clipboard.GetText()));
                                    math = string.Format(MathTag, math, "inline");

                                    {
                                        // The index is MathDict.Count before the add, so the first
                                        // equation gets 0 and the next gets 1.
                                        string mathKey = string.Format(MathMustache, MathDict.Count);
                                        MathDict.Add(mathKey, math);


                                        wordApp.Selection.Delete();
                                        // These resets make the typed key carry none of the
                                        // removed shape's character formatting.
                                        wordApp.Selection.Font.EmphasisMark = 0;
                                        wordApp.Selection.Font.Underline = 0;
                                        wordApp.Selection.Font.StrikeThrough = false;
                                        wordApp.Selection.Font.DoubleStrikeThrough = false;
                                        wordApp.Selection.Font.Subscript = false;
                                        wordApp.Selection.Font.Superscript = false;
                                        wordApp.Selection.TypeText(mathKey);
                                        success = true;
                                    }

                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                        attemptCount++;
                    }
                }
            }
        }
    }
}
