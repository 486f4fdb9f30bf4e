/*
 * Turns the open Word document into one self-contained HTML string, and turns an HTML fragment
 * into a .docx file. WordToHtmlWorker first rewrites the document in place with the Word* helpers,
 * then saves it as filtered HTML in a fresh cache folder and closes it. It then sanitizes that
 * file, embeds its images and expands the placeholders. Since wordDoc is closed, it can't be used
 * after this call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using Aspose.Words;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        private string WordToHtmlWorker()
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(wordDoc.FullName);

            // Any failure of the conversion is ignored, and the export goes on with the document
            // as it is.
            try { wordDoc.Convert(); } catch { } 

            
            string cacheFolder = Utility.Cache.AddItem();

            // The paths are joined by plain concatenation, so the folder returned by AddItem must
            // end with a separator.
            string tempHtml = cacheFolder + name + ".html";
            string tempFolder = cacheFolder + name + ".files";

            WordNormalWebStyleLineSpaceZero();
            WordFrameParagraphFormatReset();
            WordPinyinToMustache();
            WordFieldFormulaToMathMustache();
            // The equation rewrites run only under Microsoft Office 2007 or later.
            if (Utility.OfficeArtisan.SelectedOfficeArtisan == Utility.SelectedOfficeArtisan.MicrosoftOffice && Utility.OfficeArtisan.MicrosoftOfficeVersion >= Utility.MicrosoftOfficeVersion.V2007)
            {
                WordOMathToMathMustache();
                WordShapeEquationToMathMustache();
                WordInlineShapeEquationToMathMustache();
            }

            WordEmphasisMarkToMustache();

            // Code page 65001 is UTF-8, which matches the encoding the sanitizer uses to read the
            // file back.
            wordDoc.WebOptions.Encoding = 65001;
            wordDoc.WebOptions.AllowPNG = true;
            wordDoc.WebOptions.RelyOnCSS = true;
            wordDoc.WebOptions.OptimizeForBrowser = true;
            // 10 = wdFormatFilteredHTML
            wordDoc.SaveAs(tempHtml, 10);

            // The document is closed before its saved HTML is read.
            wordDoc.Close(-1);

            string content = string.Empty;
            using (HtmlSanitizer hs = new HtmlSanitizer())
            {
                content = hs.SanitizeFile(tempHtml, Encoding.UTF8);
            }

            // Images in tempFolder are inlined as base64 so the result needs no companion folder.
            content = Utility.Misc.HtmlImageSourceToBase64String(content, tempFolder);

            content = ReplaceMustache(content);

            try { Clipboard.Clear(); } catch { }

            return content;
        }

        private string HtmlToAsposeWord(string html)
        {
            // Wraps the fragment in a minimal UTF-8 page before Aspose parses it.
            string template = "<!DOCTYPE html><html><head><meta charset=\"UTF-8\"></head><body>{0}</body></html>";
            string path = System.Windows.Forms.Application.StartupPath + "\\Cache\\";
            string uid = Guid.NewGuid().ToString();

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path + uid + ".docx", true))
            {
                sw.Write(string.Format(template, html));
            }
            Document doc = new Document();
            DocumentBuilder builder = new DocumentBuilder(doc);
            builder.InsertHtml(string.Format(template, html));
            // Saves to the same path as the file written above and returns that path.
            doc.Save(path + uid + ".docx");
            return path + uid + ".docx";
        }
    }
}
