/*
 * Public message texts for the local HTTP server: two for startup exceptions, the rest for
 * rejected requests.
 */
namespace CaldeDor.Prototype.Network
{
    /// <summary>
    /// 类型名：HttpServerMessage
    /// 简述：HttpServer消息定义
    /// </summary>
    public static class HttpServerMessage
    {
        public const string ExceptionNotSupported = "操作系统版本太低,无法初始化Kai12.LocalReinforce HttpServer";
        /// <summary>
        /// {0} takes the port number that could not be bound.
        /// </summary>
        public const string ExceptionPortNotAvailable = "{0}端口被占用,无法初始化Kai12.LocalReinforce HttpServer";

        public const string BadRequest = "请求无效";
        public const string NeedUpdate = "程序正在进行必要的更新，请更新完毕后重试";
        public const string ContentTypeNotAllowed = "请求的ContentType无效";
        public const string BodyParseError = "请求的主体内容无法解析";
    }
}
