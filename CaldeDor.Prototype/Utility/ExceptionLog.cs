using System;
using System.IO;

namespace CaldeDor.Prototype.Utility
{
    public static class ExceptionLog
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 将异常的时间、类型、信息与堆栈追加到程序目录下的日志文件，不抛出异常
        /// </summary>
        public static void Log(Exception e)
        {
            if (e == null)
            {
                return;
            }
            try
            {
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exception.log"),
                        string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1}: {2}{3}{4}{3}{3}", DateTime.Now, e.GetType().FullName, e.Message, Environment.NewLine, e.StackTrace));
                }
            }
            catch
            {
            }
        }
    }
}
