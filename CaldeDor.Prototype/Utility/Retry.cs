using System;

namespace CaldeDor.Prototype.Utility
{
    public static class Retry
    {
        /// <summary>
        /// 执行func，出现异常时重试，共尝试times次，仍失败则抛出最后一次的异常
        /// </summary>
        public static T Excute<T>(Func<T> func, int times)
        {
            for (int i = 1; ; i++)
            {
                try
                {
                    return func();
                }
                catch when (i < times)
                {
                }
            }
        }
    }
}
