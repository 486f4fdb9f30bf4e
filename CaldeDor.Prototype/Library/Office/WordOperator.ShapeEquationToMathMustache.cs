/*
 * Replaces each equation object embedded in the Word document with a placeholder key, and stores
 * the equation's MathML under that key in MathDict. The shape is selected and copied to the
 * clipboard. EquationConverter then turns the clipboard object into MathML text on the clipboard.
 * The selection is overwritten with the key. The clipboard and the Word selection are shared
 * state, so these steps must run in this order.
 */
using System;
using System.Threading;
using CaldeDor.Prototype.Library.MathType;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        private void WordShapeEquationToMathMustache()
        {
            foreach (var shapeObject in wordDoc.Shapes)
            {
                // 7 = embedded OLE object, 10 = linked OLE object; other shapes have no OLEFormat to read
                if ((shapeObject.Type == 7 || shapeObject.Type == 10) && shapeObject.OLEFormat != null)
                {
                    if ((shapeObject.Type == 7 || shapeObject.Type == 10) && shapeObject.OLEFormat.ClassType.Contains("Equation"))
                    {
                        var success = false;
                        var attemptCount = 0;
                        Thread.Sleep(80);
                        // Allows up to MaxCoverTime + 1 attempts. Any exception in an attempt is
                        // swallowed and the next attempt starts over from selecting the shape.
                        while (!success && attemptCount <= MaxCoverTime)
                        {
                            try
                            {
                                // Copy must come before Convert, because the converter reads its
                                // input from the clipboard.
                                shapeObject.Select();
                                wordApp.Selection.Copy();
                                using (EquationConverter equ = new EquationConverter())
                                {
                                    if (equ.Convert(new EquationInputClipboardEmbeddedObject(), new EquationOutputClipboardText("MathJax-MathML.tdl")))
                                    {
                                        // Convert has just replaced the clipboard contents with
                                        // the MathML text.
                                        var mathML = MathML.GetContent(MathML.Clean(System.Windows.Forms.Clipboard.GetText()));

                                        // 7 = inline with text
                                        if (shapeObject.WrapFormat.Type != 7)
                                        {
                                            // MathTag takes the MathML as {0} and the display mode
                                            // as {1}.
                                            mathML = string.Format(MathTag, mathML, "block");
                                        }
                                        else
                                        {
                                            mathML = string.Format(MathTag, mathML, "inline");
                                        }

                                        // The key is numbered by the dictionary's current size, so
                                        // keys run 0, 1, 2… and none is reused while entries are
                                        // only added.
                                        var strKey = string.Format(MathMustache, MathDict.Count);
                                        MathDict.Add(strKey, mathML);

                                        wordApp.Selection.Delete();
                                        // Clears formatting inherited at the cursor so the key is
                                        // typed as plain text.
                                        wordApp.Selection.Font.EmphasisMark = 0;
                                        wordApp.Selection.Font.Underline = 0;
                                        wordApp.Selection.Font.StrikeThrough = false;
                                        wordApp.Selection.Font.DoubleStrikeThrough = false;
                                        wordApp.Selection.Font.Subscript = false;
                                        wordApp.Selection.Font.Superscript = false;
                                        wordApp.Selection.TypeText(strKey);

                                        // Ends the retry loop for this shape.
                                        success = true;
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
}
