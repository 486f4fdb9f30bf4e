using System;

namespace CaldeDor.Prototype.Utility
{
    public static class EnvironmentFeature
    {
        public enum WindowsVersion
        {
            Windows2000,
            WindowsXP,
            Windows2003,
            WindowsVista,
            Windows7,
            Windows8,
            Windows10
        }

        /// <summary>
        /// 由Environment.OSVersion.Version判断Windows版本，未知的版本视为Windows10
        /// </summary>
        public static WindowsVersion GetWindowsVersion()
        {
            Version version = Environment.OSVersion.Version;
            switch (version.Major + "." + version.Minor)
            {
                case "5.0":
                    return WindowsVersion.Windows2000;
                case "5.1":
                    return WindowsVersion.WindowsXP;
                case "5.2":
                    return WindowsVersion.Windows2003;
                case "6.0":
                    return WindowsVersion.WindowsVista;
                case "6.1":
                    return WindowsVersion.Windows7;
                case "6.2":
                case "6.3":
                    return WindowsVersion.Windows8;
                default:
                    return WindowsVersion.Windows10;
            }
        }
    }
}
