using System;
using System.IO;
using System.Text.RegularExpressions;

namespace CaldeDor.Prototype.Utility
{
    public static class Hosts
    {
        /// <summary>
        /// 确保系统hosts文件将localhost映射到127.0.0.1，缺少时追加，出错只记录日志
        /// </summary>
        public static void UpdateHosts()
        {
            try
            {
                string path = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "System32", "drivers", "etc", "hosts")
                    : "/etc/hosts";
                string text = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
                if (!Regex.IsMatch(text, @"^[ \t]*127\.0\.0\.1([ \t]+[^\s#]+)*[ \t]+localhost(?=[\s#]|$)", RegexOptions.Multiline))
                {
                    File.AppendAllText(path, Environment.NewLine + "127.0.0.1 localhost" + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
            }
        }
    }
}
