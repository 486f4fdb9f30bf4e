/*
 * Stand-in for the paid Aspose.Words library, written from its callers (WordOperator.WordToHtmlWorker.cs): only the
 * members they use. Save writes a minimal .docx whose document.xml holds an altChunk per InsertHtml
 * call, each pointing at an HTML part (word/afchunk.htm) that Word imports when it opens the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;

namespace Aspose.Words
{
    public class Document
    {
        internal readonly List<string> Html = new List<string>();

        public void Save(string fileName)
        {
            const string rels = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            StringBuilder body = new StringBuilder();
            using (Package package = Package.Open(fileName, FileMode.Create))
            {
                PackagePart main = package.CreatePart(new Uri("/word/document.xml", UriKind.Relative),
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                package.CreateRelationship(main.Uri, TargetMode.Internal, rels + "/officeDocument");
                for (int i = 0; i < Html.Count; i++)
                {
                    PackagePart chunk = package.CreatePart(new Uri("/word/afchunk" + (i == 0 ? "" : i.ToString()) + ".htm", UriKind.Relative), "text/html");
                    using (StreamWriter sw = new StreamWriter(chunk.GetStream(), Encoding.UTF8))
                        sw.Write(Html[i]);
                    body.Append("<w:altChunk r:id=\"" + main.CreateRelationship(chunk.Uri, TargetMode.Internal, rels + "/aFChunk").Id + "\"/>");
                }
                using (StreamWriter sw = new StreamWriter(main.GetStream(), new UTF8Encoding(false)))
                    sw.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\""
                        + rels + "\"><w:body>" + body + "</w:body></w:document>");
            }
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;

        public DocumentBuilder(Document doc)
        {
            document = doc;
        }

        public void InsertHtml(string html)
        {
            document.Html.Add(html);
        }
    }
}
