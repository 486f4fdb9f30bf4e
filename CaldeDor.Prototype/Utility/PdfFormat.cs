/*
 * Names the PDF file type passed to FileFormat.IsFormat checks.
 */
using System.ComponentModel;

namespace CaldeDor.Prototype.Utility
{
    /// <summary>
    /// Pdf文件
    /// </summary>
    [Description("Pdf文件")]
    public enum PdfFormat
    {
        _pdf
    }
}
