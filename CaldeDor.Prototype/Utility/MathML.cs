using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Utility
{
    public static class MathML
    {
        private const string Namespace = "http://www.w3.org/1998/Math/MathML";

        /// <summary>
        /// 去掉剪贴板MathML(Word或MathType译出)中的声明, 注释, annotation, semantics, 命名空间前缀和标签间空白
        /// </summary>
        public static string Clean(string mathML)
        {
            mathML = Regex.Replace(mathML, @"<\?.*?\?>|<!--.*?-->|<annotation(-xml)?\b.*?</annotation(-xml)?>|</?(\w+:)?semantics\b[^>]*>", "", RegexOptions.Singleline);
            mathML = Regex.Replace(mathML, @"<(/?)\w+:", "<$1");
            mathML = Regex.Replace(mathML, @"\s+xmlns(:\w+)?\s*=\s*(""[^""]*""|'[^']*')", "");
            return Regex.Replace(mathML, @">\s+<", "><").Trim();
        }

        /// <summary>
        /// math元素的内容(不含math标签)
        /// </summary>
        public static string GetContent(string mathML)
        {
            Match m = Regex.Match(mathML, @"<math\b[^>]*>(.*)</math>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : mathML;
        }

        /// <summary>
        /// 加上mml命名空间前缀, 作为纯文本粘贴时Word(2007及以上)将其转为公式
        /// </summary>
        public static string AddOMathNamespace(string mathML)
        {
            mathML = Regex.Replace(Normalize(mathML), @"<(/?)(\w+)", "<$1mml:$2");
            return mathML.Replace("<mml:math ", "<mml:math xmlns:mml=\"" + Namespace + "\" ");
        }

        /// <summary>
        /// 整理为MathType的MathML输入翻译器可读的XML(带命名空间)
        /// </summary>
        public static string AddEqFormater(string mathML)
        {
            return Normalize(mathML).Replace("<math ", "<math xmlns=\"" + Namespace + "\" ");
        }

        /// <summary>
        /// 去掉原有命名空间, math的属性值加引号, HTML实体解码, 使其成为合式XML
        /// </summary>
        private static string Normalize(string mathML)
        {
            mathML = Clean(mathML);
            string attributes = Regex.Match(mathML, @"<math\b([^>]*)>", RegexOptions.IgnoreCase).Groups[1].Value;
            attributes = Regex.Replace(attributes, @"(\w+)\s*=\s*([^\s""'>]+)", "$1=\"$2\"");
            return Misc.HtmlEntityDecode("<math " + attributes.Trim() + ">" + GetContent(mathML) + "</math>");
        }
    }
}
