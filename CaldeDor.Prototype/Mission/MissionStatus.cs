namespace CaldeDor.Prototype.Mission
{
    /// <summary>
    /// 枚举名：MissionStatus
    /// 简述：任务状态
    /// </summary>
    public enum MissionStatus
    {
        /// <summary>
        /// 任务成功
        /// </summary>
        Success,
        /// <summary>
        /// 任务出错
        /// </summary>
        Error
    }
}
