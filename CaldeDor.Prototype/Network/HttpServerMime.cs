/*
 * Lists the Office document media types whose request bodies HttpServer reads as raw bytes.
 */
namespace CaldeDor.Prototype.Network
{
    public static class HttpServerMime
    {
        /// <summary>
        /// Compared against lowercased Content-Type values, so entries must stay lowercase.
        /// </summary>
        public static readonly string[] Types = new string[] {
            "application/msword",
            "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            "application/vnd.ms-excel",
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            "application/vnd.ms-powerpoint",
            "application/vnd.openxmlformats-officedocument.presentationml.presentation"
        };
    }
}
