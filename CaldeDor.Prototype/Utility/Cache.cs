using System;
using System.IO;

namespace CaldeDor.Prototype.Utility
{
    public static class Cache
    {
        private static readonly string cachePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache");

        /// <summary>
        /// 在缓存目录下新建唯一的文件夹，返回以目录分隔符结尾的路径
        /// </summary>
        public static string AddItem()
        {
            string path = Path.Combine(cachePath, Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// 清空缓存目录，有内容未能删除时返回false
        /// </summary>
        public static bool Empty()
        {
            bool result = true;
            try
            {
                foreach (FileSystemInfo item in Directory.CreateDirectory(cachePath).GetFileSystemInfos())
                {
                    try
                    {
                        if (item is DirectoryInfo directory)
                        {
                            directory.Delete(true);
                        }
                        else
                        {
                            item.Delete();
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionLog.Log(e);
                        result = false;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
                result = false;
            }
            return result;
        }
    }
}
