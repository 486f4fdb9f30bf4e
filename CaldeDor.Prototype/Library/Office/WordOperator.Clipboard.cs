/*
 * Turns the Windows clipboard into a string or a saved file by way of the Word document held in
 * wordApp and wordDoc. ClipboardPaste checks the clipboard formats and picks one of two private
 * paths. The rich path pastes into Word, rewrites the content, saves it as HTML and cleans that
 * file. The plain path reads HTML or text straight from the clipboard. Both paths close wordDoc,
 * so a document must be open before each ClipboardPaste call. ClipboardSaveWord instead pastes
 * into Word and keeps the result as a .docx file.
 */
using CaldeDor.Prototype.Utility;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Library.Office
{
    /// <summary>
    /// Interop.Word Class
    /// COM 참조 - Microsoft Word 16.0 Object Library
    /// </summary>
    /// <remarks>
    /// http://www.codeproject.com/Articles/302084/Controlling-Word-Applications-using-Csharp
    /// https://msdn.microsoft.com/ja-jp/library/office/ff196165.aspx
    /// https://stackoverflow.com/questions/2642850/drawing-black-outline-around-text-in-a-winform-label/2645614#2645614
    /// Find and Replace with Wildcards for Whole Words Only #6292 - https://github.com/PHPOffice/PHPWord/issues/29
    /// </remarks>
    public partial class WordOperator : IDisposable
    {

        #region Clipboard

        /// <summary>
        /// Clipboard 붙여넣기
        /// </summary>
        /// <returns>HTML 문자열</returns>
        public string ClipboardPaste()
        {
            IDataObject iData = Clipboard.GetDataObject();

            // RTF or any image format sends the data through Word, because only Word can turn
            // those into HTML. HTML or text alone skips Word.
            if (iData.GetDataPresent(DataFormats.Rtf)
                || iData.GetDataPresent(DataFormats.Bitmap)
                || iData.GetDataPresent(DataFormats.MetafilePict)
                || iData.GetDataPresent(DataFormats.Dib)
                || iData.GetDataPresent(DataFormats.EnhancedMetafile)
                || iData.GetDataPresent(DataFormats.Tiff))
            {
                return ClipboardPasteComplex(iData);
            }
            else
            {
                return ClipboardPasteSimple(iData);
            }
        }

        /// <summary>
        /// Microsoft Word 에서 Clipboard 데이터를 저장합니다.
        /// </summary>
        /// <returns></returns>
        public string ClipboardSaveWord()
        {
            try
            {
                // Each call gets a new GUID file name, so earlier saves in the same cache folder
                // are never overwritten.
                string temporaryFilePath = Cache.AddItem() + Guid.NewGuid().ToString() + ".docx";

                /* Clipboard 붙여넣기 */
                wordApp.Selection.PasteAndFormat(0);

                /* 문서 저장 */
                wordDoc.SaveAs(temporaryFilePath, 12);
                // A failure to clear the clipboard is ignored, so the saved path is still
                // returned.
                try
                {
                    Clipboard.Clear();
                }
                catch
                {
                }

                return temporaryFilePath;
            }
            catch (Exception)
            {
                // Any failure in the paste or the save gives an empty string instead of an
                // exception, so callers must check for "".
                return "";
            }
        }

        private string ClipboardPasteComplex(IDataObject iData)
        {

            string temporaryFolderPath = Cache.AddItem();
            string temporaryItemName = wordDoc.FullName;
            string temporaryFilePath = temporaryFolderPath + temporaryItemName + ".html";
            string temporaryImageFolder = temporaryFolderPath + temporaryItemName + ".files";

            /* Clipboard 붙여넣기 */
            try
            {
                // A failed paste is swallowed, and the rewrites below then run on whatever the
                // document already holds.
                wordApp.Selection.PasteAndFormat(0);
            }
            catch
            {
            }

            /* 글꼴 줄 간격 0 적용하기 */
            WordNormalWebStyleLineSpaceZero();

            /* 프레임 닫기 */
            WordFrameParagraphFormatReset();

            /* 병음(拼音) 치환 */
            WordPinyinToMustache();

            /* 수식(필드;Alt+F9) 치환 */
            WordFieldFormulaToMathMustache();

            /* 수식(MathType) 치환 */
            WordOMathToMathMustache();

            /* 매체(도형) 치환 */
            WordShapeEquationToMathMustache();

            /* 매체(InlineShape) 치환 */
            WordInlineShapeEquationToMathMustache();

            /* 기호(강조) 치환 */
            WordEmphasisMarkToMustache();

            // 65001 is the UTF-8 code page. It must match the Encoding.UTF8 that SanitizeFile uses
            // below to read the file back.
            wordDoc.WebOptions.Encoding = 65001;
            wordDoc.WebOptions.AllowPNG = true;
            wordDoc.WebOptions.RelyOnCSS = true;
            wordDoc.WebOptions.OptimizeForBrowser = true;

            // HTML 문서 저장(FORMAT_FILTERED_HTML)
            wordDoc.SaveAs(temporaryFilePath, 10);

            // Word Document 닫기
            wordDoc.Close(-1);

            /* Word Clipboard 데이터 posting 소독(다중 이미지 인식) */
            string temporaryFileData = string.Empty;
            using (HtmlSanitizer tagFilter = new HtmlSanitizer())
            {
                // The HTML file is sanitized after wordDoc is closed. Any step that needs the
                // document has to stay above the Close call.
                temporaryFileData = tagFilter.SanitizeFile(temporaryFilePath, Encoding.UTF8);
            }

            /* Image의 SRC를 Base64로 replace */
            temporaryFileData = Misc.HtmlImageSourceToBase64String(temporaryFileData, temporaryImageFolder);

            /* 문법을 변경합니다. */
            temporaryFileData = ReplaceMustache(temporaryFileData);

            return temporaryFileData;
        }

        private string ClipboardPasteSimple(IDataObject iData)
        {

            // The document is closed with 0 before anything is read, because this path never uses
            // Word.
            wordDoc.Close(0);
            string clipboardDatas = string.Empty;

            // HTML is preferred over Unicode text, and Unicode text over ANSI text. If none of
            // these is present, the result is an empty string.
            if (iData.GetDataPresent(DataFormats.Html))
            {
                using (HtmlSanitizer tagFilter = new HtmlSanitizer())
                {
                    clipboardDatas = tagFilter.SanitizeString(HtmlFragment.GetFromClipboard(false));
                }
            }
            else if (iData.GetDataPresent(DataFormats.UnicodeText))
            {
                clipboardDatas = iData.GetData(DataFormats.UnicodeText).ToString();
            }
            else if (iData.GetDataPresent(DataFormats.Text))
            {
                clipboardDatas = iData.GetData(DataFormats.Text).ToString();
            }
            else
            {
                clipboardDatas = string.Empty;
            }

            return clipboardDatas;
        }

        #endregion
    }
}
