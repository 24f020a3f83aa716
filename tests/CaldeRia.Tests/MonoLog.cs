using System;
using CaldeRia.Utility;

namespace CaldeRia.Tests
{
    /// <summary>
    /// Under Mono the program's first log line fails once: LogHelper reads CustomerInfo.UserInfo,
    /// whose WPF-typed field cannot load there. Tests that reach LogHelper call Ready first.
    /// </summary>
    public static class MonoLog
    {
        static MonoLog()
        {
            try
            {
                LogHelper.WriteLog("tests start");
            }
            catch (TypeLoadException)
            {
            }
        }

        public static void Ready()
        {
        }
    }
}
