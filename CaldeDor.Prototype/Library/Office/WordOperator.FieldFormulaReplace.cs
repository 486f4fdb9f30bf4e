/*
 * Makes a Word field's code text ASCII-only by turning other characters into numeric entities,
 * then rejoins those entities once they come back split into separate MathML tokens in the
 * generated HTML.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Library.Office
{
	public partial class WordOperator : IDisposable
	{
		#region 辅助方法。

		void WordFieldFormulaPreReplace(object field)
		{
			var fieldChars = ((string)((dynamic)field).Code.Text).ToCharArray().Select(c => c.ToString()).ToArray();
			for (int i = 0; i < fieldChars.Length; i++)
			{
				// Reads the UTF-16 code unit, so each half of a surrogate pair is handled
				// separately.
				var code = BitConverter.ToUInt16(Encoding.Unicode.GetBytes(fieldChars[i]), 0);
				if (code <= 128)
					continue;
				switch (code)
				{
					case 8212://'—'
					case 65293://'－'
					case 8722://'−'
						fieldChars[i] = "-";
						break;
					case 61480:
						fieldChars[i] = "(";
						break;
					case 61481:
						fieldChars[i] = ")";
						break;
					default:
						// Other characters become decimal entities, e.g. code 960 becomes
						// "&#960;".
						fieldChars[i] = string.Concat("&#", code, ";");
						break;
				}
			}
			((dynamic)field).Code.Text = string.Join(string.Empty, fieldChars);
		}

		string WordFieldFormulaPostReplace(string html)
		{
			// Matches an entity that was split into "&", "#", the digits and ";" tokens, and
			// rebuilds it as one operator.
			var invalidOperators = new Regex("<mo>&#x0026;</mo><mo>&#x0023;</mo><mn>(?<unicode>\\d+)</mn><mo>;</mo>");
			return invalidOperators.Replace(html, m => string.Concat("<mo>&#", m.Groups["unicode"], ";</mo>"));
		}
		#endregion
	}
}
