using System;

namespace CaldeDor.Prototype.Library.MathType
{
    public abstract class EquationInput
    {
        // 初始化最低限度的常见属性。 导出类构造函数可能具有额外的参数，也可能更改缺省值。
        protected EquationInput(string inTranslator) {
            if (!string.IsNullOrEmpty(inTranslator))InTranslator = inTranslator;
            else InTranslator = string.Empty;
        }

        /// <summary>
        /// 所有数据类型所支持的函数。 对此输入类型的数据传输方式。
        /// </summary>
        /// <returns>true表示 Get 成功，false表示失败</returns>
        public abstract bool Get();

        /// <summary>
        /// 仅由MTEF格式的转换器/过滤器用于访问整理好的MTEF。
        /// </summary>
        /// <returns>true表示 GetMTEF 成功，false表示失败</returns>
        public abstract bool GetMTEF();
        #region 数据字段 - 导出类L必须正确初始化
        /// <summary>
        /// 输入数据的特定类型。 例如，剪贴板缓冲区对象。
        /// </summary>
        public short Type { get; protected set; }

        /// <summary>
        /// 此类型的特定格式。 导出类必须添加合法值。
        /// </summary>
        public short Format { get; protected set; }

        public string Equation { get; set; }
        // MTEF字节数组，即外部格式的二进制公式。 当Get()返回真值时，字节数组应该是有意义的。
        public byte[] EquationBytes { get; set; }
        // MTEF字节数组，即外部格式的二进制公式。 当Get()返回真值时，字节数组应该是有意义的。
        public byte[] MTEF { get; set; }
        // 外部公式数据的长度。
        public int MTEFLength { get; set; }
        // 转化后的公式内容
        public string MTEFString { get; set; }
        // 翻译器ID.
        public string InTranslator { get; set; }
        // 其中的二进制数据来自的文件的名称。 仅适用于文件输入。
        public string FileName { get; set; }
        #endregion
    }
    /// <summary>
    /// 从剪贴板拖动等获取二进制公式数据。
    /// </summary>
    public abstract class EquationInputClipboard : EquationInput
    {
        protected EquationInputClipboard(string inTranslator) : base(inTranslator) { Type = -2; }
        public override Boolean Get() { return true; }
        public override Boolean GetMTEF() { return true; }
    }
    /// <summary>
    /// 以CF_TEXT格式将剪贴板中的文本获取为世界语数据。
    /// </summary>
    public class EquationInputClipboardText : EquationInputClipboard
    {
        public EquationInputClipboardText(string inTranslator) : base(inTranslator) { Format = 7; }
    }
    /// <summary>
    /// 从嵌入的MathType对象获取二进制公式数据。
    /// </summary>
    public class EquationInputClipboardEmbeddedObject : EquationInputClipboard
    {
        public EquationInputClipboardEmbeddedObject() : base("Embedded Object") { Format = 4; }
    }
    /// <summary>
    /// 常见输出输入文件-二进制/文本。 MathType 3公式输入，世界语和ASCII输入, MathType 4 行/Mathematica 输入, Microsoft Word输出, 用户定义的输出，
    /// Mathematical Word, Mathematical Word 2, Alternate Math Word, Alternate Math Word 2, LaTeX, MathML 1.0, MathML 2.0, PICT,
    /// QuarkXpress 3.3 EPS, and QuarkXpress 4.0 EPS.
    /// </summary>
    public abstract class EquationInputFile : EquationInput
    {
        protected EquationInputFile(string fileName, string inTranslator) : base(inTranslator) { base.FileName = fileName; Type = -3; }
    }
    /// <summary>
    /// 从文本文件(如MathML)获取公式文本，以文本格式交给MathType。
    /// </summary>
    public class EquationInputFileText : EquationInputFile
    {
        public EquationInputFileText(string fileName, string inTranslator) : base(fileName, inTranslator) { Format = 7; }
        public override Boolean Get()
        {
            try
            {
                Equation = System.IO.File.ReadAllText(FileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public override Boolean GetMTEF()
        {
            MTEF = System.Text.Encoding.UTF8.GetBytes(Equation);
            MTEFLength = MTEF.Length;
            MTEFString = Equation;
            return true;
        }
    }
}
