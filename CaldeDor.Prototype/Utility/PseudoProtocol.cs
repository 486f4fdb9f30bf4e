using System;
using Microsoft.Win32;

namespace CaldeDor.Prototype.Utility
{
    public static class PseudoProtocol
    {
        /// <summary>
        /// 在HKEY_CLASSES_ROOT下(重新)注册URL协议name，由exePath打开，失败时返回false
        /// </summary>
        public static bool Fix(string name, string exePath)
        {
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(name))
                {
                    key.SetValue(string.Empty, "URL:" + name + " Protocol");
                    key.SetValue("URL Protocol", exePath);
                    using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
                    {
                        command.SetValue(string.Empty, "\"" + exePath + "\" \"%1\"");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ExceptionLog.Log(e);
                return false;
            }
        }
    }
}
