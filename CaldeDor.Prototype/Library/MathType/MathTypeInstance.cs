using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CaldeDor.Prototype.Library.MathType
{
    /// <summary>
    /// MathType SDK(MT6.dll)的调用。未安装MathType时Init返回false，StartMathType/StopMathType不做任何事。
    /// </summary>
    public class MathTypeInstance
    {
        private const string dll = "MT6.dll";
        // 返回值mtOK
        private const int mtOK = 0;

        [DllImport(dll)] private static extern int MTAPIConnect(short mtStart, short timeOut);
        [DllImport(dll)] private static extern int MTAPIDisconnect();
        [DllImport(dll)] private static extern int MTXFormReset();
        [DllImport(dll)] private static extern int MTXFormSetTranslator(short options, string transName);
        [DllImport(dll)] private static extern int MTXFormEqn(short src, short srcFmt, byte[] srcData, int srcDataLen,
            short dst, short dstFmt, StringBuilder dstData, int dstDataLen, string dstPath, ref Dims dims);

        [StructLayout(LayoutKind.Sequential)]
        private struct Dims { public int Baseline, Left, Top, Right, Bottom; }

        private static readonly object locker = new object();
        private static bool started;
        private bool connected;

        /// <summary>
        /// 连接MathType(需要时启动)
        /// </summary>
        public bool Init()
        {
            if (!connected) connected = Connect(0);
            return connected;
        }

        /// <summary>
        /// 断开连接，可多次调用
        /// </summary>
        public void DeInit()
        {
            if (connected)
            {
                connected = false;
                Disconnect();
            }
        }

        public bool Reset()
        {
            return MTXFormReset() == mtOK;
        }

        /// <summary>
        /// 设置输出翻译器(如MathJax-MathML.tdl)，空则不翻译；输出中不含翻译器名称与公式数据
        /// </summary>
        public bool SetTranslator(string translator)
        {
            return MTXFormSetTranslator(0, string.IsNullOrEmpty(translator) ? null : translator) == mtOK;
        }

        public bool ConvertEquation(short src, short srcFmt, byte[] srcData, int srcDataLen,
            short dst, short dstFmt, StringBuilder dstData, int dstDataLen, string dstPath)
        {
            Dims dims = new Dims();
            return MTXFormEqn(src, srcFmt, srcData, srcDataLen, dst, dstFmt, dstData, dstDataLen, dstPath, ref dims) == mtOK;
        }

        /// <summary>
        /// 程序启动时立即启动MathType，并保持连接到StopMathType
        /// </summary>
        public static void StartMathType()
        {
            lock (locker)
            {
                if (!started) started = Connect(1);
            }
        }

        public static void StopMathType()
        {
            lock (locker)
            {
                if (started)
                {
                    started = false;
                    Disconnect();
                }
            }
        }

        private static bool Connect(short start)
        {
            try
            {
                return MTAPIConnect(start, 30) == mtOK;
            }
            catch (Exception)
            {
                // 未安装MathType: DllNotFoundException, EntryPointNotFoundException, BadImageFormatException
                return false;
            }
        }

        private static void Disconnect()
        {
            try { MTAPIDisconnect(); } catch (Exception) { }
        }
    }
}
