/*
 * Win32 entry points and marshaling layouts, grouped by the system library they come from:
 * clipboard, windows and device contexts, process handles and cross-process memory, enhanced
 * metafiles, shell execution and notification-area icons. Every import sets SetLastError = false,
 * so failures show only in return values. Handles follow Win32 ownership: what OpenProcess, GetDC,
 * VirtualAllocEx or CopyEnhMetaFile return goes back through CloseHandle, ReleaseDC, VirtualFreeEx
 * or DeleteEnhMetaFile. A toolbar in another process can only write button data into its own
 * memory, so that memory must be allocated there, filled by SendMessage and copied back with
 * ReadProcessMemory.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CaldeDor.Prototype.Utility
{
    /// <summary>
    /// 类型名：NativeMethod
    /// 简述：通用Win32方法类
    /// </summary>
    public static class NativeMethod
    {
        private const string User32 = "user32.dll";
        private const string Gdi32 = "gdi32.dll";
        private const string Shell32 = "shell32.dll";
        private const string Kernel32 = "kernel32.dll";
        private const string Psapi = "psapi.dll";
        #region 构造数

        /// <summary>
        /// Equals 0x1F0FFF. The narrower flags below combine with bitwise OR, 8 | 16 | 32 = 56, to
        /// request just what VirtualAllocEx, ReadProcessMemory and VirtualFreeEx need.
        /// </summary>
        public const int PROCESS_ALL_ACCESS = 2035711;
        public const int PROCESS_VM_OPERATION = 8;
        public const int PROCESS_VM_READ = 16;
        public const int PROCESS_VM_WRITE = 32;
        /// <summary>
        /// Allocation types are bits: MEM_COMMIT | MEM_RESERVE = 4096 + 8192 = 12288 reserves and
        /// commits in one VirtualAllocEx call. MEM_RELEASE goes to VirtualFreeEx.
        /// </summary>
        public const int MEM_RESERVE = 8192;
        public const int MEM_COMMIT = 4096;
        public const int MEM_RELEASE = 32768;
        public const int PAGE_READWRITE = 4;
        /// <summary>
        /// Toolbar messages are offsets from WM_USER: 1047 = 1024 + 23, 1048 = 1024 + 24, 1099 =
        /// 1024 + 75.
        /// </summary>
        public const int WM_USER = 1024;
        public const int TB_GETBUTTON = 1047;
        public const int TB_BUTTONCOUNT = 1048;
        public const int TB_GETBUTTONTEXT = 1099;
        /// <summary>
        /// dwMessage for Shell_NotifyIcon; removal matches the icon by the hWnd and uID in
        /// NOTIFYICONDATA.
        /// </summary>
        public const uint NIM_DELETE = 2;
        public const uint CF_ENHMETAFILE = 14;
        /// <summary>
        /// GetDeviceCaps indexes. LOGPIXELSX/Y give dots per inch: 96 at 100% scaling, 120 at 125%.
        /// When DESKTOPHORZRES and HORZRES differ, their ratio is the scale factor, e.g. 1920 /
        /// 1536 = 1.25.
        /// </summary>
        public const int HORZRES = 8;
        public const int VERTRES = 10;
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;
        public const int DESKTOPVERTRES = 117;
        public const int DESKTOPHORZRES = 118;
        #endregion

        #region 剪切板方法
        /// <summary>
        /// OpenClipboard must succeed before EmptyClipboard, SetClipboardData or GetClipboardData.
        /// CloseClipboard must follow, or other applications cannot open the clipboard.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool EmptyClipboard();

        /// <summary>
        /// After a successful call the system owns hMem, so the caller must not free it; failure
        /// returns IntPtr.Zero.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        /// <summary>
        /// The handle belongs to the clipboard and is valid only until CloseClipboard. For
        /// CF_ENHMETAFILE, CopyEnhMetaFile makes a copy that outlives it.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr GetClipboardData(uint uFormat);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool IsClipboardFormatAvailable(uint uFormat);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool CloseClipboard();
        #endregion

        #region User32方法
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns the thread id and writes the owning process id into lpdwProcessId; with
        /// GetForegroundWindow this finds the active window's process.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hwnd, ref int lpdwProcessId);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool bRestore);

        /// <summary>
        /// Returns true if the window was disabled before the call, not whether this call
        /// succeeded.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnabled);

        /// <summary>
        /// IntPtr.Zero gives the screen's device context. Each DC from GetDC must be released
        /// through ReleaseDC with the same window handle.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr GetDC(IntPtr ptr);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// IntPtr.Zero starts at the first child. Passing the previous result as hwndChildAfter
        /// continues after it, so repeated calls walk all matching children.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// Parameters depend on the message: TB_BUTTONCOUNT takes zeros and returns the count.
        /// TB_GETBUTTON takes a button index in wParam and, in lParam, a TBBUTTON address inside
        /// the toolbar's process.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, IntPtr lParam);
        #endregion

        #region Kernel32方法
        [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// lpdwSize carries the StringBuilder capacity in characters on input and the written
        /// length on output; dwFlags 0 asks for a Win32 path.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool QueryFullProcessImageName(IntPtr hProcess, uint dwFlags, [Out] StringBuilder lpExeName, ref uint lpdwSize);

        /// <summary>
        /// The returned base address lies in hProcess, not in this process. lpAddress 0 lets the
        /// system choose it, and the handle needs PROCESS_VM_OPERATION.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr VirtualAllocEx(IntPtr hProcess, int lpAddress, int dwSize, int flAllocationType, int flProtect);

        /// <summary>
        /// With MEM_RELEASE, dwSize must be 0 and lpAddress must be the exact base that
        /// VirtualAllocEx returned.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern int VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, int dwSize, int dwFreeType);

        /// <summary>
        /// Copies nSize bytes from lpBaseAddress in hProcess into lpBuffer, which must point to at
        /// least nSize bytes of local memory; the count read lands in lpNumberOfBytesRead.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, IntPtr lpBuffer, int nSize, ref UInt32 lpNumberOfBytesRead);
        #endregion

        #region GDI方法
        /// <summary>
        /// Passing IntPtr.Zero as the file name makes an in-memory copy, independent of the source,
        /// which must be freed with DeleteEnhMetaFile.
        /// </summary>
        [DllImport(Gdi32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

        /// <summary>
        /// ANSI export, matching the A suffix. Given a file name, it writes the copy to disk and
        /// still returns a handle to free with DeleteEnhMetaFile.
        /// </summary>
        [DllImport(Gdi32, CharSet = CharSet.Ansi, SetLastError = false)]
        public static extern IntPtr CopyEnhMetaFileA(IntPtr hemfSrc, string fileName);

        [DllImport(Gdi32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool DeleteEnhMetaFile(IntPtr hemf);

        [DllImport(Gdi32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        #endregion

        #region Shell32方法
        /// <summary>
        /// A return value above 32 means success; smaller values are error codes. FsShowCmd takes
        /// an SW_ value, such as 1 for a normal window.
        /// </summary>
        [DllImport(Shell32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, int FsShowCmd);

        /// <summary>
        /// NOTIFYICONDATA is a class, so it is marshaled by reference as the pointer this function
        /// expects.
        /// </summary>
        [DllImport(Shell32, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern bool Shell_NotifyIcon(uint dwMessage, NOTIFYICONDATA pnid);
        #endregion

        #region Psapi方法
        /// <summary>
        /// hModule IntPtr.Zero returns the main executable's path. nSize counts characters; the
        /// return value is the length copied, or 0 on failure.
        /// </summary>
        [DllImport(Psapi, CharSet = CharSet.Auto, SetLastError = false)]
        public static extern uint GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule, [Out] StringBuilder lpBaseName, [In][MarshalAs(UnmanagedType.U4)] int nSize);
        #endregion

        #region 构造类

        /// <summary>
        /// Button layout as a 32-bit toolbar owner stores it: dwData at offset 12 and iString at
        /// 16, 20 bytes in all. Choose the layout by the owner's bitness, not this process's.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class TBBUTTON32
        {
            public Int32 iBitmap;
            public Int32 idCommand;
            public byte fsState;
            public byte fsStyle;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.U1)]
            public byte[] bReserved;
            public UInt32 dwData;
            public Int32 iString;
        }

        /// <summary>
        /// Six reserved bytes push dwData to offset 16, keeping it 8-byte aligned; iString follows
        /// at 24, for 32 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class TBBUTTON64
        {
            public Int32 iBitmap;
            public Int32 idCommand;
            public byte fsState;
            public byte fsStyle;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
            public byte[] bReserved;
            public UInt64 dwData;
            public Int64 iString;
        }

        /// <summary>
        /// Fixed-width integers instead of IntPtr tie the size to the target's bitness: 8 bytes
        /// here, 16 in TRAYDATA64 after uID is padded. hWnd and uID are the pair that NIM_DELETE
        /// matches.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class TRAYDATA32
        {
            public UInt32 hWnd;
            public UInt32 uID;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class TRAYDATA64
        {
            public UInt64 hWnd;
            public UInt32 uID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class NOTIFYICONDATA
        {
            /// <summary>
            /// Set to the marshaled size, which includes the inline strings; the shell reads cbSize
            /// to learn which fields are present, so adding or removing fields changes how it reads
            /// the rest.
            /// </summary>
            public uint cbSize = (uint)Marshal.SizeOf(typeof(NOTIFYICONDATA));

            public IntPtr hWnd;
            public uint uID;
            public uint uFlags;

            public uint uCallbackMessage;
            public IntPtr hIcon;

            /// <summary>
            /// ByValTStr embeds a fixed character array. Longer strings are cut to SizeConst - 1
            /// characters plus a terminator, so a tip holds at most 127.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szTip;

            public int dwState;
            public int dwStateMask;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szInfo;

            /// <summary>
            /// Union field: a balloon timeout for NIM_ADD or NIM_MODIFY, or the interface version
            /// for NIM_SETVERSION.
            /// </summary>
            public uint uTimeoutOrVersion;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szInfoTitle;

            public int dwInfoFlags;

            public Guid guidItem;
            public IntPtr hBalloonIcon;
        }
        #endregion
    }
}
