/*
 * Message texts, in Chinese, about files, uploads, downloads and operation outcomes. Entries
 * containing {0} are composite-format templates that string.Format fills with a file name, byte
 * count or application name.
 */
namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 类型名：MissionMessage
    /// 简述：任务类消息定义
    /// </summary>
    internal static class MissionMessage
    {
        public const string OfficeNotInstalled = "Microsoft Office与Kingsoft Office均未安装";
        public const string EssentialParamNullOrEmpty = "必要的参数未传或为空";
        /// <summary>
        /// Example: string.Format(FileNotExisted, "a.doc") gives "a.doc文件不存在"; used without Format,
        /// the braces appear literally.
        /// </summary>
        public const string FileNotExisted = "{0}文件不存在";
        public const string FileOpened = "{0}文件已打开";
        /// <summary>
        /// {0} takes a byte count, not a character count.
        /// </summary>
        public const string FileNameLengthExceed = "文件名长度超过{0}个字节";
        public const string FileFormatError = "文件格式错误";
        public const string FileNotModified = "文件未修改";
        public const string HasNotSelectFile = "未选择文件";
        public const string HasNotSelectFolder = "未选择文件夹";
        public const string FileExportTo = "文件已保存到{0}";
        public const string UploadUrlError = "上传地址无效";
        public const string FileUploadFail = "上传{0}文件失败";
        public const string FileDownloadFail = "下载{0}文件失败";
        public const string FileHandleFail = "处理{0}文件失败";
        public const string ApplicationRequiredNotInstalled = "{0}应用程序未安装";
        public const string OperationCompleted = "操作已完成";
        public const string OperationCanceled = "操作已取消";
        public const string ExceptionError = "内部错误";
    }
}
