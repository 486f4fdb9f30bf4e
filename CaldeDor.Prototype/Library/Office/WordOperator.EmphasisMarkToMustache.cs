/*
 * Replaces each run of emphasis-marked text in the Word document with a numbered key, storing the
 * original text, wrapped by EmphasisMarkTag, in EmphasisMarkDict under that key.
 */
namespace CaldeDor.Prototype.Library.Office
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Net.Mail;


	public partial class WordOperator : IDisposable
	{
		private void WordEmphasisMarkToMustache()
		{
			wordApp.Selection.Find.ClearFormatting();
			wordApp.Selection.Find.Font.EmphasisMark = 1;
			wordApp.Selection.Find.Text = string.Empty;
			do
			{
				// Searches forward by format only, with wrapping and no replacement; a match
				// becomes the selection.
				wordApp.Selection.Find.Execute(Type.Missing, false, false, false, false, false, true, 1, true, Type.Missing, 0);
				// Word文書の文字強調点が有効であるならばTrueが戻る
				if (wordApp.Selection.Find.Found)
				{
					// 強調点付き文字列取得
					string value = string.Format(EmphasisMarkTag, wordApp.Selection.Text);
					// 辞書登録用番号生成
					string key = string.Format(EmphasisMarkMustache, EmphasisMarkDict.Count);
					// 辞書登録
					EmphasisMarkDict.Add(key, value);
					wordApp.Selection.Delete();
					// Clearing the mark before typing keeps the inserted key from matching again
					// and looping endlessly.
					wordApp.Selection.Font.EmphasisMark = 0;
					wordApp.Selection.TypeText(key);
				}
			}
			while (wordApp.Selection.Find.Found);
		}
	}
}
