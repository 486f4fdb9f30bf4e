/*
 * Converts an HTML string into a Word file saved at a path that does not overwrite an existing
 * file. The HTML is either handed to HtmlToAsposeWord when Kingsoft Office is selected, or
 * decoded, has its images stored in a cache folder and is written as UTF-8 HTML. The open wordDoc
 * is then replaced by that file, and styles, print view, image sizing and equation, pinyin and
 * emphasis replacements are applied before saving.
 */
namespace CaldeDor.Prototype.Library.Office
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Text;

	using HtmlAgilityPack;

	using CaldeDor.Prototype.Utility;

	public partial class WordOperator : IDisposable
	{
		public void HtmlToWord(string filePath, string html)
		{
			string fileNameNoExt = Path.GetFileNameWithoutExtension(filePath);
			string fileExt = Path.GetExtension(filePath);
			string originalFilePath = filePath;

			bool freeNameFound = false;
			int existFileCount = 1;
			// Tries numbered names until one is free, e.g. a.docx, then a_1.docx, then a_2.docx.
			while (!freeNameFound)
			{
				if (File.Exists(filePath))
				{
					filePath = originalFilePath.Replace(fileNameNoExt + fileExt
						, fileNameNoExt + "_" + existFileCount + fileExt);

					existFileCount++;
					continue;
				}

				freeNameFound = true;
			}

			// check and add a item in cache
			string cacheFolder = Cache.AddItem();
			string docFilePath = cacheFolder + Guid.NewGuid().ToString() + ".html";
			string imgFolder = cacheFolder + Guid.NewGuid().ToString();
			if (!Directory.Exists(imgFolder))
			{
				Directory.CreateDirectory(imgFolder);
			}
			
			html = HtmlPreReplace(html);

			if (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.KingsoftOffice)
			{
				// try to 'Aspose.Word' instead 'Microsoft.Word'
				docFilePath = HtmlToAsposeWord(html);
			} 
			else
			{
				html = Misc.HtmlEntityDecode(html);
				html = Misc.HtmlImageSourceToBitmap(html, imgFolder);
				File.WriteAllText(docFilePath, html, Encoding.UTF8);
			}

			// Closes the current document without saving, then opens the HTML as a web page
			// (format 7) with UTF-8 code page 65001, matching the encoding used when writing.
			wordDoc.Close(0);
			wordDoc = wordApp.Documents.Open(docFilePath, false, false, false, Type.Missing, Type.Missing,
				false, Type.Missing, Type.Missing, 7, 65001);
			WordSetStyles();
			wordApp.ActiveWindow.ActivePane.View.ShowAll = false;


			// 在轉檔時不寫在一起p移的話，轉到。docx會發生小錯誤
			if (wordApp.ActiveWindow.View.SplitSpecial == 0)
			{
				wordApp.ActiveWindow.ActivePane.View.Type = 3;
			}
			else
			{
				wordApp.ActiveWindow.View.Type = 3;
			}


			// override pictures max size
			float pageWidth = wordDoc.PageSetup.PageWidth
						  - wordDoc.PageSetup.LeftMargin - wordDoc.PageSetup.RightMargin;
			int count = 0;
			// count == 0 forces at least one pass, so every shape is reset to 100% scale even when
			// no image is too wide.
			while (HasLargeImage(wordDoc, pageWidth) || count == 0)
			{
				foreach (dynamic dynShape in wordDoc.InlineShapes)
				{
					if (dynShape.Width == -1)
					{
						continue;
					}

					dynShape.LockAspectRatio = -1;
					dynShape.ScaleHeight = 100f;
					dynShape.ScaleWidth = 100f;

					if (dynShape.Width > pageWidth)
					{
						dynShape.Width = pageWidth;
					}

					// Example: a 40pt picture beside 12pt text gives offset 14, lowering it 14pt
					// to centre it on the line.
					float fontOffset = (dynShape.Height - dynShape.Range.Font.Size) / 2;
					dynShape.Range.Font.Position = -fontOffset;

					if (OfficeArtisan.SelectedOfficeArtisan != SelectedOfficeArtisan.KingsoftOffice)
					{
						dynShape.LinkFormat.SavePictureWithDocument = true;
					}
				}

				count++;
			}

			HtmlReplaceWithEQ(cacheFolder);
			HtmlReplaceWithPinyinMark();
			HtmlReplaceWithEmphasisMark();

			// The extension check is case-sensitive, so ".DOCX" falls through to format 16.
			if (fileExt == ".doc")
			{
				wordDoc.SaveAs(filePath, 0);
			}
			else if (fileExt == ".docx")
			{
				wordDoc.SaveAs(filePath, 12);
			}
			else
			{
				wordDoc.SaveAs(filePath, 16);
			}

			wordDoc.Close(-1);
		}
	}
}
