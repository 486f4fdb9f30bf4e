using System;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Library.MathType
{
    public abstract class EquationOutput
    {
        // 初始化最低限度的常见属性。 导出类构造函数可能具有额外的参数，也可能更改缺省值。
        protected EquationOutput(string outTranslator) {
            if (!string.IsNullOrEmpty(outTranslator))OutTranslator = outTranslator;
            else OutTranslator = string.Empty;
        }

        /// <summary>
        /// 所有数据类型所支持的函数。 将转换后的公式交给此输出类型。
        /// </summary>
        /// <returns>true表示 Put 成功，false表示失败</returns>
        public abstract bool Put();
        #region 数据字段 - 导出类L必须正确初始化
        /// <summary>
        /// 输出数据的特定类型。 例如，剪贴板缓冲区对象。
        /// </summary>
        public short Type { get; protected set; }

        /// <summary>
        /// 此类型的特定格式。 导出类必须添加合法值。
        /// </summary>
        public short Format { get; protected set; }

        // 转换后的公式内容
        public string Equation { get; set; }
        // 翻译器ID，如MathJax-MathML.tdl，空表示不翻译。
        public string OutTranslator { get; set; }
        // 输出文件的名称。 仅适用于文件输出。
        public string FileName { get; set; }
        #endregion
    }
    /// <summary>
    /// 将公式数据输出到剪贴板。
    /// </summary>
    public abstract class EquationOutputClipboard : EquationOutput
    {
        protected EquationOutputClipboard(string outTranslator) : base(outTranslator) { Type = -2; FileName = string.Empty; }
    }
    /// <summary>
    /// 以CF_TEXT格式将公式文本放到剪贴板，调用方随后以Clipboard.GetText读取。
    /// </summary>
    public class EquationOutputClipboardText : EquationOutputClipboard
    {
        public EquationOutputClipboardText() : this(null) { }
        public EquationOutputClipboardText(string outTranslator) : base(outTranslator) { Format = 7; }
        public override Boolean Put()
        {
            // MathType未返回文本时剪贴板内容已由MathType放置
            if (string.IsNullOrEmpty(Equation)) return true;
            try
            {
                Clipboard.SetText(Equation);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
