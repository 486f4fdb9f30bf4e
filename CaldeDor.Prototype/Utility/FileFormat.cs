using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace CaldeDor.Prototype.Utility
{
    public static class FileFormat
    {
        /// <summary>
        /// 文件扩展名是否为枚举T中的格式之一(成员_mp4表示.mp4，不分大小写)
        /// </summary>
        public static bool IsFormat<T>(string path) where T : struct
        {
            string extension = Path.GetExtension(path ?? string.Empty).Replace('.', '_');
            return Enum.GetNames(typeof(T)).Any(n => n.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 生成文件对话框的过滤器，如"视频文件|*.mp4;*.wmv"
        /// </summary>
        public static string GenerateDialogFilter<T>() where T : struct
        {
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(DescriptionAttribute));
            return (description == null ? typeof(T).Name : description.Description) + "|"
                + string.Join(";", Enum.GetNames(typeof(T)).Select(n => "*." + n.Substring(1)));
        }

        /// <summary>
        /// 生成所有文件的过滤器
        /// </summary>
        public static string GenerateDialogFilter()
        {
            return "所有文件|*.*";
        }
    }
}
