/*
 * Captures the window that is in the foreground at first use and keeps its handle in static state
 * until that window is destroyed or ResetCurrentWindow clears it. Every member reads the handle
 * through CurrentWindow, so whichever member runs first pins the window. CurrentWindowIcon opens
 * the owning process, reads its executable path with a Windows-version-specific API, and caches
 * that file's associated icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldeDor.Prototype.Utility
{
    public static class ForegroundWindow
    {
        /// <summary>
        /// Lets a raw window handle be passed where WinForms expects an IWin32Window, such as an
        /// owner window.
        /// </summary>
        public class IWin32WindowWrapper : IWin32Window
        {
            private readonly IntPtr hWnd;

            public IWin32WindowWrapper(IntPtr handle)
            {
                this.hWnd = handle;
            }

            public IntPtr Handle
            {
                get
                {
                    return this.hWnd;
                }
            }
        }

        /// <summary>
        /// Null means the next CurrentWindow read captures the foreground window again.
        /// </summary>
        private static IWin32WindowWrapper currentWindow;

        private static Icon currentWindowIcon;

        public static void RestoreCurrentWindow()
        {
            NativeMethod.SwitchToThisWindow(CurrentWindow.Handle, true);
        }

        public static void EnableCurrentWindow(bool enabled)
        {
            NativeMethod.EnableWindow(CurrentWindow.Handle, enabled);
        }

        /// <summary>
        /// Clears both caches together, so a later capture never pairs a new window with the old
        /// icon.
        /// </summary>
        public static void ResetCurrentWindow()
        {
            currentWindow = null;
            currentWindowIcon = null;
        }

        public static IWin32WindowWrapper CurrentWindow
        {
            get
            {
                // A live cached window stays cached even after another window takes the
                // foreground.
                if (currentWindow == null || !NativeMethod.IsWindow(currentWindow.Handle))
                {
                    currentWindow = new IWin32WindowWrapper(NativeMethod.GetForegroundWindow());
                }

                return currentWindow;
            }
        }

        public static Icon CurrentWindowIcon
        {
            get
            {
                // Reading CurrentWindow below first recaptures a missing or destroyed window, so
                // the new icon belongs to the new handle.
                if (currentWindowIcon == null || currentWindow == null || !NativeMethod.IsWindow(currentWindow.Handle))
                {
                    int pId = 0;
                    IntPtr pHandle = IntPtr.Zero;

                    pHandle = CurrentWindow.Handle;
                    NativeMethod.GetWindowThreadProcessId(pHandle, ref pId);
                    // 只申请读取映像路径所需的权限：XP及以前为查询信息和读内存，之后为有限查询，提升权限的进程也允许
                    pHandle = NativeMethod.OpenProcess(EnvironmentFeature.GetWindowsVersion() < EnvironmentFeature.WindowsVersion.WindowsVista ? 0x0410 : 0x1000, false, pId);

                    string pPath = GetProcessFilePath(pHandle);
                    // The process handle serves only the path lookup, so it is closed before the
                    // icon is read.
                    NativeMethod.CloseHandle(pHandle);

                    currentWindowIcon = Icon.ExtractAssociatedIcon(pPath);
                }
                return currentWindowIcon;
            }
        }

        /// <summary>
        /// Windows versions not listed in the switch fall through and yield an empty path.
        /// </summary>
        private static string GetProcessFilePath(IntPtr pHandle)
        {
            string pFilePath = string.Empty;
            EnvironmentFeature.WindowsVersion windowsVersion = EnvironmentFeature.GetWindowsVersion();

            switch (windowsVersion)
            {
                case EnvironmentFeature.WindowsVersion.Windows2000:
                case EnvironmentFeature.WindowsVersion.WindowsXP:
                    {
                        var pFilePathBuilder = new System.Text.StringBuilder(1024);
                        NativeMethod.GetModuleFileNameEx(pHandle, IntPtr.Zero, pFilePathBuilder, 1024);
                        //当调用GetModuleFileNameEx()时，如果第2个参数为NULL，当你编译的的环境为Unicode时会失败，x86和64都是，在Vista32上会成功，64不会。
                        pFilePath = pFilePathBuilder.ToString();
                    }
                    break;

                case EnvironmentFeature.WindowsVersion.WindowsVista:
                case EnvironmentFeature.WindowsVersion.Windows7:
                case EnvironmentFeature.WindowsVersion.Windows8:
                case EnvironmentFeature.WindowsVersion.Windows10:
                    {
                        // pSize goes in as the buffer capacity in characters, matching the
                        // StringBuilder's 65535.
                        UInt32 pSize = 65535;
                        var pFilePathBuilder = new System.Text.StringBuilder((int)pSize);
                        NativeMethod.QueryFullProcessImageName(pHandle, 0, pFilePathBuilder, ref pSize);
                        pFilePath = pFilePathBuilder.ToString();
                        //不能用GetModuleFileNameEx()，无论64还是32都会拒绝授权。应改用QueryFullProcessImageName()
                    }
                    break;
            }

            return pFilePath;
        }
    }
}
