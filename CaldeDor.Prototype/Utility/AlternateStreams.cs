using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CaldeDor.Prototype.Utility
{
    public static class AlternateStreams
    {
        private const string trustRecordsKey = @"Software\Microsoft\Office\{0}.0\{1}\Security\Trusted Documents\TrustRecords";

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DeleteFile(string fileName);

        /// <summary>
        /// 删除文件的Zone.Identifier备用数据流(下载标记)，失败时忽略
        /// </summary>
        public static void Delete(string path)
        {
            try
            {
                DeleteFile(path + ":Zone.Identifier");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 将文件加入Office组件(Word、Excel、PowerPoint)的受信任文档列表，失败时忽略
        /// </summary>
        public static void Trust(string path, string component)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(string.Format(trustRecordsKey, (int)OfficeArtisan.MicrosoftOfficeVersion, component)))
                {
                    // 8字节FILETIME，末4字节0x7FFFFFFF表示信任全部内容
                    byte[] record = new byte[24];
                    BitConverter.GetBytes(DateTime.Now.ToFileTime()).CopyTo(record, 0);
                    BitConverter.GetBytes(int.MaxValue).CopyTo(record, 20);
                    key.SetValue(RecordName(path), record, RegistryValueKind.Binary);
                }
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
            }
        }

        /// <summary>
        /// 将文件移出Office组件的受信任文档列表，失败时忽略
        /// </summary>
        public static void UnTrust(string path, string component)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format(trustRecordsKey, (int)OfficeArtisan.MicrosoftOfficeVersion, component), true))
                {
                    if (key != null && path != null)
                    {
                        key.DeleteValue(RecordName(path), false);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
            }
        }

        private static string RecordName(string path)
        {
            return Path.GetFullPath(path).Replace('\\', '/');
        }
    }
}
