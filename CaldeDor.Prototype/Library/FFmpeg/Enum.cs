namespace CaldeDor.Prototype.Library.FFmpeg
{
    /// <summary>
    /// 通道
    /// </summary>
    public enum Channel
    {
        Audio,
        Video,
        Both
    }

    /// <summary>
    /// 视频编解码器
    /// </summary>
    public enum VideoCodec
    {
        Copy,
        H264
    }

    /// <summary>
    /// 音频编解码器
    /// </summary>
    public enum AudioCodec
    {
        Copy,
        Aac,
        Mp3
    }

    /// <summary>
    /// 开始参数
    /// </summary>
    public enum ConvertStartEnum
    {
        Duration,
        /// <summary>
        /// 输入文件参数
        /// </summary>
        InputFlag,
        /// <summary>
        /// 输出文件参数
        /// </summary>
        OutputFlag,
        /// <summary>
        /// 视频开关
        /// </summary>
        Video,
        /// <summary>
        /// 视频编解码器
        /// </summary>
        VideoCodec,
        /// <summary>
        /// 视频分辨率
        /// </summary>
        VideoResolution,
        /// <summary>
        /// 视频帧率
        /// </summary>
        VideoFps,
        /// <summary>
        /// 视频比特率
        /// </summary>
        VideoBitRate,

        Audio,

        AudioCodec,
        /// <summary>
        /// 音频采样率
        /// </summary>
        AudioSampleRate,
        /// <summary>
        /// 音频比特率
        /// </summary>
        AudioBitRate,

        StartFlag
    }

    /// <summary>
    /// 转码进度 参数
    /// </summary>
    public enum ConvertProgressEnum
    {
        /// <summary>
        /// 比特率参数
        /// </summary>
        Bitrate,
        /// <summary>
        /// 帧率参数
        /// </summary>
        Fps,
        /// <summary>
        /// 帧数参数
        /// </summary>
        Frame,
        /// <summary>
        /// 文件大小参数
        /// </summary>
        Size,
        /// <summary>
        /// 处理时长参数
        /// </summary>
        Time
    }

    /// <summary>
    /// 结束参数
    /// </summary>
    public enum ConvertStopEnum
    {
        StopFlag
    }

    /// <summary>
    /// 视频质量
    /// </summary>
    public enum VideoQuality
    {
        UltraHigh,
        High,
        Standard,
        Low
    }

    /// <summary>
    /// 视频宽高比
    /// </summary>
    public enum VideoAspectRatio
    {
        Default,
        Ratio4x3,
        Ratio16x9,
        Ratio16x10
    }

    /// <summary>
    /// 视频比特率
    /// </summary>
    public enum VideoBitRate
    {
        /// <summary>
        /// 最高比特率
        /// </summary>
        Hight = 4 * 600,
        /// <summary>
        /// 默认比特率
        /// </summary>
        Default = 2 * 600,
        /// <summary>
        /// 最低比特率
        /// </summary>
        Low = 1 * 600
    }

    /// <summary>
    /// 音频声道数
    /// </summary>
    public enum AudioChannel
    {
        Mono = 1,
        Stereo = 2,
        Surround = 5,
        Dolby = 7
    }

    /// <summary>
    /// 音频采样率
    /// </summary>
    public enum AudioSampleRate
    {
        Default = 0,
        /// <summary>
        /// 22050Hz采样率
        /// </summary>
        Hz22050 = 22050,
        /// <summary>
        /// 44100Hz采样率
        /// </summary>
        Hz44100 = 44100,
        /// <summary>
        /// 48000Hz采样率
        /// </summary>
        Hz48000 = 48000
    }

    /// <summary>
    /// 音频比特率
    /// </summary>
    public enum AudioBitRate
    {
        /// <summary>
        /// 最高比特率
        /// </summary>
        High = 4 * 48,
        /// <summary>
        /// 默认比特率
        /// </summary>
        Default = 2 * 64,
        /// <summary>
        /// 最低比特率
        /// </summary>
        Low = 1 * 64
    }

    /// <summary>
    /// 转码过滤器
    /// </summary>
    public enum Filter
    {
        /// <summary>
        /// annexb(FLV to H264)
        /// </summary>
        H264_Mp4ToAnnexB,
        /// <summary>
        /// asc(FLV to AAC)
        /// </summary>
        Aac_AdtstoAsc
    }
}
