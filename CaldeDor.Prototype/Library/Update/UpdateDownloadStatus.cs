/*
 * Two-valued result of downloading an update file: success or error.
 */
namespace CaldeDor.Prototype.Library.Update
{
    /// <summary>
    /// 更新文件下载状态
    /// </summary>
    public enum UpdateDownloadStatus
    {
        Success,
        Error
    }
}
