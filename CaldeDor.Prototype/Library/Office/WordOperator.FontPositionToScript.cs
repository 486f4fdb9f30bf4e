/*
 * Converts characters that the open Word document raises or lowers by a nonzero font position into
 * true superscript or subscript. It then saves the result as a copy beside the original and closes
 * the document, returning false on any exception.
 */
using System;
using System.IO;



namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator:IDisposable
    {
        #region 修改上下标

        /// <summary>
        /// 修改上下标
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public bool WordFontPositionToScript()
        {
            try
            {
                foreach (dynamic f in wordDoc.Characters)
                {
                    if (f.Font.Position != 0)
                    {
                        // Position is reset to 0 before the positive check below, so a lowered
                        // character gets only the subscript flag.
                        if (f.Font.Position < 0)
                        {
                            f.Font.Position = 0;
                            f.Font.Subscript = true;
                        }
                        if (f.Font.Position > 0)
                        {
                            f.Font.Position = 0;
                            f.Font.Superscript = true;
                        }
                    }
                }
                // For C:\a\b.docx the copy is written to C:\a\Corrected~b.docx.
                string strFilePath = Path.GetDirectoryName(wordDoc.FullName) + "\\Corrected~" + Path.GetFileName(wordDoc.FullName);


                wordDoc.SaveAs(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                wordDoc.Close(-1);
                return true;
            }
            catch
            {
                // An exception here may leave the document partly changed and still open.
                return false;
            }

        }
        #endregion         
    }
}
