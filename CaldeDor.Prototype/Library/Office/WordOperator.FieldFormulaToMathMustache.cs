/*
 * Replaces each formula field in the Word document with a Mustache-style key and stores that
 * field's MathML under the key in MathDict. For each field it rewrites the field code, copies the
 * field to the clipboard, converts the copied equation to MathML text, then cleans and wraps that
 * text. It then deletes the field and types the key in its place. The selection and the clipboard
 * carry data between these steps, so selecting, copying, converting and reading must happen in
 * that order within one attempt.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using CaldeDor.Prototype.Library.MathType;

using wd = Aspose.Words;
using mt = CaldeDor.Prototype.Utility.MathML;
using eq = CaldeDor.Prototype.Library.MathType.EquationConverter;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        /// <summary>
        /// 將公式域轉換為 MathML, 並以 Mustache 標記取代原公式
        /// </summary>
        private void WordFieldFormulaToMathMustache()
        {          
            foreach (dynamic field in wordDoc.Fields)
            {
                // Only fields of type 49 that have code text are converted; all other fields stay
                // as they are.
                if (field.Type == 49) //公式域
                if (field.Code.Text != null)
                {
                    WordFieldFormulaPreReplace(field);

                    bool isComplete = false;
                    int retryCount = 0;

                    System.Threading.Thread.Sleep(80);

                    // Allows up to MaxCoverTime + 1 attempts; a thrown exception or a false result
                    // from Convert both lead to another try, and a field that never succeeds stays
                    // in the document.
                    while (isComplete == false && retryCount <= MaxCoverTime)
                    {
                        try                        
                        {             
                            field.Select();
                            wordApp.Selection.Copy();

                            using (EquationConverter converter = new EquationConverter())
                                if(converter.Convert(new EquationInputClipboardEmbeddedObject(), new EquationOutputClipboardText("MathJax-MathML.tdl")))
                                {
                                    string mathML = mt.GetContent(mt.Clean(Clipboard.GetText()));
                                    mathML = string.Format(MathTag, mathML, "inline");
                                    mathML = WordFieldFormulaPostReplace(mathML).Replace("<mi>e</mi><mi>q</mi>", "");
                                    // The key's number is the dictionary count before adding, so
                                    // the first key uses 0 and the second uses 1.
                                    string mathKey = string.Format(MathMustache, MathDict.Count);


                                    MathDict.Add(mathKey, mathML);


                                    wordApp.Selection.Delete();

                                    // Clears these font settings on the selection so the typed key
                                    // does not take on these marks.
                                    wordApp.Selection.Font.EmphasisMark = 0;                                  
                                    wordApp.Selection.Font.Underline = 0;
                                    wordApp.Selection.Font.StrikeThrough = false;
                                    wordApp.Selection.Font.DoubleStrikeThrough = false;
                                    wordApp.Selection.Font.Subscript = false;
                                    wordApp.Selection.Font.Superscript = false;
                                    wordApp.Selection.TypeText(mathKey);

                                    isComplete = true;
                                }                     
                        }
                        catch (Exception)
                        {
                        }

                        retryCount++;
                    }
                }
            }
        }
    }
}
