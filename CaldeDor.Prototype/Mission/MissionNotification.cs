/*
 * Longer notice texts for special cases: formula conversion limits of the selected office suite,
 * and the loss of progress when leaving during transcoding or upload.
 */
namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 类型名：MissionNotification
    /// 简述：任务特殊显示消息定义
    /// </summary>
    internal static class MissionNotification
    {
        /// <summary>
        /// \r\n\r\n inserts a blank line before the starred note.
        /// </summary>
        public const string MissionWordToHtml = "当前选择的Office厂商或版本，不支持将Microsoft Office OMath对象转为MathML，文档中的OMath对象部分将转为图片\r\n\r\n* 在Microsoft Office 2007以上支持";
        public const string MissionHtmlToWord = "当前选择的Office厂商或版本，不支持将MathML转为Microsoft Office OMath对象，全部MathML将转为图片存入文档中\r\n\r\n* 在Microsoft Office 2007以上支持";
        public const string MissionConvertUpload = "正在转码/上传，退出将丢失所有进度";
    }
}
